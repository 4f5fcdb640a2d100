/*
 * Counts a coin label up from 0 to a value over about 0.3 seconds. It can also launch a flying
 * coin through CoinDisplay for each frame in which the count rises.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinCountUp : MonoBehaviour {

	private tk2dTextMesh coinText;

	private void Awake() {
		coinText = gameObject.GetComponent<tk2dTextMesh>();
	}

	public IEnumerator CountUp( int value, CoinDisplay coinDisplay = null, BezierCurve landscapeCurve = null, BezierCurve portraitCurve = null ) {
		float duration = 0.3f;
		float timeElapsed = 0;
		int count = 0;
		int previous = 0;
		while( true ){
			// With value 10, at 0.15 s the Lerp gives 5. Past 0.3 s, the clamp holds the count at
			// value.
			count = Mathf.Clamp( Mathf.RoundToInt( Mathf.Lerp( 0, value, timeElapsed/duration ) ), 0, value );
			if( coinDisplay != null ){
				if( count != previous ){
					float minDuration = 1.5f;
					float maxDuration = 1.8f;
					// Each launched coin carries only the rise since the last frame.
					coinDisplay.AnimateCoins( count-previous, Random.Range( minDuration, maxDuration ), landscapeCurve, portraitCurve );
				}
			}
			coinText.text = count.ToString();
			coinText.Commit();
			// The loop ends on the first frame the label shows value.
			if( count == value ){
				break;
			}
			timeElapsed += Time.deltaTime;
			previous = count;
			yield return null;
		}
	}
}
