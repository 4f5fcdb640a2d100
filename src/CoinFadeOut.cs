/*
 * Spawns a floating coin-change label under a parent, written "+N" or "-N". It drifts 60 units, up
 * for gains and down for losses, over 0.8 s, and starts fading at 0.4 s.
 */
using UnityEngine;

public class CoinFadeOut : MonoBehaviour {
	
	public static void Begin( Transform parent, int coins, Vector3 offset ){
		// A zero amount spawns nothing.
		if( coins == 0 ){
			return;
		}
		GameObject prefab = (GameObject)Resources.Load( "Prefabs/CoinAdded", typeof(GameObject) );

		GameObject obj = NGUITools.AddChild( parent.gameObject, prefab );
		obj.transform.localPosition = offset;
		CoinFadeOut fadeout = obj.GetComponent<CoinFadeOut>();
		fadeout.Animate( coins );
	}

	private void Animate( int coins ){
		tk2dTextMesh text = gameObject.GetComponentInChildren<tk2dTextMesh>();
		// Positive amounts get an explicit plus sign. Negative ones already print their minus.
		if( coins > 0 ){
			text.text = "+"+coins;
		} else {
			text.text = coins.ToString();
		}
		text.Commit ();
		Vector3 pos = gameObject.transform.localPosition;
		float yOffset = 60;
		if (coins < 0) {
			yOffset = -yOffset;
		}
		pos.y += yOffset;
		TweenPosition tweenPosition = TweenPosition.Begin( gameObject, 0.8f, pos );
		tweenPosition.delay = 0;
		TweenColorTk2d tweenColor = TweenColorTk2d.Begin( text.gameObject, 0.8f, new Color( 1f, 1f, 1f, 0f ) );
		tweenColor.delay = 0.4f;
		// The object is destroyed 1 s after it starts.
		Destroy( gameObject, 1f );
	}
}
