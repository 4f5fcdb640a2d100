/*
 * Swaps the clip region of the UIPanel on this object between a landscape and a portrait setting
 * as the orientation changes, and applies the current one in Awake. Unlike the other orientation
 * scripts here it subscribes without checking whether the game is playing.
 */
using UnityEngine;

public class OrientationPanelSize : MonoBehaviour
{
    public Vector4 landscapeClippingRange;
    public Vector4 portraitClippingRange;

    private UIPanel panel;

    void Awake()
    {
        panel = this.gameObject.GetComponent<UIPanel>();

        OrientationManager.orientationChanged += new OrientationManager.OrientationChanged(OrientationChanged);

        OrientationChanged(OrientationManager.GetOrientation());
    }

    void OnDestroy()
    {
        OrientationManager.orientationChanged -= new OrientationManager.OrientationChanged(OrientationChanged);
    }

    void OrientationChanged(ScreenOrientation orientation)
    {
        // Values not listed, such as Unknown before a manager exists, leave the clip region
        // unchanged.
        switch(orientation)
        {
            case ScreenOrientation.LandscapeLeft:
            case ScreenOrientation.LandscapeRight:
            {
                panel.baseClipRegion = landscapeClippingRange;
            }break;

            case ScreenOrientation.Portrait:
            case ScreenOrientation.PortraitUpsideDown:
            {
                panel.baseClipRegion = portraitClippingRange;
            }break;
        }
    }
}
