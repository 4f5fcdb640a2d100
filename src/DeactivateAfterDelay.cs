/*
 * Deactivates its GameObject after a delay; calls made while one is pending are ignored.
 */
using UnityEngine;

public class DeactivateAfterDelay : MonoBehaviour
{
	private bool isDeactivating= false;
	
	public void Deactivate(float delay)
	{
		if (isDeactivating) return;
		isDeactivating= true;
		Invoke("_Deactivate", delay);
	}
	
	private void _Deactivate()
	{
		gameObject.SetActive(false);
		isDeactivating= false;
	}
}
