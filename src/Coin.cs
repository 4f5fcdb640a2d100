using UnityEngine;

/// <summary>
/// One pooled coin of CoinDisplay, flying along a curve and carrying its value.
/// </summary>
public class Coin : MonoBehaviour
{
	public bool animating;
	public float timeElapsed;
	public float duration;
	public int value;
	public BezierCurve landscapeCurve;
	public BezierCurve portraitCurve;
}
