/*
 * Each time the object is enabled, starts every listed Animation playing its default clip through
 * a coroutine-returning Play call with an empty callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnableAnimation : MonoBehaviour
{
	[SerializeField]
	private List<Animation> AnimationsToEnable = null;
	
	void OnEnable () {
		foreach(Animation animationToEnable in AnimationsToEnable)
		{
			StartCoroutine(animationToEnable.Play(animationToEnable.clip.name, false, ()=> {}));
		}
	}
}
