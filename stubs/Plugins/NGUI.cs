// Stand-in for the NGUI plug-in: NGUITools, tweens that really tween, event delegates, widgets,
// clipped panels, a vertical scroll view, event listeners, and UICamera, through which the host's
// taps and drags reach an object (only with an enabled collider and an enabled UICamera).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static float volume = 1f;

	public static float soundVolume
	{
		get { return volume; }
		set { volume = value; }
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f);
	}

	/// <summary>
	/// Plays the clip through an AudioSource on the main camera, where the listener is.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		Camera camera = Camera.main;
		if (clip == null || camera == null)
		{
			return null;
		}
		AudioSource source = camera.GetComponent<AudioSource>();
		if (source == null)
		{
			source = camera.gameObject.AddComponent<AudioSource>();
		}
		// This stub swaps the clip on the camera's one source and restarts it, so a new sound cuts
		// off the last one, whereas NGUI plays clips with PlayOneShot and lets them overlap.
		source.clip = clip;
		source.volume = volume * soundVolume;
		source.Play();
		return source;
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}

public class EventDelegate
{
	public delegate void Callback();

	Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate d = new EventDelegate(callback);
		list.Add(d);
		return d;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
		{
			d.callback();
		}
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	float direction = 1f;
	float delayLeft;
	bool begun;

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween.factor = 0f;
		tween.direction = 1f;
		tween.begun = false;
		tween.enabled = true;
		return tween;
	}

	public void PlayReverse()
	{
		direction = -1f;
		enabled = true;
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!begun)
		{
			begun = true;
			delayLeft = delay;
		}
		if (delayLeft > 0f)
		{
			delayLeft -= delta;
			return;
		}
		factor += direction * (duration > 0f ? delta / duration : 1f);
		if (factor >= 1f || factor <= 0f)
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(factor, false);
		}
	}

	public void Sample(float f, bool isFinished)
	{
		float eased = f;
		if (method == Method.EaseIn)
		{
			eased = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
		}
		else if (method == Method.EaseOut)
		{
			eased = Mathf.Sin(0.5f * Mathf.PI * f);
		}
		else if (method == Method.EaseInOut)
		{
			eased = f - Mathf.Sin(f * 2f * Mathf.PI) / (2f * Mathf.PI);
		}
		OnUpdate(eased, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace)
			{
				transform.position = value;
			}
			else
			{
				transform.localPosition = value;
			}
		}
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, false);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.worldSpace = worldSpace;
		tween.from = tween.value;
		tween.to = pos;
		return tween;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.LerpUnclamped(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = Vector3.LerpUnclamped(from, to, factor);
	}
}

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}
}

public class UIPanel : MonoBehaviour
{
	[SerializeField]
	Vector4 clipRegion = new Vector4(0, 0, 768, 1024);
	[SerializeField]
	Vector2 offset;

	public Vector4 baseClipRegion
	{
		get { return clipRegion; }
		set { clipRegion = value; }
	}

	public Vector2 clipOffset
	{
		get { return offset; }
		set { offset = value; }
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(clipRegion.x + offset.x, clipRegion.y + offset.y, clipRegion.z, clipRegion.w); }
	}

	internal Vector4 WidgetRect(UIWidget w)
	{
		Vector3 center = transform.InverseTransformPoint(w.transform.position);
		Vector3 scale = w.transform.lossyScale;
		Vector3 own = transform.lossyScale;
		return new Vector4(center.x, center.y, w.width * scale.x / own.x, w.height * scale.y / own.y);
	}

	public bool IsVisible(UIWidget w)
	{
		Vector4 clip = finalClipRegion;
		Vector4 rect = WidgetRect(w);
		return Mathf.Abs(rect.x - clip.x) < (rect.z + clip.z) / 2 && Mathf.Abs(rect.y - clip.y) < (rect.w + clip.w) / 2;
	}
}

public class UIScrollView : MonoBehaviour
{
	UIPanel Panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	void Move(float dy)
	{
		UIPanel panel = Panel;
		panel.transform.localPosition += new Vector3(0, dy, 0);
		Vector2 offset = panel.clipOffset;
		offset.y -= dy;
		panel.clipOffset = offset;
	}

	bool ContentBounds(out float bottom, out float top)
	{
		bottom = float.MaxValue;
		top = float.MinValue;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector4 rect = Panel.WidgetRect(w);
			bottom = Mathf.Min(bottom, rect.y - rect.w / 2);
			top = Mathf.Max(top, rect.y + rect.w / 2);
		}
		return top > bottom;
	}

	public void ResetPosition()
	{
		float bottom, top;
		if (ContentBounds(out bottom, out top))
		{
			Vector4 clip = Panel.finalClipRegion;
			Move(clip.y + clip.w / 2 - top);
		}
	}

	/// <summary>
	/// The instant argument is ignored, so this stub always jumps into bounds, whereas NGUI springs
	/// the panel back over time when instant is false.
	/// </summary>
	public void RestrictWithinBounds(bool instant)
	{
		float bottom, top;
		if (!ContentBounds(out bottom, out top))
		{
			return;
		}
		Vector4 clip = Panel.finalClipRegion;
		float clipTop = clip.y + clip.w / 2;
		float clipBottom = clip.y - clip.w / 2;
		if (top - bottom <= clip.w || clipTop > top)
		{
			Move(clipTop - top);
		}
		else if (clipBottom < bottom)
		{
			Move(clipBottom - bottom);
		}
	}

	public void Drag(Vector2 delta)
	{
		if (!enabled)
		{
			return;
		}
		Camera camera = Camera.main;
		float worldPerPixel = camera == null ? 1f : 2f * camera.orthographicSize / Screen.height;
		Transform parent = Panel.transform.parent;
		float scale = parent == null ? 1f : parent.lossyScale.y;
		Move(delta.y * worldPerPixel / scale);
		RestrictWithinBounds(true);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnDrag(Vector2 delta)
	{
		UIScrollView view = scrollView != null ? scrollView : NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view != null)
		{
			view.Drag(delta);
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	public BoolDelegate onPress;

	void OnPress(bool isPressed)
	{
		if (onPress != null)
		{
			onPress(gameObject, isPressed);
		}
	}
}

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;

	void OnClick()
	{
		if (enabled)
		{
			NGUITools.PlaySound(audioClip);
		}
	}
}

public class UICamera : MonoBehaviour
{
	static bool dragged;

	/// <summary>
	/// Unlike NGUI, which raycasts from the touch and reaches only the nearest collider under it,
	/// this stub reaches any active object with an enabled collider while any UICamera is enabled,
	/// whatever covers it.
	/// </summary>
	static bool Reaches(GameObject target)
	{
		Collider collider = target.GetComponent<Collider>();
		if (!target.activeInHierarchy || collider == null || !collider.enabled)
		{
			return false;
		}
		foreach (UICamera camera in FindObjectsOfType<UICamera>())
		{
			if (camera.enabled)
			{
				return true;
			}
		}
		return false;
	}

	static bool Touchable(GameObject target)
	{
		Collider collider = target.GetComponent<Collider>();
		return target.activeInHierarchy && collider != null && collider.enabled;
	}

	public static void Press(GameObject target)
	{
		Input.touchCount = 1;
		dragged = false;
		if (Reaches(target))
		{
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		if (Touchable(target))
		{
			target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void Drag(GameObject target, Vector2 delta)
	{
		dragged = true;
		if (Reaches(target))
		{
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void Release(GameObject target)
	{
		Input.touchCount = 0;
		if (Reaches(target))
		{
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			// Any Drag call since the press cancels the click here, however small the delta,
			// whereas NGUI still clicks below its drag threshold.
			if (!dragged)
			{
				target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (Touchable(target))
		{
			target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
