/*
 * Cycles the text's trailing dots from none up to three, one step every 0.8 seconds, keeping the
 * rest of the text. Empty text stops the cycle.
 */
using UnityEngine;
using System.Collections.Generic;


public class AnimatedDots2 : MonoBehaviour {
	public tk2dTextMesh text;
	int dotCount;
	
	// Use this for initialization
	void OnEnable () {
		dotCount = 0;
		Animate();
	}

	void Animate() {
		CancelInvoke("Animate");
		string str = text.text;
		if (str.Length == 0)
			return;
		
		// remove old dots
		int numDots = 0;
		// Counts the trailing dots (e.g. "Wait.." gives 2) so they can be removed before dotCount
		// new dots are appended.
		for (; numDots < str.Length && str[str.Length-1-numDots] == '.'; numDots++);
		str = str.Remove(str.Length-numDots, numDots);
		
		// add new ones
		for (int i = 0; i<dotCount; i++) {
			str += ".";
		}
		
		dotCount++;
		if (dotCount>3)
			dotCount=0;
		
		text.text = str;
		text.Commit();
		Invoke("Animate", 0.8f);
	}
}
