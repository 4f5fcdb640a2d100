/*
 * Runs the reward screen shown after items are rescued. SetRescuedItems copies the list and starts
 * the SetRescuedItem coroutine, which resets the view and plays a timed sequence of tweens, rarity
 * sounds and fireworks, or a mystery box the player must finish. It then counts the coin reward up
 * and shows either Next or Add to Collection. NextClicked restarts the same coroutine at the
 * following index, and AddToCollectionClicked hides the screen and hands every rescued item to the
 * sticker book. For common items a rewarded video can be watched, and the ad handlers wired in
 * OnEnable toggle the bonus button and grant the reward a second time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemRescuedOverlay : MonoBehaviour
{
	public Transform itemParent;
	public tk2dTextMesh itemName;
	public tk2dTextMesh coinReward;
	public CoinCountUp coinCountUp;
	public MysteryBox mysteryBox;
	public Transform mysteryItemParent;
	public Transform mysterParticleParent;
	public GameObject nextButton;
	public GameObject addToCollectionButton;
	public GameObject videoBonusButton;
	public UIImageButtonTk2d videoBonusButtonSprite;
	/// <summary>
	/// One entry is picked at random for each item, after all of them are hidden.
	/// </summary>
	public GameObject[] elationText;
	public GameObject youRescuedText;
	public GameObject banner;
	public Animator ribbonAnimator;
	public GameObject rewardPanel;
	public Transform fireworksParent;
	/// <summary>
	/// Chosen by the item's lowest rarity in PlayFireworkParticles: Common, Uncommon, Rare and
	/// Artifact map to these four arrays in order.
	/// </summary>
	public ParticleSystem[] commonFireworks;
	public ParticleSystem[] uncommonFireworks;
	public ParticleSystem[] rareFireworks;
	public ParticleSystem[] ultraRarerFireworks;

	public tk2dSpriteAnimator spinningCoin;
	public tk2dSpriteAnimator spinningCoinOutline;
	public CoinDisplay coinDisplay;
	public BezierCurve landscapeCurve;
	public BezierCurve portraitCurve;

	/// <summary>
	/// Created in Awake. The two crowd sources alternate by item index so one crowd loop can end
	/// while the next starts.
	/// </summary>
	private AudioSource crowdAudioSource;
	private AudioSource crowdAudioSource2;
	private AudioSource elationDingAudioSource;
	private AudioSource elationDingAudioSource2;

	/// <summary>
	/// Private copy of the caller's list, indexed by rescuedItemIndex.
	/// </summary>
	private List<RescuedItemInfo> rescuedItems = new List<RescuedItemInfo>();
	/// <summary>
	/// Each pooled coin is switched off and stopped animating when the screen closes to the sticker
	/// book.
	/// </summary>
	private List<Coin> coinPool = new List<Coin>();

	private RescuedItemInfo rescuedItem;
	private int rescuedItemIndex;
	/// <summary>
	/// Set after a mystery item is opened, if the rating key is not yet saved, and consumed by
	/// RequestRating.
	/// </summary>
	private bool shouldRequestRating;
	/// <summary>
	/// Cleared for each item. Once set, ad-ready events no longer re-enable the bonus button.
	/// </summary>
	private bool videoBonusClaimed;

	private bool isTakingPhoto = false;

	/// <summary>
	/// Gates every rewarded-ad handler below, so ad events arriving while this screen is not
	/// rewarding are ignored.
	/// </summary>
	public static bool IsGameRewardingItems = false;

	public GameObject loadingVideoOverlay;
	public GameObject noVideoAvailablePopup;

	public static ItemRescuedOverlay instance = null;

	public GameObject glowRootObj;
    public GameObject spiralRootObj;

	void Awake ()
	{
		instance = this;

		// Both curves end at the coin display's location, so whichever curve CountUp uses, its
		// path finishes at the counter.
		landscapeCurve.point3 = coinDisplay.coinLocation;
		portraitCurve.point3 = coinDisplay.coinLocation;

		// Includes inactive children so disabled systems are covered too. Queue 3500 sits above
		// Unity's transparent queue of 3000, so fireworks draw over ordinary transparent
		// materials.
		ParticleSystem[] particleComponents = fireworksParent.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particleComponents.Length; i++) {
			particleComponents[i].GetComponent<Renderer> ().material.renderQueue = 3500;
		}
		
		// Sources are added at runtime, so none need to exist in the scene. Their volume is set on
		// each Show.
		crowdAudioSource = gameObject.AddComponent<AudioSource>();
		crowdAudioSource2 = gameObject.AddComponent<AudioSource>();
		elationDingAudioSource = gameObject.AddComponent<AudioSource>();
		elationDingAudioSource2 = gameObject.AddComponent<AudioSource>();
	}

    void OnEnable() {
        // Mirrors OnDisable exactly, so a disabled overlay receives no ad events. Both lists must
        // stay in step.
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdWillShowEvent += HandleRewardedVideoAdWillShow;
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent += HandleRewardedVideoAdDidClose;
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdIsNotReadyEvent += HandleRewardedVideoAdIsNotReady;
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdIsReadyEvent += HandleRewardedVideoAdIsReady;
    }

    void OnDisable() {
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdWillShowEvent -= HandleRewardedVideoAdWillShow;
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent -= HandleRewardedVideoAdDidClose;
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdIsNotReadyEvent -= HandleRewardedVideoAdIsNotReady;
        TabTale.Plugins.PSDK.PsdkEventSystem.Instance.onRewardedAdIsReadyEvent -= HandleRewardedVideoAdIsReady;
    }
	
	public void Show ()
	{
		gameObject.SetActive (true);
		
		// Registers this object as the key. Hide removes the same key, so every Show must be
		// paired with a Hide.
		CoinDisplay.AddStoreBlocker (this);
		SaleTimerDisplay.AddSaleHider (this);

		// Copied on each Show, so a changed sound setting takes effect the next time the screen
		// opens.
		crowdAudioSource.volume = NGUITools.soundVolume;
		crowdAudioSource2.volume = NGUITools.soundVolume;
		elationDingAudioSource.volume = NGUITools.soundVolume;
		elationDingAudioSource2.volume = NGUITools.soundVolume;
	}
	
	public void Hide ()
	{
		gameObject.SetActive (false);

		CoinDisplay.RemoveStoreBlocker (this);
		SaleTimerDisplay.RemoveSaleHider (this);
	}
	
	public void SetRescuedItems (List<RescuedItemInfo> items)
	{
		// items must hold at least one entry, since index 0 is read at once and an empty list
		// throws there.
		rescuedItems.Clear ();
		rescuedItems.AddRange (items);

		StartCoroutine (SetRescuedItem (0));
	}
	
	IEnumerator SetRescuedItem (int index)
	{
		IsGameRewardingItems = true;
		ItemFinderController.IsGameInFinderScreen = false;

		rescuedItemIndex = index;
		rescuedItem = rescuedItems [rescuedItemIndex];
		
		RarityType rarity = RarityDataManager.GetLowestRarityOfItem (rescuedItem.item);

		nextButton.SetActive (false);
		addToCollectionButton.SetActive (false);
		videoBonusButton.SetActive (false);
		videoBonusClaimed = false;
		
		// destroy previous item GameObjects
		for (int i = 0; i < itemParent.childCount; i++)
		{
			// Destroy takes effect at the end of the frame, so childCount stays the same while
			// this loop walks the children.
			GameObject.Destroy (itemParent.GetChild (i).gameObject);
		}

		for (int i = 0; i < mysteryItemParent.childCount; i++) {
			GameObject.Destroy(mysteryItemParent.GetChild(i).gameObject);
		}
		
		for (int i = 0; i < mysterParticleParent.childCount; i++) {
			GameObject.Destroy(mysterParticleParent.GetChild(i).gameObject);
		}

		mysteryBox.gameObject.SetActive(false);
		
		// create item GameObject from Resources folder
		Transform parent = rescuedItem.isMystery? mysteryItemParent : itemParent;
		
		// Loaded by path from the item's prefab field. The instance starts at zero scale. A tween
		// grows a plain item, while a mystery item is set to full scale but kept hidden.
		GameObject itemPrefab = (GameObject)Resources.Load (rescuedItem.item.prefab, typeof(GameObject));
		
		GameObject item = NGUITools.AddChild (parent.gameObject, itemPrefab);
		item.transform.localScale = Vector3.zero;

		// reset positions and rotations
		rewardPanel.gameObject.transform.localPosition = new Vector3(0, 180, 0);
		
		banner.gameObject.SetActive (false);
		
		for (int i = 0; i < elationText.Length; i++)
		{
			elationText[i].SetActive (false);
		}
		
		youRescuedText.transform.localScale = Vector3.zero;
		
		GameObject elation = elationText[UnityEngine.Random.Range (0, elationText.Length)];
		elation.SetActive (true);
		elation.transform.localScale = Vector3.zero;
		
		TweenScale.Begin (elation, 0.3f, Vector3.one);
		yield return new WaitForSeconds(0.3f);
		
		// Mystery items skip this label because the name line asks the player to swipe instead.
		if (!rescuedItem.isMystery) {
			TweenScale.Begin (youRescuedText, 0.3f, Vector3.one);
		}
		// For a plain item the waits add up to about 3.45 s before the buttons appear: 0.3 + 0.3
		// here, a 0.5 item pop, 0.2 banner, 1 ribbon, 0.15, 0.7 and 0.3 after the count-up starts.
		yield return new WaitForSeconds(0.3f);
		
		coinReward.text = "0";
		coinReward.Commit ();

		// play "elation level" sound
		if (rarity != RarityType.None)
		{
			string crowdFilePath = null;
			string elationDingFilePath = null;
			
			// Rarity picks sound level 1 to 4. Any other rarity leaves both paths null, and
			// nothing is played.
			if (rarity == RarityType.Common)
			{
				crowdFilePath = "Sounds/Effects/UI/SFX_CrowdLevel1";
				elationDingFilePath = "Sounds/Effects/UI/SFX_ElationDingLevel1";
			}
			else if (rarity == RarityType.Uncommon)
			{
				crowdFilePath = "Sounds/Effects/UI/SFX_CrowdLevel2";
				elationDingFilePath = "Sounds/Effects/UI/SFX_ElationDingLevel2";
			}
			else if (rarity == RarityType.Rare)
			{
				crowdFilePath = "Sounds/Effects/UI/SFX_CrowdLevel3";
				elationDingFilePath = "Sounds/Effects/UI/SFX_ElationDingLevel3";
			}
			else if (rarity == RarityType.Artifact)
			{
				crowdFilePath = "Sounds/Effects/UI/SFX_CrowdLevel4";
				elationDingFilePath = "Sounds/Effects/UI/SFX_ElationDingLevel4";
			}
			
			if (!string.IsNullOrEmpty(crowdFilePath))
			{
				// Even and odd indices alternate crowd sources. The new one loops, while the other
				// has looping turned off so it ends after its current pass instead of being cut.
				// Item 0 uses crowdAudioSource, item 1 uses crowdAudioSource2, and item 2 goes
				// back to the first.
				if (index % 2 == 0) {
					crowdAudioSource.Stop();
					crowdAudioSource.loop = true;
					crowdAudioSource.clip = (AudioClip)Resources.Load(crowdFilePath, typeof(AudioClip));
					crowdAudioSource.Play();
					
					crowdAudioSource2.loop = false;
					
					elationDingAudioSource.clip = (AudioClip)Resources.Load(elationDingFilePath, typeof(AudioClip));
					elationDingAudioSource.Play();
				} else {
					crowdAudioSource2.Stop();
					crowdAudioSource2.loop = true;
					crowdAudioSource2.clip = (AudioClip)Resources.Load(crowdFilePath, typeof(AudioClip));
					crowdAudioSource2.Play();
					
					crowdAudioSource.loop = false;
					
					elationDingAudioSource2.clip = (AudioClip)Resources.Load(elationDingFilePath, typeof(AudioClip));
					elationDingAudioSource2.Play();
				}
			}
		}
		
		if (rescuedItem.isMystery) {
			itemName.text = "Swipe the box!";
			itemName.Commit();

			// Fireworks, glow and spiral stay off for mystery items. PlayFireworkParticles only
			// runs on the plain branch.
			fireworksParent.gameObject.SetActive (false);
			glowRootObj.SetActive (false);
            spiralRootObj.SetActive (false);

			item.transform.localScale = Vector3.one;

			mysteryBox.gameObject.SetActive (true);
			mysteryBox.Setup ();
			mysteryBox.SetItem (parent.gameObject);

			// hide egg until animation is complete
			item.SetActive(false);

			// The box grows from zero to its authored scale over 0.4 s, and the 0.45 s wait lets
			// that tween finish.
			Vector3 targetScale = mysteryBox.gameObject.transform.localScale;
			mysteryBox.gameObject.transform.localScale = Vector3.zero;
			TweenScale.Begin(mysteryBox.gameObject, 0.4f, targetScale);

			yield return new WaitForSeconds(0.45f);
			
			banner.SetActive (true);
			banner.transform.localScale = Vector3.zero;
			
			// The ribbon clip restarts at time 0 and is frozen with speed 0 until the banner has
			// scaled in. It then runs for 1 s and freezes again.
			ribbonAnimator.Play("Ribbon_Animation", 0, 0f);
			ribbonAnimator.speed = 0;
			
			TweenScale.Begin(banner, 0.2f, Vector3.one).method = UITweener.Method.EaseOut;
			yield return new WaitForSeconds(0.2f);
			ribbonAnimator.speed = 1;
			yield return new WaitForSeconds(1f);
			ribbonAnimator.speed = 0;

			// Polls once per frame with no time limit, so the sequence waits here until the player
			// finishes the box.
			while (!mysteryBox.IsFinished())
				yield return null;

			mysteryBox.gameObject.SetActive(false);
			item.SetActive(true);

			if (!ValPlayerPrefs.HasKey("RequestedRatingAfterFirstMystery"))
			{
				shouldRequestRating = true;
			}
		} else {
			TweenScale scale = TweenScale.Begin (item, 0.5f, Vector3.one);
			scale.method = UITweener.Method.EaseInOut;

			PlayFireworkParticles (rescuedItem.item);
			yield return new WaitForSeconds(0.5f);
		}

		// The real name is shown only now, after a mystery has been opened, replacing the swipe
		// prompt.
		itemName.text = rescuedItem.item.name;
		itemName.Commit ();
		
		banner.SetActive (true);
		banner.transform.localScale = Vector3.zero;
		
		ribbonAnimator.Play("Ribbon_Animation", 0, 0f);
		ribbonAnimator.speed = 0;
		
		TweenScale.Begin(banner, 0.2f, Vector3.one).method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds(0.2f);
		ribbonAnimator.speed = 1;
		yield return new WaitForSeconds(1f);
		ribbonAnimator.speed = 0;

		yield return new WaitForSeconds(0.15f);
		TweenPosition.Begin (rewardPanel, 0.4f, Vector3.zero).method = UITweener.Method.EaseOut;
		
		yield return new WaitForSeconds(0.7f);
		spinningCoin.Play ();
		spinningCoinOutline.Play ();
		
		// Runs as its own coroutine. The sequence moves on after 0.3 s without waiting for the
		// count to finish.
		StartCoroutine(coinCountUp.CountUp(rescuedItem.reward, coinDisplay, landscapeCurve, portraitCurve));

		yield return new WaitForSeconds(0.3f);

		// The video bonus is offered only for Common rarity. The button starts greyed out if no ad
		// is ready, and the ad events toggle it afterwards.
		if (rarity == RarityType.Common)
		{
			videoBonusButtonSprite.isEnabled = TabTale.Plugins.PSDK.PSDKMgr.Instance.GetRewardedAdsService().IsAdReady();
			videoBonusButton.SetActive (true);
		}
		
		int nextItem = rescuedItemIndex+1;
		// The last item shows Add to Collection instead of Next. With 3 items, index 2 gives
		// nextItem 3, which equals Count.
		if (nextItem == rescuedItems.Count)
		{
			nextButton.SetActive (false);
			addToCollectionButton.SetActive (true);
		}
		else
		{
			nextButton.SetActive (true);
			addToCollectionButton.SetActive (false);
		}
	}
	
	public void PlayFireworkParticles (Item item)
	{
		// Each firework of the rarity is disabled and re-enabled with a random start delay between
		// 0.3 and 1.1 s, so the bursts stagger. Each is tinted with the item's collection colour.
		float minDelay = 0.3f;
		float maxDelay = 1.1f;
		
		ParticleSystem[] particles = null;
		
		RarityType rarity = RarityDataManager.GetLowestRarityOfItem (item);
		if (rarity != RarityType.None)
		{
			if(rarity == RarityType.Common) {
				particles = commonFireworks;
			} else if (rarity == RarityType.Uncommon) {
				particles = uncommonFireworks;
			} else if (rarity == RarityType.Rare) {
				particles = rareFireworks;
			} else if (rarity == RarityType.Artifact) {
				particles = ultraRarerFireworks;
			}
		}
		
		// An item of no listed rarity, as the money bag, has no fireworks.
		for (int i = 0; particles != null && i < particles.Length; i++) {
			particles [i].gameObject.SetActive (false);
			particles [i].startDelay = UnityEngine.Random.Range (minDelay, maxDelay);
			particles [i].gameObject.SetActive (true);
			particles [i].startColor = item.collection.color;
		}
	}
	
	public void NextClicked ()
	{
		// Clicks past the last item are ignored.
		int index = rescuedItemIndex+1;
		if (index < rescuedItems.Count)
			StartCoroutine (SetRescuedItem (index));
	}
	
	public void RequestRating ()
	{
		// One-shot: the flag is cleared and the key saved, so the popup appears at most once
		// across sessions.
		if (shouldRequestRating)
		{
			shouldRequestRating = false;
			
			ValPlayerPrefs.SetInt ("RequestedRatingAfterFirstMystery", 1);
			
			RateUsManager.ShowPopup ();
		}
	}
	
	public void AddToCollectionClicked ()
	{
		RequestRating ();

		// hide scroll now so no flash next open
		Hide ();

		// extract items from rescue items
		List<Item> items = new List<Item> ();
		for (int i = 0; i < rescuedItems.Count; i++)
		{
			items.Add (rescuedItems[i].item);
		}

		// Coins still in flight are stopped so none remain visible when the overlay next opens.
		for (int i = 0; i < coinPool.Count; i++)
		{
			coinPool[i].gameObject.SetActive (false);
			coinPool[i].animating = false;
		}
		
		// open sticker book to first item in list
		ScreenController.GetScreenController ().GoToStickerbook (items);
	}
	
	public void PlayBonusRewardedVideo ()
	{
		// Three outcomes: a no-connection popup, the ad with a loading overlay, or the no-video
		// popup.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// player is not connected to the internet
			// display popup saying so
			GameObject popupPrefab = (GameObject)Resources.Load ("Prefabs/NoInternetConnectionAvailablePopup", typeof(GameObject));
			GameObject popup = NGUITools.AddChild (Camera.main.gameObject, popupPrefab);
			popup.layer = popupPrefab.layer;
			// The instance is parented to the main camera, given the prefab's own layer, and
			// pushed 25 units along its local z.
			popup.transform.localPosition += new Vector3 (0, 0, 25);
		}
		else
		{
			// if ad is currently available, show it
			TabTale.Plugins.PSDK.IPsdkRewardedAds provider = TabTale.Plugins.PSDK.PSDKMgr.Instance.GetRewardedAdsService();
            if (provider.IsAdReady())
			{
				// The loading overlay stays up until the will-show or did-close handler hides it.
				ShowLoadingVideoOverlay ();
				TTCommon.Instance.ShowRewardedVideo();
			}
			else
			{
				ShowNoVideoAvailablePopup ();
			}
		}
	}
	
	void HandleRewardedVideoAdDidClose (bool rewarded)
	{
        if (IsGameRewardingItems)
        {
		    // Drops any delayed call to ShowNoVideoAvailablePopup that is still pending, since the
		    // ad has now closed.
		    CancelInvoke ("ShowNoVideoAvailablePopup");

		    HideLoadingVideoOverlay ();

		    // On a payout the button is disabled and marked claimed so ready events cannot
		    // re-enable it. The count-up replays and the same reward is promised again, so a
		    // 50-coin item grants another 50.
		    if (rewarded)
		    {
			    videoBonusButtonSprite.isEnabled = false;
			    videoBonusClaimed = true;

			    spinningCoin.Play ();
			    spinningCoinOutline.Play ();
			
			    StartCoroutine(coinCountUp.CountUp (rescuedItem.reward, coinDisplay, landscapeCurve, portraitCurve));
			    CoinManager.AddPromised (rescuedItem.reward);
		    }
        }
	}
	
	void HandleRewardedVideoAdIsReady ()
	{
        if (IsGameRewardingItems && !videoBonusClaimed)
        {
		    videoBonusButtonSprite.isEnabled = true;
        }
	}
	
	void HandleRewardedVideoAdIsNotReady ()
	{
        if (IsGameRewardingItems)
        {
		    videoBonusButtonSprite.isEnabled = false;
        }
	}

	void HandleRewardedVideoAdWillShow ()
	{
        if (IsGameRewardingItems)
        {
		    CancelInvoke ("ShowNoVideoAvailablePopup");
		    HideLoadingVideoOverlay ();
        }
	}
	
	public void ShowLoadingVideoOverlay ()
	{
		loadingVideoOverlay.SetActive (true);
	}
		
	public void HideLoadingVideoOverlay ()
	{
		loadingVideoOverlay.SetActive (false);
	}
		
	public void ShowNoVideoAvailablePopup ()
	{
		// Cancels any pending delayed call of itself before showing, so the popup is not shown a
		// second time.
		CancelInvoke ("ShowNoVideoAvailablePopup");

		noVideoAvailablePopup.SetActive(true);
		// The loading overlay is hidden 0.01 s later rather than at once.
		Invoke ("HideLoadingVideoOverlay", 0.01f);
	}
	
	public void HideNoVideoAvailablePopup ()
	{
		noVideoAvailablePopup.SetActive (false);
	}
}
