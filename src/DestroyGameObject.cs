/*
 * Destroys the GameObject it is attached to when DestroyObject is called.
 */
using UnityEngine;

public class DestroyGameObject : MonoBehaviour
{
	public void DestroyObject()
	{
		Destroy(this.gameObject);
	}
}
