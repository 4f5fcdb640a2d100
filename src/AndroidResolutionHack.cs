/*
 * On wake, resets the width from the height when the aspect ratio falls outside 9:16 to 3:4, e.g.
 * 1200x1500 becomes 1125x1500. It then goes fullscreen and loads scene 1.
 */
using UnityEngine;


public class AndroidResolutionHack : MonoBehaviour {
		
	void Awake() {
		float ar = (float)Screen.width / (float)Screen.height;
		

		int width = Screen.width;
		int height = Screen.height;
		// hack to fix it on android
		if (ar > 0.75f)
			width = Mathf.FloorToInt(height * 3f / 4f);
		else if (ar < 0.5625f)
			width = Mathf.FloorToInt(height * 9f / 16f); 
		
		Screen.SetResolution(width, height, true);
		
		Application.LoadLevel(1);
	}
}
