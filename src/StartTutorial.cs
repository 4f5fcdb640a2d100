/*
 * Turns off every UICamera in the scene while enabled and turns them all back on when disabled. A
 * mouse press sends "StartTutorial" to ItemFinder.
 */
using UnityEngine;

public class StartTutorial : MonoBehaviour
{
    public GameObject ItemFinder;

	private void OnMouseDown()
	{
		ItemFinder.SendMessage("StartTutorial");
	}

	private void OnEnable()
	{
		// Get all UI Cameras
		UICamera[] uiCameras = GameObject.FindObjectsOfType<UICamera>();
		foreach (UICamera cam in uiCameras)
			cam.enabled = false;
	}

	private void OnDisable()
	{
		// Get all UI Cameras again
		UICamera[] uiCameras = GameObject.FindObjectsOfType<UICamera>();
		foreach (UICamera cam in uiCameras)
			cam.enabled = true;
	}
}
