/*
 * Begin reuses or adds the tween and starts it from the current colour. Each update writes
 * Color.Lerp(from, to, factor) through color, which reads the sprite first and writes to both
 * components.
 */
using UnityEngine;

/// <summary>
/// Tweens the colour of the tk2d sprite or text mesh on the same object.
/// </summary>
public class TweenColorTk2d : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get
		{
			tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
			tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
			if (sprite != null)
			{
				return sprite.color;
			}
			// With neither component the read gives white, so a tween begun there starts from
			// white.
			return textMesh != null ? textMesh.color : Color.white;
		}
		set
		{
			tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
			tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
			if (sprite != null)
			{
				sprite.color = value;
			}
			if (textMesh != null)
			{
				textMesh.color = value;
				// Commit rebuilds the text mesh so the new colour shows.
				textMesh.Commit();
			}
		}
	}

	public static TweenColorTk2d Begin(GameObject go, float duration, Color color)
	{
		TweenColorTk2d tween = Begin<TweenColorTk2d>(go, duration);
		tween.from = tween.color;
		tween.to = color;
		return tween;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}
}
