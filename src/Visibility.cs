using UnityEngine;

/// <summary>
/// Whether the object is on screen: active, and inside the main camera's view.
/// </summary>
public class Visibility : MonoBehaviour
{
	public bool IsVisible()
	{
		Camera camera = Camera.main;
		if (!gameObject.activeInHierarchy || camera == null)
		{
			return false;
		}

		Vector3 offset = transform.position - camera.transform.position;
		return Mathf.Abs(offset.x) <= camera.orthographicSize * camera.aspect && Mathf.Abs(offset.y) <= camera.orthographicSize;
	}
}
