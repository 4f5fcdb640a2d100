/*
 * Switches a tk2d camera between a landscape and a portrait orthographic size each time
 * OrientationManager reports a new orientation. It applies the current orientation once on
 * startup.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraOrthographicSize : MonoBehaviour {

	public tk2dCamera tk2dCam;
	public float landscapeSize;
	public float portraitSize;

	private void Awake() {
		// The handler is only registered in play mode, so the edit-mode execution does nothing
		// here.
		if( Application.isPlaying ) {
			OrientationManager.orientationChanged += OrientationChanged;
			OrientationChanged( OrientationManager.GetOrientation() );
		}
	}

	private void OnDestroy() {
		if( Application.isPlaying ) {
			OrientationManager.orientationChanged -= OrientationChanged;
		}
	}

	private void OrientationChanged( ScreenOrientation orientation ) {
		switch( orientation ) {
			case ScreenOrientation.LandscapeLeft:
			case ScreenOrientation.LandscapeRight: {
				tk2dCam.CameraSettings.orthographicSize = landscapeSize;
				// The tk2d settings and the underlying Unity Camera are both set, so they agree.
				tk2dCam.GetComponent<Camera>().orthographicSize = landscapeSize;
				break;
			}
			case ScreenOrientation.Portrait:
			case ScreenOrientation.PortraitUpsideDown: {
				tk2dCam.CameraSettings.orthographicSize = portraitSize;
				tk2dCam.GetComponent<Camera>().orthographicSize = portraitSize;
				break;
			}
		}
		// The native resolution follows the screen size for every orientation. This includes
		// orientations not matched above, which leave the size unchanged.
		tk2dCam.nativeResolutionWidth = Screen.width;
		tk2dCam.nativeResolutionHeight = Screen.height;
	}
}
