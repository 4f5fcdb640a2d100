/*
 * Evaluates a cubic Bezier curve whose four control points are scene transforms, in either world
 * or local space.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
	public Transform point0, point1, point2, point3;

	// PositionAtTime (0 < t < 1)
	public Vector3 PositionAtTime(float t)
	{
		return CalculateBezierPoint(t, point0.position, point1.position, point2.position, point3.position);
	}

	public Vector3 LocalPositionAtTime(float t)
	{
		return CalculateBezierPoint(t, point0.localPosition, point1.localPosition, point2.localPosition, point3.localPosition);
	}

	// V(t) for 4 points

	// Ft = (1-t)^3P0 + 3(1-t)^2tP1 + 3(1-t)t^2P2 + t^3P3
	private Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		// The weights are Bernstein terms in t and u = 1 - t. At t = 0.5 they are 0.125, 0.375,
		// 0.375 and 0.125, and t = 0 or t = 1 returns an end point exactly.
		float u = 1 - t;
		float tt = t * t;
		float uu = u * u;
		float uuu = uu * u;
		float ttt = tt * t;

		Vector3 p = uuu * p0;
		p += 3 * uu * t * p1;
		p += 3 * u * tt * p2;
		p += ttt * p3;

		return p;
	}
}
