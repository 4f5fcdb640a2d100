using UnityEngine;

public class TweenAlphaTk2d : UITweener
{
	// Filled by the issue "Game state layer".
	public static TweenAlphaTk2d Begin(GameObject go, float duration, float alpha)
	{
		return Begin<TweenAlphaTk2d>(go, duration);
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
	}
}
