/*
 * Runs the orientation manager's autorotate check once per frame, after all Update calls.
 */
using UnityEngine;

public class OrientationManagerHelper : MonoBehaviour
{
	void LateUpdate()
	{
		OrientationManager.Check();
	}
}
