/*
 * Pulses each dot sprite in turn from white to a fixed tint over half a second and back, then
 * wraps to the first dot and repeats forever.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AnimatedDots : MonoBehaviour {
	public tk2dSprite[] dots;
	
	// Use this for initialization
	void OnEnable () {
		Animate();
	}

	void Animate() {
		// Stopping first keeps repeated enabling from running two pulse loops at once.
		StopCoroutine("_Animate");
		StartCoroutine("_Animate");
	}
	
	IEnumerator _Animate() {
		float duration = 1f;
		int i=0;
		
		while (i<dots.Length) {
			TweenColorTk2d tween = TweenColorTk2d.Begin(dots[i].gameObject, duration/2f, new Color32(164,71,184,255));
			tween.from = new Color32(255,255,255,255);
			tween.method = UITweener.Method.Linear;
			
			yield return new WaitForSeconds(duration/2f);
			
			tween.PlayReverse();
			
			yield return new WaitForSeconds(duration/2f);
			
			i++;
			if (i >= dots.Length)
				i=0;
		}
	}
}
