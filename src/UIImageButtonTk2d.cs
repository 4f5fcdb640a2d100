using UnityEngine;

/// <summary>
/// A button on a tk2d sprite: enabled, its collider takes taps and the sprite shows normalSprite;
/// disabled, the collider is off and the sprite shows disabledSprite.
/// </summary>
public class UIImageButtonTk2d : MonoBehaviour
{
	public tk2dBaseSprite target;
	public string normalSprite;
	public string disabledSprite;

	public bool isEnabled
	{
		get
		{
			Collider buttonCollider = GetComponent<Collider>();
			return buttonCollider != null && buttonCollider.enabled;
		}
		set
		{
			Collider buttonCollider = GetComponent<Collider>();
			if (buttonCollider != null)
			{
				buttonCollider.enabled = value;
			}
			if (target != null)
			{
				target.SetSprite(value ? normalSprite : disabledSprite);
			}
		}
	}
}
