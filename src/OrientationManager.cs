/*
 * A single persistent object polls Screen.orientation every frame and announces changes through
 * two static events. It also turns all four autorotate directions on or off from a static list of
 * blockers. Check, run each LateUpdate by OrientationManagerHelper, checks the blockers again, and
 * listeners read the current value through GetOrientation.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrientationManager : MonoBehaviour
{
    public delegate void OrientationChanged(ScreenOrientation orientation);

    public static OrientationChanged orientationWillChange;
    public static OrientationChanged orientationChanged;

    private static OrientationManager instance = null;
    private ScreenOrientation orientation;

    /// <summary>
    /// Static so blockers can register before any manager exists; entries stay until removed, and
    /// null ones are skipped during the check.
    /// </summary>
    private static List<AutoRotateBlocker> blockers = new List<AutoRotateBlocker>();

    public static void AddBlocker(AutoRotateBlocker blocker)
    {
        blockers.Add(blocker);
    }

    public static void RemoveBlocker(AutoRotateBlocker blocker)
    {
        blockers.Remove(blocker);
    }
            

    // begin static functionality

    public static ScreenOrientation GetOrientation()
    {
        if(instance == null)
        {
            return ScreenOrientation.Unknown;
        }

        return instance.orientation;
    }

	public static void Check()
	{
		if(instance != null)
		{
			instance.CheckBlockers();
		}
	}

    // end static functionality

    void Awake()
    {
        if(instance != null)
        {
            // A second manager destroys its own object and leaves the first as the only instance.
            Debug.LogWarning("An OrientationManager already exists. Destroying...");
            Destroy(this.gameObject);
            return;
        }

		DontDestroyOnLoad(this.gameObject);

        instance = this;
	}

    void Update()
    {
        ScreenOrientation newOrientation = Screen.orientation;

        if(orientation != newOrientation)
        {
            // Both events receive the new orientation, but the stored value changes only after
            // they return, so GetOrientation inside a handler still reports the old one.
            if(orientationWillChange != null)
            {
                orientationWillChange(newOrientation);
            }
            
            if(orientationChanged != null)
            {
                orientationChanged(newOrientation);
            }
        }

        orientation = newOrientation;
    }

    private void CheckBlockers()
    {
        bool set = true;

        for(int i = 0; i < blockers.Count; ++i)
        {
            AutoRotateBlocker blocker = blockers[i];

            if(blocker != null && blocker.BlocksRotation())
            {
                set = false;
                break;
            }
        }

		// Any finger on the screen also locks rotation, so the screen does not turn during a
		// gesture.
		if(Input.touchCount > 0)
		{
			set = false;
		}

        if(set)
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }
        else
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }
    }
}
