using UnityEngine;

public class TweenColorTk2d : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	// Filled by the issue "Game state layer".
	public static TweenColorTk2d Begin(GameObject go, float duration, Color color)
	{
		return Begin<TweenColorTk2d>(go, duration);
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
	}
}
