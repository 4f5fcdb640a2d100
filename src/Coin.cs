using UnityEngine;

public class Coin : MonoBehaviour
{
	// Filled by the issue "Game state layer".
	public bool animating;
	public float timeElapsed;
	public float duration;
	public int value;
	public BezierCurve landscapeCurve;
	public BezierCurve portraitCurve;
}
