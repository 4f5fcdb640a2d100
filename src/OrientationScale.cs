/*
 * Sets this object's local scale by orientation and aspect ratio, using the same bands as
 * OrientationPosition. Each orientation has a default scale and two for other aspect ratios, used
 * directly at the ends of the range and blended linearly between neighbours when lerping is on.
 * Besides Awake and orientation changes it also recomputes in OnEnable, from the current
 * orientation and screen size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrientationScale : MonoBehaviour
{
    public Vector3 landscapeScale4_3_AKA_Default;
    public bool lerpLandscapeScale;
    public Vector3 landscapeScale3_2;
    public Vector3 landscapeScale16_9;
    public Vector3 portraitScale3_4_AKA_Default;
    public bool lerpPortraitScale;
    public Vector3 portraitScale2_3;
    public Vector3 portraitScale9_16;

    void Awake()
    {
        if(Application.isPlaying)
        {
            OrientationManager.orientationChanged += new OrientationManager.OrientationChanged(OrientationChanged);
            OrientationChanged(OrientationManager.GetOrientation());
        }
    }

    void OnDestroy()
    {
        if(Application.isPlaying)
        {
            OrientationManager.orientationChanged -= new OrientationManager.OrientationChanged(OrientationChanged);
        }
    }

    void OnEnable()
    {
        if(Application.isPlaying)
        {
            // On first activation this runs right after Awake, so the scale is simply computed
            // twice.
            OrientationChanged(OrientationManager.GetOrientation());
        }
    }

    void UpdateScale(ScreenOrientation orientation)
    {
        Vector3 scale = portraitScale3_4_AKA_Default;

        // Only landscape values take this branch; Unknown and the portrait values use the portrait
        // settings.
        if(orientation == ScreenOrientation.Landscape || orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
        {
            scale = landscapeScale4_3_AKA_Default;

            if(lerpLandscapeScale)
            {
                float ratio = (float)Screen.width / (float)Screen.height;

                float width4_to_height3 = 4f / 3f;//1.333333f; //Galaxy Tab
                float width3_to_height2 = 3f / 2f;//1.5f;      //ipad2, ipad3, ipad4
                float width16_to_height9 = 1.775f;   //Droids

                // Ratios at or below 4:3 use the default, and ratios at or above the 16:9
                // threshold use the 16:9 scale.
                if(ratio <= width4_to_height3)
                {
                    scale = landscapeScale4_3_AKA_Default;
                }
                else if(ratio > width4_to_height3 && ratio < width3_to_height2)
                {
                    float t = Mathf.InverseLerp(width3_to_height2, width4_to_height3, ratio);
                    scale = Vector3.Lerp(landscapeScale3_2, landscapeScale4_3_AKA_Default, t);
                }
                else if(ratio == width3_to_height2)
                {
                    // Reached only at exactly 3:2; the blends on either side give this same scale
                    // at that ratio.
                    scale = landscapeScale3_2;
                }
                else if(ratio > width3_to_height2 && ratio < width16_to_height9)
                {
                    // Example: ratio 1.6 gives (1.6 - 1.775) / (1.5 - 1.775), about 0.64, so the
                    // scale lies about 64 percent of the way from the 16:9 scale to the 3:2 scale.
                    float t = Mathf.InverseLerp(width16_to_height9, width3_to_height2, ratio);
                    scale = Vector3.Lerp(landscapeScale16_9, landscapeScale3_2, t);
                }
                else if(ratio >= width16_to_height9)
                {
                    scale = landscapeScale16_9;
                }
            }
        }
        else
        {
            scale = portraitScale3_4_AKA_Default;

            if(lerpPortraitScale)
            {
                float ratio = (float)Screen.width / (float)Screen.height;

                float width3_to_height4 = 1f / (4f / 3f);//0.75f; //Galaxy Tab
                float width2_to_height3 = 1f / (3f / 2f);//0.666667f;  //ipad2, ipad3, ipad4
                float width9_to_height16 = 0.5633803f;      //Droids

                // Portrait uses inverted ratios: 3:4 or wider uses the default, and ratios at or
                // below the 9:16 threshold use the 9:16 scale.
                if(ratio >= width3_to_height4)
                {
                    scale = portraitScale3_4_AKA_Default;
                }
                else if(ratio < width3_to_height4 && ratio > width2_to_height3)
                {
                    // Weight 0 at 2:3 and 1 at 3:4; ratio 0.7 gives 0.4, so the scale lies 40
                    // percent of the way from the 2:3 scale to the default.
                    float t = Mathf.InverseLerp(width2_to_height3, width3_to_height4, ratio);
                    scale = Vector3.Lerp(portraitScale2_3, portraitScale3_4_AKA_Default, t);
                }
                else if(ratio == width2_to_height3)
                {
                    scale = portraitScale2_3;
                }
                else if(ratio < width2_to_height3 && ratio > width9_to_height16)
                {
                    float t = Mathf.InverseLerp(width9_to_height16, width2_to_height3, ratio);
                    // Weight 0 at the 9:16 threshold and 1 at 2:3, so this blend and the one above
                    // meet at the 2:3 scale.
                    scale = Vector3.Lerp(portraitScale9_16, portraitScale2_3, t);
                }
                else if(ratio <= width9_to_height16)
                {
                    scale = portraitScale9_16;
                }
            }
        }

        this.gameObject.transform.localScale = scale;
    }

    void OrientationChanged(ScreenOrientation orientation)
    {
        UpdateScale(orientation);
    }
}
