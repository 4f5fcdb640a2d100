/*
 * Shows the popup, records the coins as promised, and counts them up while flying coins turn them
 * into real coins.
 */
using UnityEngine;

public class CoinsEarnedFromVideoPopup : MonoBehaviour {

	public CoinDisplay coinDisplay;
	public CoinCountUp coinCountUp;
	public tk2dSpriteAnimator spinningCoin;
	public BezierCurve landscapeCurve;
	public BezierCurve portraitCurve;

	public void Show( int coins ){
		gameObject.SetActive(true);

		// The coins are made promised first, so the flying coins' transfers have a balance to draw
		// from.
		CoinManager.AddPromised(coins);
		StartCoroutine(coinCountUp.CountUp(coins, coinDisplay, landscapeCurve, portraitCurve));
		spinningCoin.Play();
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
