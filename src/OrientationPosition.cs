/*
 * Moves this object to a local position chosen by orientation and, optionally, by aspect ratio.
 * Each orientation has a default position and two more for other aspect ratios. With lerping on,
 * the width-to-height ratio picks a position, and ratios between two reference points blend
 * linearly between their positions. The position is applied in Awake and on each orientation
 * change while playing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrientationPosition : MonoBehaviour
{
    public Vector3 landscapePosition4_3_AKA_Default;
    public bool lerpLandscapePosition;
    public Vector3 landscapePosition3_2;
    public Vector3 landscapePosition16_9;
    public Vector3 portraitPosition3_4_AKA_Default;
    public bool lerpPortraitPosition;
    public Vector3 portraitPosition2_3;
    public Vector3 portraitPosition9_16;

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

    void UpdatePosition(ScreenOrientation orientation)
    {
        // Both branches below overwrite this; Unknown falls into the portrait branch.
        Vector3 position = portraitPosition3_4_AKA_Default;

        if(orientation == ScreenOrientation.Landscape || orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
        {
            position = landscapePosition4_3_AKA_Default;

            if(lerpLandscapePosition)
            {
                // Both sizes are cast to float before dividing so the fraction is kept.
                float ratio = (float)Screen.width / (float)Screen.height;

                float width4_to_height3 = 4f / 3f;//1.333333f; //Galaxy Tab
                float width3_to_height2 = 3f / 2f;//1.5f;      //ipad2, ipad3, ipad4
                float width16_to_height9 = 1.775f;   //Droids

                // Ratios at or below 4:3 use the default, and ratios at or above the 16:9
                // threshold use the 16:9 position.
                if(ratio <= width4_to_height3)
                {
                    position = landscapePosition4_3_AKA_Default;
                }
                else if(ratio > width4_to_height3 && ratio < width3_to_height2)
                {
                    // InverseLerp runs from the 3:2 end to the 4:3 end. Example: ratio 1.4 gives
                    // (1.4 - 1.5) / (1.3333 - 1.5) = 0.6, so the position lies 60 percent of the
                    // way from the 3:2 position to the default.
                    float t = Mathf.InverseLerp(width3_to_height2, width4_to_height3, ratio);
                    position = Vector3.Lerp(landscapePosition3_2, landscapePosition4_3_AKA_Default, t);
                }
                else if(ratio == width3_to_height2)
                {
                    // Reached only at exactly 3:2; nearby ratios fall into a blend, and both
                    // blends meet this position at that ratio.
                    position = landscapePosition3_2;
                }
                else if(ratio > width3_to_height2 && ratio < width16_to_height9)
                {
                    float t = Mathf.InverseLerp(width16_to_height9, width3_to_height2, ratio);
                    // Weight 0 at the 16:9 threshold and 1 at 3:2, so the position moves from the
                    // 16:9 value to the 3:2 value as the screen narrows.
                    position = Vector3.Lerp(landscapePosition16_9, landscapePosition3_2, t);
                }
                else if(ratio >= width16_to_height9)
                {
                    position = landscapePosition16_9;
                }
            }
        }
        else
        {
            position = portraitPosition3_4_AKA_Default;

            if(lerpPortraitPosition)
            {
                float ratio = (float)Screen.width / (float)Screen.height;

                float width3_to_height4 = 1f / (4f / 3f);//0.75f; //Galaxy Tab
                float width2_to_height3 = 1f / (3f / 2f);//0.666667f;  //ipad2, ipad3, ipad4
                float width9_to_height16 = 0.5633803f;      //Droids

                // Portrait uses inverted ratios: 3:4 or wider uses the default, and ratios at or
                // below the 9:16 threshold use the 9:16 position.
                if(ratio >= width3_to_height4)
                {
                    position = portraitPosition3_4_AKA_Default;
                }
                else if(ratio < width3_to_height4 && ratio > width2_to_height3)
                {
                    // Example: ratio 0.7 gives (0.7 - 0.6667) / (0.75 - 0.6667) = 0.4, so the
                    // position lies 40 percent of the way from the 2:3 position to the default.
                    float t = Mathf.InverseLerp(width2_to_height3, width3_to_height4, ratio);
                    position = Vector3.Lerp(portraitPosition2_3, portraitPosition3_4_AKA_Default, t);
                }
                else if(ratio == width2_to_height3)
                {
                    // Reached only at exactly 2:3; both neighbouring blends give this same
                    // position at that ratio.
                    position = portraitPosition2_3;
                }
                else if(ratio < width2_to_height3 && ratio > width9_to_height16)
                {
                    float t = Mathf.InverseLerp(width9_to_height16, width2_to_height3, ratio);
                    position = Vector3.Lerp(portraitPosition9_16, portraitPosition2_3, t);
                }
                else if(ratio <= width9_to_height16)
                {
                    position = portraitPosition9_16;
                }
            }
        }

        this.gameObject.transform.localPosition = position;
    }

    void OrientationChanged(ScreenOrientation orientation)
    {
        UpdatePosition(orientation);
    }
}
