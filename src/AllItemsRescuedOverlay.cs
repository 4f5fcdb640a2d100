/*
 * Displays the rescued items and a coin reward that counts up while a coin travels along a curve
 * into the coin display. Awake points both curves from the spinning coin to the display's coin
 * location. Show and Hide toggle the overlay and register or remove it, keyed by this object, as a
 * store blocker and sale hider.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllItemsRescuedOverlay : MonoBehaviour
{
	public tk2dTextMesh coinReward;
	public CoinCountUp coinCountUp;
	public tk2dSpriteAnimator spinningCoin;
	public tk2dSpriteAnimator spinningCoinOutline;
	public CoinDisplay coinDisplay;

	public BezierCurve landscapeCurve;
	public BezierCurve portraitCurve;
	public Transform[] itemLocations;

	void Awake()
	{
		landscapeCurve.point0 = spinningCoin.gameObject.transform;
		landscapeCurve.point3 = coinDisplay.coinLocation;
		portraitCurve.point0 = spinningCoin.gameObject.transform; 
		portraitCurve.point3 = coinDisplay.coinLocation;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		CoinDisplay.AddStoreBlocker(this);
		SaleTimerDisplay.AddSaleHider(this);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		CoinDisplay.RemoveStoreBlocker(this);
		SaleTimerDisplay.RemoveSaleHider(this);
	}

	public bool IsVisible()
	{
		return gameObject.activeSelf;
	}

	public void SetItems(List<RescuedItemInfo> items, int reward)
	{
		// Old children are destroyed first; Destroy waits until the end of the frame, so
		// childCount stays steady during the inner loop.
		for (var i = 0; i < itemLocations.Length; ++i)
		{
			for (var j = 0; j < itemLocations[i].childCount; ++j)
			{
				Destroy(itemLocations[i].GetChild(j).gameObject);
			}
		}

		// Item i goes into slot i, so more items than slots throws an index error. Mystery items
		// use the MYSTERY prefab, and a prefab that fails to load leaves its slot empty.
		for (var i = 0; i < items.Count; ++i)
		{
			var item = items[i].item;
			var itemPrefabPath = item.prefab2;

			if (items[i].isMystery == true)
			{
				itemPrefabPath = RarityDataManager.LookupItem("MYSTERY").prefab2;
			}

			var itemPrefab = (GameObject)Resources.Load(itemPrefabPath, typeof(GameObject));
			if (itemPrefab != null)
			{
				NGUITools.AddChild(itemLocations[i].gameObject, itemPrefab);
			}
		}
		
		coinReward.text = reward.ToString();
		coinReward.Commit();
		spinningCoin.Play();
		spinningCoinOutline.Play();
		StartCoroutine(coinCountUp.CountUp(reward, coinDisplay, landscapeCurve, portraitCurve));
		NGUITools.PlaySound( (AudioClip) Resources.Load("Sounds/Effects/UI/SFX_10ofOneAnimal") );
	}
}
