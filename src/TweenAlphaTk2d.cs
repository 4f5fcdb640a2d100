using UnityEngine;

/// <summary>
/// Tweens the alpha of the tk2d sprite on the same object.
/// </summary>
public class TweenAlphaTk2d : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public static TweenAlphaTk2d Begin(GameObject go, float duration, float alpha)
	{
		TweenAlphaTk2d tween = Begin<TweenAlphaTk2d>(go, duration);
		tween.from = go.GetComponent<tk2dBaseSprite>().color.a;
		tween.to = alpha;
		return tween;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		Color color = sprite.color;
		color.a = Mathf.Lerp(from, to, factor);
		sprite.color = color;
	}
}
