/*
 * Switches two lists of objects so one set is active in landscape and the other in portrait,
 * following OrientationManager's change event. The state is applied at once in Awake and again on
 * every change while playing; in the editor the script does nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrientationGameObjectState : MonoBehaviour
{
    public GameObject[] enabledInLandscapeMode;
    public GameObject[] enabledInPortraitMode;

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

    void OrientationChanged(ScreenOrientation orientation)
    {
        // Unknown, which GetOrientation returns before any OrientationManager exists, counts as
        // portrait along with the portrait values.
        bool isLandscape = (orientation == ScreenOrientation.Landscape || orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight);

        for(int i = 0; i < enabledInLandscapeMode.Length; ++i)
        {
            enabledInLandscapeMode[i].SetActive(isLandscape);
        }

        for(int i = 0; i < enabledInPortraitMode.Length; ++i)
        {
            enabledInPortraitMode[i].SetActive(!isLandscape);
        }
    }
}
