using UnityEngine;

/// <summary>
/// With ExecuteInEditMode the callbacks also run in the editor, but every orientation call is
/// guarded by Application.isPlaying, so dimensions change only in play mode.
/// </summary>
[ExecuteInEditMode]
public class OrientationTk2d9SliceSpriteDimensions : MonoBehaviour
{
	//this script changes the dimensions of a 9 sliced sprite, when the orientation changes.
	//it does this by invoking tk2dSlicedSprite.dimensions
	//the slicesprite object must have this script&a tk2dSlicedSprite script.

	//4:3 AKA default or conventional
	public Vector2 landscapeDimensions4_3_AKA_Default;
	//lerp; for stretched 1.5 aspect ratio
	public bool lerpLandscapeDimensions = false;
	public Vector2 landscapeDimensions3_2;
	//lerp; for stretched 16:9 aspect ratio
	public Vector2 landscapeDimensions16_9;

	//3:4 AKA default or conventional
	public Vector2 portraitDimensions3_4_AKA_Default;
	//lerp; for stretched 2:3 aspect ratio
	public bool lerpPortraitDimensions = false;
	public Vector2 portraitDimensions2_3;
	//lerp; for stretched 9:16 aspect ratio
	public Vector2 portraitDimensions9_16;

	private tk2dBaseSprite sprite;

	void Awake()
	{
		//subscribe to OrientationManager.orientationChanged
		if (Application.isPlaying)
		{
			// Subscribe first, then apply the current orientation right away, so the sprite is
			// sized before the first change event arrives.
			OrientationManager.orientationChanged += OrientationChanged;
			OrientationChanged(OrientationManager.GetOrientation());
		}
	}

	void OnDestroy()
	{
		//unsubscribe from OrientationManager.orientationChanged
		if (Application.isPlaying)
		{
			// Unsubscribing here rather than in OnDisable means a disabled object still resizes on
			// orientation changes.
			OrientationManager.orientationChanged -= OrientationChanged;
		}
	}

	void OnEnable()
	{
		//Only needs to check default orientation on start up, otherwise uses orientationChanged delegate
		if (Application.isPlaying)
		{
			// Awake has already applied the orientation on the first enable, so this repeats it;
			// on later enables it catches changes that happened while disabled.
			OrientationChanged(OrientationManager.GetOrientation());
		}
	}

	/// <summary>
	/// The GameObject must carry a tk2dSlicedSprite, otherwise the final assignment throws.
	/// </summary>
	void UpdateDimensions(ScreenOrientation orientation)
	{
		//set default
		Vector2 dimensions = portraitDimensions3_4_AKA_Default;
		//check for Landscape Orientations
		if(orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
		{
			//set default
			dimensions = landscapeDimensions4_3_AKA_Default;
			//lerp to stretched 16:9 dimensions
			if(lerpLandscapeDimensions)
			{
				//cache Aspect Ratio
				float a = (float)Screen.width/(float)Screen.height;
				//ratios as floats
				float a4_3 = 1.3333334f;
				// InverseLerp runs from 3:2 to 4:3, so t is 1 at 4:3 and 0 at 3:2; at a = 1.4, t =
				// (1.4 - 1.5) / (1.3333 - 1.5) = 0.6, giving 60% of the 4:3 size and 40% of the
				// 3:2 size.
				float a3_2 = 1.5f;
				// 1.775 is just below 16/9 (1.7778), so a true 16:9 screen takes the >= branch and
				// gets exactly landscapeDimensions16_9; the branches together cover every ratio.
				float a16_9 = 1.775f;
				//if aspect ratio less than or equal to 4:3
				if(a <= a4_3)
				{
					//set dimensions to 4:3
					dimensions = landscapeDimensions4_3_AKA_Default;
				}
				//if aspect ratio is between 4:3 and 3:2
				else if(a > a4_3 && a < a3_2)
				{
					//calculate lerp value
					float t = Mathf.InverseLerp(a3_2, a4_3, a);
					//lerp between
					dimensions = Vector2.Lerp(landscapeDimensions3_2, landscapeDimensions4_3_AKA_Default, t);
				}
				//else if aspect ration is 3:2
				else if (a == a3_2)
				{
					//set dimensions to 3:2
					dimensions = landscapeDimensions3_2;
				}
				//else if aspect ratio is between 3:2 and 16:9
				else if(a > a3_2 && a < a16_9)
				{
					//calculate lerp value
					float t = Mathf.InverseLerp(a16_9, a3_2, a);
					//lerp between
					dimensions = Vector2.Lerp(landscapeDimensions16_9, landscapeDimensions3_2, t);
				}
				//else if aspect ratio is greater than or equal to 16:9
				else if (a >= a16_9)
				{
					//set dimensions to 16:9
					dimensions = landscapeDimensions16_9;
				}
			}
		}
		//else if Portrait Orientation
		else
		{
			//set default
			dimensions = portraitDimensions3_4_AKA_Default;
			//lerp to stretched 9:16 dimensions
			if(lerpPortraitDimensions)
			{
				//cache Aspect Ratio
				float a = (float)Screen.width/(float)Screen.height;
				//ratios as floats
				float a3_4 = 0.75f;
				// Portrait runs the other way: a narrower screen means a smaller ratio. At a =
				// 0.7, t = (0.7 - 0.6667) / (0.75 - 0.6667) = 0.4 toward 3:4.
				float a2_3 = 0.6666667f;
				// 0.5633803 is just above 9/16 (0.5625), so a 9:16 screen falls into the <=
				// branch.
				float a9_16 = 0.5633803f;
				//if aspect ratio is greater than or equal to 3:4
				if(a >= a3_4)
				{
					//set dimensions to 3:4
					dimensions = portraitDimensions3_4_AKA_Default;
				}
				//if aspect ratio is between 3:4 and 2:3
				else if(a < a3_4 && a > a2_3)
				{
					//calculate lerp value
					float t = Mathf.InverseLerp(a2_3, a3_4, a);
					//lerp between
					dimensions = Vector2.Lerp(portraitDimensions2_3, portraitDimensions3_4_AKA_Default, t);
				}
				//else if aspect ration is 2:3
				else if (a == a2_3)
				{
					//set dimensions to 2:3
					dimensions = portraitDimensions2_3;
				}
				//else if aspect ratio is between 2:3 and 9:16
				else if(a < a2_3 && a > a9_16)
				{
					//calculate lerp value
					float t = Mathf.InverseLerp(a9_16, a2_3, a);
					//lerp between
					dimensions = Vector2.Lerp(portraitDimensions9_16, portraitDimensions2_3, t);
				}
				//else if aspect ratio is less than or equal to 9:16
				else if (a <= a9_16)
				{
					//set dimensions to 9:16
					dimensions = portraitDimensions9_16;
				}
			}
		}
		//set dimensions
		gameObject.GetComponent<tk2dSlicedSprite>().dimensions = dimensions;

	}

	//method invoked automatically when OrientationManager updates
	void OrientationChanged(ScreenOrientation orientation)
	{
		//update aspect ratio sprite
		UpdateDimensions(orientation);
	}


}
