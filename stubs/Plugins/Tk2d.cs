// Stand-in for the 2D Toolkit plug-in (sprites, sliced and clipped sprites, text meshes, sprite
// animators, the UI progress bar, the tk2d camera and sprite collections) and for SmoothMoves'
// BoneAnimation. They hold what a sprite or text shows; nothing is drawn.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public Material[] materials = new Material[0];
	public Texture[] textures = new Texture[0];
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField]
	Color colorValue = Color.white;
	[SerializeField]
	Vector3 scaleValue = Vector3.one;
	[SerializeField]
	string spriteName = string.Empty;
	[SerializeField]
	tk2dSpriteCollectionData collection;
	// The blank sprite's size.
	const float SpriteSize = 100f;

	public Color color
	{
		get { return colorValue; }
		set { colorValue = value; }
	}

	public Vector3 scale
	{
		get { return scaleValue; }
		set { scaleValue = value; }
	}

	public string CurrentSpriteName
	{
		get { return spriteName; }
	}

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public void SetSprite(string name)
	{
		spriteName = name;
	}

	public virtual Bounds GetBounds()
	{
		// Uses a fixed 100-unit square times the absolute x and y of the scale, centred at zero,
		// rather than the toolkit's sprite-definition bounds: a scale of (2, -0.5) gives 200 by
		// 50.
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(SpriteSize * scaleValue.x), Mathf.Abs(SpriteSize * scaleValue.y), 0));
	}

	public BoxCollider CreateSimpleBoxCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null)
		{
			box = gameObject.AddComponent<BoxCollider>();
		}
		box.size = GetBounds().size;
		return box;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	public void UpdateAlphas(byte topLeft, byte topRight, byte bottomLeft, byte bottomRight)
	{
		Color c = color;
		c.a = (topLeft + topRight + bottomLeft + bottomRight) / 4f / 255f;
		color = c;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(100, 100);

	public override Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(dimensions.x * scale.x, dimensions.y * scale.y, 0));
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
}

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	string textValue = string.Empty;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	// The width of a character of the blank font.
	const float CharacterWidth = 20f;

	public string text
	{
		get { return textValue; }
		set { textValue = value == null ? string.Empty : value; }
	}

	public void Commit()
	{
	}

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		// Each character counts as 20 wide and the line as 20 high, whatever the font, times
		// scale: "abc" at scale 1 gives 60 by 20.
		return new Bounds(Vector3.zero, new Vector3(str.Length * CharacterWidth * scale.x, CharacterWidth * scale.y, 0));
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dBaseSprite Sprite
	{
		get { return GetComponent<tk2dBaseSprite>(); }
	}

	public void Play()
	{
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	[SerializeField]
	float percent;
	public tk2dClippedSprite clippedSpriteBar;

	public float Value
	{
		get { return percent; }
		set { percent = Mathf.Clamp01(value); }
	}
}

[Serializable]
public class tk2dCameraSettings
{
	public float orthographicSize = 1f;
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraSettings CameraSettings = new tk2dCameraSettings();
	public int nativeResolutionWidth = 768;
	public int nativeResolutionHeight = 1024;
}

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		public void CrossFade(string animationName)
		{
		}
	}
}
