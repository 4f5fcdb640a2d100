/*
 * Shows the real coin balance with a background that widens for long numbers. Flying coins are
 * drawn from a pool, move along Bezier curves and turn promised coins into real coins when they
 * land. A click opens the store unless a blocker is registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinDisplay : MonoBehaviour {

	public tk2dTextMesh coins;
	public tk2dSlicedSprite background;
	public Transform coinLocation;
	public Transform coinParent;
	private List<Coin> coinPool = new List<Coin>();
	private float backgroundWidth;
	private bool subscribed;

	/// <summary>
	/// Any registered object stops OnClick from opening the store. Duplicates are ignored, so one
	/// removal clears an object.
	/// </summary>
	public static List<object> storeBlockers = new List<object>();

	public static void AddStoreBlocker(object obj) {
		if(!storeBlockers.Contains(obj)) {
			storeBlockers.Add(obj);
		}
	}

	public static void RemoveStoreBlocker(object obj) {
		storeBlockers.Remove(obj);
	}

	private void Awake() {
		GameObject prefab = (GameObject)Resources.Load( "Prefabs/Money", typeof(GameObject) );
		// The pool holds a fixed 64 coins. AnimateCoins launches nothing while all of them are
		// flying.
		for( int i = 0; i < 64; i++ ){
			GameObject obj = NGUITools.AddChild( coinParent.gameObject, prefab );
			coinPool.Add(obj.GetComponent<Coin>());
			obj.SetActive(false);
		}
		// This starting width is the base that UpdateCoins widens from.
		backgroundWidth = background.dimensions.x;
		CoinManager.realValueUpdated += RealValueUpdated;
		// Shows the current balance at once, because the event only fires on later changes.
		RealValueUpdated(CoinManager.GetReal());
	}

	private void OnDestroy() {
		CoinManager.realValueUpdated -= RealValueUpdated;
	}

	private void LateUpdate() {
		for( int i = 0; i < coinPool.Count; i++ ){
			Coin coin = coinPool[i];
			if( coin.animating ){
				coin.timeElapsed += Time.deltaTime;
				BezierCurve curve = coin.landscapeCurve;
				// The portrait curve is used only while its object is active. Otherwise the
				// landscape curve is used.
				if( coin.portraitCurve != null && coin.portraitCurve.gameObject.activeSelf ){
					curve = coin.portraitCurve;
				}
				// A curve whose object is inactive in the hierarchy ends the flight at once.
				if(curve != null && !curve.gameObject.activeInHierarchy) {
					curve = null;
				}
				// A finished coin is hidden and its value moves from promised to real coins. The
				// update event then refreshes this label.
				if( coin.timeElapsed >= coin.duration || curve == null ){
					coin.gameObject.SetActive( false );
					coin.animating = false;
					AddCoinValue( coin.value );
				} else {
					// Sine easing starts fast and slows on arrival. Halfway through the duration,
					// t = sin(π/4) ≈ 0.71.
					float t = Mathf.Sin( Mathf.PI * 0.5f * ( coin.timeElapsed / coin.duration ) );
					coin.gameObject.transform.position = curve.PositionAtTime( t );
				}
			}
		}
	}

	public void AnimateCoins( int add, float duration, BezierCurve landscapeCruve, BezierCurve portraitCurve ){
		for( int i = 0; i < coinPool.Count; i++ ){
			Coin coin = coinPool[i];
			// Uses the first idle coin in the pool.
			if( !coin.animating ){
				coin.gameObject.SetActive( true );
				coin.value = add;
				coin.landscapeCurve = landscapeCruve;
				coin.portraitCurve = portraitCurve;
				coin.duration = duration;
				coin.timeElapsed = 0;
				coin.animating = true;
				break;
			}
		}
	}

	private void AddCoinValue( int v ){
		CoinManager.TransferPromised(v);
	}

	private void SetCoinValue( int v ){
		UpdateCoins(v);
	}

	private void RealValueUpdated( int real ){
		SetCoinValue(real);
	}

	private void UpdateCoins( int v ){
		string str = v.ToString();
		// A negative value is shown as a dash.
		if (v < 0) {
			str = "-";
		}
		coins.text = str;
		coins.Commit();
		Vector2 dimensions = background.dimensions;
		if( str.Length >= 8 ){
			dimensions.x = backgroundWidth + 38;
		} else if( str.Length >= 12 ){
			dimensions.x = backgroundWidth + 53;
		} else {
			dimensions.x = backgroundWidth;
		}
		background.dimensions = dimensions;
		// The coin icon x is the background x, minus its width, plus 27. Its y is half the
		// background height plus 1 above it. It keeps its own z.
		Vector3 pos = coinLocation.transform.localPosition;
		pos = background.transform.localPosition;
		pos.x -= background.dimensions.x;
		pos.x += 27;
		pos.y += background.dimensions.y*0.5f + 1;
		pos.z = coinLocation.transform.localPosition.z;
		coinLocation.transform.localPosition = pos;
	}

	public void ShowStore() {
		// When offline, except during the Store_Info tutorial, a no-internet popup opens in front
		// of the main camera instead of the store.
		if (Application.internetReachability == NetworkReachability.NotReachable && "Store_Info" != TutorialManager.GetCurrentTutorial()) {
			GameObject prefab = (GameObject)Resources.Load("Prefabs/NoInternetConnectionAvailablePopup", typeof(GameObject));
			GameObject obj = NGUITools.AddChild(Camera.main.gameObject, prefab);
			obj.layer = prefab.layer;
			obj.transform.localPosition += new Vector3(0, 0, 25f);
		
		} else {
			string sale = SaleManager.FeaturedUnit();
			if (!string.IsNullOrEmpty(sale)) {
				StoreManager.ShowMerchandising( "Store" );
			} else {
				StoreManager.ShowMerchandising( "Store" );
			}
		}
	}

	private void OnClick() {
		if( storeBlockers.Count == 0 ) {
			ShowStore();
		}
	}
}
