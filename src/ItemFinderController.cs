/*
 * Drives the item-picking screen: the player spends coins on bushes, each click draws a random
 * item into the next free marker slot, and once every item location is filled the rescue button
 * hands the collected frames to the match game. Setup runs on each visit and either rebuilds the
 * round through Reset or only refreshes the buttons and bush signs; resetOnNextSetup, set on Start
 * and after a rescue, picks which. Tutorial steps, unlock popups, the reroll price and the bush
 * signs all follow the drawn-item count, and flags stored in ValPlayerPrefs make each unlock popup
 * appear only once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using TabTale;

public class ItemFinderController : MonoBehaviour {
	public UIImageButtonTk2d rerollButton;
	public UIImageButtonTk2d rescueButton;
	public GameObject backButton;
	public tk2dTextMesh rerollCostText;
	public Bush[] bushes;
	public Bush goldenBush;
	public GameObject goldenBushSign;
	public Transform[] itemLocations;
	public ItemMarker[] itemMarkers;
	public GameObject insufficientCoinsPopup;
	public CoinDisplay coinDisplay;

	public TutorialPanel itemParkTutorial;
	public TutorialPanel itemParkItemsChosenTutorial;
	public GameObject itemParkTutorialHand;
	public GameObject itemParkItemsChosenTutorialHand;

	public CoinCountUp coinCountUp;
	public BezierCurve itemParkTutorialPortraitCurve;
	public GameObject itemParkTutorialCoinPortrait;

	public GameObject goldenBushAvailablePopup;
	public GameObject rerollAvailablePopup;

	public CoinsEarnedFromVideoPopup coinsEarnedFromVideoPopup;
	public GameObject loadingVideoOverlay;
	public GameObject noVideoAvailablePopup;

	/// <summary>
	/// Static so the ad event handlers, which stay subscribed while this component is enabled, act
	/// only while it is set; Setup sets it to true on every visit.
	/// </summary>
	public static bool IsGameInFinderScreen = false;

	private List<Collection> availableCollections = new List<Collection>();
	/// <summary>
	/// Items drawn this round, in slot order; its count is the index of the next free marker and
	/// drives the reroll price, the button states and the bush signs.
	/// </summary>
	private List<Item> items = new List<Item>();
	/// <summary>
	/// Frames created for the drawn items, kept here until Reset destroys them or a rescue passes
	/// them to the match game.
	/// </summary>
	private List<ItemFrame> itemFrames = new List<ItemFrame>();
	/// <summary>
	/// Bush index for each drawn item, in the same order as items.
	/// </summary>
	private List<int> bushIndices = new List<int>();

	/// <summary>
	/// Price of the next reroll, set by AddItem from the item count; Reset leaves it as it was, but
	/// the reroll button is disabled while no item is drawn.
	/// </summary>
	private int rerollCost;
	/// <summary>
	/// When true, the next Setup rebuilds the round instead of refreshing it; set on Start and by
	/// RescueClicked, cleared by Setup.
	/// </summary>
	private bool resetOnNextSetup;

	/// <summary>
	/// Coins promised in the Item_Park step to lift the balance to the starting amount, later
	/// animated in by GiveUserDefaultCoins.
	/// </summary>
	private int coinsToAwardDuringTutorial;
	/// <summary>
	/// Guards GiveUserDefaultCoins against running twice, for example when the back input repeats
	/// the panel click while the count-up is still playing.
	/// </summary>
	private bool awardingTutorialCoins;

	public GameObject firstStepTutorialHand;
	public GameObject goToScrapbookButton;

	/// <summary>
	/// Set for 1.5 seconds after a rescue so repeated clicks and the back input are ignored while
	/// the screen changes.
	/// </summary>
	private bool disableRescue;

	void Awake() {
		for(int i = 0; i < bushes.Length; i++) {
			// Each bush reports its clicks with its own cost; BushClicked maps the bush back to
			// its index.
			bushes[i].bushClicked += BushClicked;
		}

		itemParkTutorial.tutorialPanelClicked += TutorialPanelClicked;
		itemParkItemsChosenTutorial.tutorialPanelClicked += TutorialPanelClicked;
	}

	void Start() {
		// A completed purchase can change what the bushes and the golden sign show, so they are
		// refreshed.
		StoreManager.purchaseComplete += HandlePurchaseCompleteEvent;

		// Forces the first Setup to build a fresh round.
		resetOnNextSetup = true;

		Setup();
		ResetRustle();
	}

	void OnEnable() {
		// Ad events are subscribed only while enabled and removed again in OnDisable, so a
		// disabled screen gets no callbacks.
		PsdkEventSystem.Instance.onRewardedAdWillShowEvent += HandleRewardedVideoAdWillShow;
		PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent += HandleRewardedVideoAdDidClose;

		PsdkEventSystem.Instance.onRewardedAdIsNotReadyEvent += HandleRewardedVideoAdIsNotReady;
		PsdkEventSystem.Instance.onRewardedAdIsReadyEvent += HandleRewardedVideoAdIsReady;
	}

	void OnDisable() {
		PsdkEventSystem.Instance.onRewardedAdWillShowEvent -= HandleRewardedVideoAdWillShow;
		PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent -= HandleRewardedVideoAdDidClose;

		PsdkEventSystem.Instance.onRewardedAdIsNotReadyEvent -= HandleRewardedVideoAdIsNotReady;
		PsdkEventSystem.Instance.onRewardedAdIsReadyEvent -= HandleRewardedVideoAdIsReady;
	}

	public void SetTutorialGameObjects() {

		string tutorialId = TutorialManager.GetCurrentTutorial();
		if (tutorialId == "Intro" ) {
			firstStepTutorialHand.SetActive( true );
		}
	}


	public void StartTutorial() {
		string tutorialId = TutorialManager.GetCurrentTutorial();
		if( tutorialId != "Intro" )
			return;

		firstStepTutorialHand.SetActive( false );
		ScreenController.GetScreenController().GoToStickerbook(null);	
	}

	#region Video Rewarded

	void HandleRewardedVideoAdIsReady() {
	}

	void HandleRewardedVideoAdIsNotReady() {
		if(IsGameInFinderScreen) {
			Debug.Log("ItemFinder ~ Handle Rewarded Video Ad Is Not Ready");
		}
	}

	void HandleRewardedVideoAdWillShow() {
		if(IsGameInFinderScreen) {
			// The video started, so the pending no-video popup is cancelled and the loading
			// overlay removed.
			CancelInvoke ("ShowNoVideoAvailablePopup");

			HideLoadingVideoOverlay();
		}
	}

	void HandleRewardedVideoAdDidClose(bool rewarded) {
		if (rewarded) {
			TTCommon.LogEvent ("Video_Completed", false, "RV", "");
		}

		if(IsGameInFinderScreen) {
			int reward = 5;

			CancelInvoke ("ShowNoVideoAvailablePopup");

			HideLoadingVideoOverlay();

			// The earned-coins popup, for 5 coins, shows only when the ad reports a reward; the
			// bushes are refreshed either way.
			if(rewarded) {
				ShowCoinsEarnedFromVideoPopup(reward);
			}

			UpdateBushes();
		}
	}

	void VideoAdFailed(object sender) {
		// This event is called when the video does not start properly. This is used to show the no video available popup.
		ShowNoVideoAvailablePopup();
	}

	#endregion

	void HandlePurchaseCompleteEvent() {
		UpdateBushes();
	}

	// Call this function periodically
	void Rustle() {
		// Integer Random.Range excludes the upper bound, so any index in the array can be picked;
		// the pick is stored even when no animation plays.
		int bushIndex = Random.Range(0, bushes.Length);

		ValPlayerPrefs.SetInt("last_bush_shake", bushIndex);

		Bush bush = bushes[bushIndex];
		// Only a bush that is visible and whose sign is showing rustles.
		if(!bush.IsSignHidden() && bush.IsVisible()) {
			bush.PlayAnimation();
		}

		// Rescheduling here keeps Rustle repeating every 10 to 15 seconds.
		ResetRustle();
	}

	void ResetRustle() {
		// Cancelling both first leaves a single pending Rustle, so calling this again restarts the
		// timer instead of starting a second loop.
		CancelInvoke ("ResetRustle");
		CancelInvoke ("Rustle");

		Invoke("Rustle", Random.Range(10f, 15f));
	}

	#region Tutorials
	public void NextTutorial() {
		if(TutorialManager.HasFinishedTutorial()) {
			return;
		}

		// The tutorial panel is the blocker key; RescueClicked removes the same key when the
		// Items_Chosen step ends.
		CoinDisplay.AddStoreBlocker(itemParkTutorial);

		string tutorialId = TutorialManager.GetCurrentTutorial();		
		if(tutorialId == "Item_Park") {
			backButton.SetActive(false);
			
			// Example: with the default 200 starting coins and a balance of 150, 50 coins are
			// promised and the coin portrait is shown; at 200 or more nothing is promised.
			int coinCountTutorial = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Starting_Coins,200);
			if(CoinManager.GetTotal() < coinCountTutorial) {
				coinsToAwardDuringTutorial = coinCountTutorial - CoinManager.GetTotal();
				CoinManager.AddPromised(coinsToAwardDuringTutorial);
			}
			
			itemParkTutorialCoinPortrait.SetActive(coinsToAwardDuringTutorial > 0);
			
			UpdateBushes();
			itemParkTutorial.Show();
		} else if(tutorialId == "Item_Park_Items_Chosen") {
			backButton.SetActive(false);
			itemParkItemsChosenTutorial.Show();
		}

		// The scrapbook button takes input only in the Intro step; RescueClicked turns it back on.
		if(tutorialId == "Intro") {
			goToScrapbookButton.GetComponent<Collider>().enabled = true;
		}
		else {
			goToScrapbookButton.GetComponent<Collider>().enabled = false;
		}
		
	}

	public void TutorialPanelClicked(string tutorial) {
		if(tutorial == "Item_Park") {
			StartCoroutine(GiveUserDefaultCoins());
		}

		if(tutorial == "Item_Park_Items_Chosen") {
			itemParkItemsChosenTutorial.Hide();
			itemParkItemsChosenTutorialHand.SetActive(true);
		}
	}

	IEnumerator GiveUserDefaultCoins() {
		if(awardingTutorialCoins) {
			yield break;
		}
		awardingTutorialCoins = true;

		if(coinsToAwardDuringTutorial > 0) {		
			itemParkTutorialCoinPortrait.SetActive(false);
			// Waits for the count-up along the portrait curve and then 2 more seconds before
			// closing the panel and showing the tutorial hand.
			yield return StartCoroutine(coinCountUp.CountUp(coinsToAwardDuringTutorial, coinDisplay, itemParkTutorialPortraitCurve, itemParkTutorialPortraitCurve));
			yield return new WaitForSeconds(2f);
		}

		itemParkTutorial.Hide();
		itemParkTutorialHand.SetActive(true);
		awardingTutorialCoins = false;
	}

	#endregion

	#region Setup
	public void Setup() {
		IsGameInFinderScreen = true;

		ItemRescuedOverlay.IsGameRewardingItems = false;

		if(resetOnNextSetup) {
			Reset ();

			resetOnNextSetup = false;
		} else {
			UpdateButtons();
			UpdateBushes();
		}
	}

	void Reset () {
		availableCollections.Clear();
		items.Clear();
		bushIndices.Clear();

		// Generate a list of collections available
		availableCollections.AddRange(CollectionDataManager.GetAllCollections ());

		// Frames are unparented from their markers before being destroyed, and the list is cleared
		// so no destroyed frame is handed on later.
		for(int i = 0; i < itemMarkers.Length; i++) {
			itemMarkers[i].DetachItemFrame();
		}

		for(int i = 0; i < itemFrames.Count; i++) {
			GameObject.Destroy(itemFrames[i].gameObject);
		}
		itemFrames.Clear();

		// With no items drawn, the reroll button is disabled, rescue is turned off and every bush
		// shows its sign.
		UpdateButtons();
		UpdateBushes();
	}
	void UpdateButtons() {
		// Reroll unlocks once the collection holds at least ItemFinder_RerollItemRescuesRequired
		// items (default 20); the unlock is stored, so the button stays visible even if the count
		// later drops, and the popup shows only the first time.
		if( CollectionManager.GetTotalItemCount() >= GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.ItemFinder_RerollItemRescuesRequired,20) ) {
			ValPlayerPrefs.SetInt("REROLL_UNLOCKED", 1);

			// If we have not shown the reroll popup, blow that title up! :-D
			if( ValPlayerPrefs.GetInt("REROLL_AVAILABLE_POPUP_SHOW",0) == 0 ) {
				ValPlayerPrefs.SetInt("REROLL_AVAILABLE_POPUP_SHOW", 1);
				ShowRerollAvailablePopup();
			}
		}

		rerollButton.gameObject.SetActive( ValPlayerPrefs.GetInt("REROLL_UNLOCKED",0) != 0 );
		// Reroll is usable only after at least one item is drawn; the cost label follows the
		// button.
		rerollButton.isEnabled = items.Count > 0;
		rerollCostText.gameObject.SetActive( rerollButton.isEnabled );

		// Rescue enables one second after the last slot fills, through Invoke; otherwise it is
		// turned off at once.
		if (items.Count >= itemLocations.Length) {
			Invoke ("EnableRescueButton", 1);
		} else {
			rescueButton.isEnabled = false;
		}
	}

	void EnableRescueButton() {
		rescueButton.isEnabled = true;
	}

	void UpdateBushes() {
		// True while slots remain free: every bush then shows its sign and cost, and once all
		// slots are full the signs hide so no more bushes are offered.
		bool hasItems = items.Count < itemLocations.Length;

		// Update the bush costs
		for(int i = 0; i < bushes.Length; i++) {
			bushes[i].SetCostByBushType( hasItems );
		}

		// Then update the bush signs
		for(int i = 0; i < bushes.Length; i++) {
			if(hasItems) {
				bushes[i].ShowSign();
			} else {
				bushes[i].HideSign();
			}
		}

		// The golden bush sign unlocks at ItemFinder_GoldenBushItemRescuesRequired items (default
		// 13), is stored, shows its popup once, and stays hidden after the golden bush is bought.
		if( CollectionManager.GetTotalItemCount() >= GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.ItemFinder_GoldenBushItemRescuesRequired,13) ) {
			// Unlock the golden bush sign
			ValPlayerPrefs.SetInt("GOLDEN_BUSH_SIGN_UNLOCKED", 1);

			// If we have not shown the popup, show it!
			if( ValPlayerPrefs.GetInt("GOLDEN_BUSH_SIGN_AVAILABLE_POPUP_SHOWN", 0) == 0 ) {
				ValPlayerPrefs.SetInt("GOLDEN_BUSH_SIGN_AVAILABLE_POPUP_SHOWN",1);
				ShowGoldenBushAvailablePopup();
			}
		}

		goldenBushSign.SetActive( ValPlayerPrefs.GetInt("GOLDEN_BUSH_SIGN_UNLOCKED",0) != 0 && !GoldenBushPurchased() );
	}

	bool GoldenBushPurchased() {
		// A stored value of 1 or more counts as bought.
		return ValPlayerPrefs.GetInt("GoldBushPurchased") >= 1;
	}

	void Reroll() {
		Reset();
	}
	#endregion

	void AddItem (int bushIndex, bool forceMystery = false, bool forceMoney = false) {
		// With every slot full the round is left unchanged.
		if(items.Count >= itemLocations.Length) {
			return;
		}

		// The current count is the next marker's index, so markers fill in order; itemMarkers
		// needs at least as many entries as itemLocations.
		int itemMarkerIndex = items.Count;
		Item item = RarityDataManager.GetRandomItem(bushes[bushIndex], items);

		// This is the way to determine if its the first item in the tutorial and we are at the Item Park tutorial.
		if (TutorialManager.GetCurrentTutorial() == "Item_Park" && (items.Count == 0) ) {
			itemParkTutorialHand.SetActive( false );
			item = RarityDataManager.LookupItem("SPRING_SKIRT");

			item.rarity = new Rarity();
			item.rarity.id = 1000;
			item.rarity.max = 3000;
			item.rarity.itemID = "SPRING_SKIRT";
			item.rarity.rarity = RarityType.Common;
			item.matches = 3;

		}

		items.Add(item);

		ItemFrame frame = itemMarkers[itemMarkerIndex].SetItem(item);
		itemFrames.Add(frame);

		// Animations
		TweenScale.Begin(frame.gameObject, 0.75f, Vector3.one).from = new Vector3(0.25f, 0.25f, 0.25f);
		TweenPosition.Begin(frame.gameObject, 0.75f, frame.transform.position, true).from = bushes[bushIndex].transform.position;

		bushIndices.Add(bushIndex);

		// Reroll cost
		if(items.Count <= 1) {
			rerollCost = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_RerollCostOne,5);
		} else if(items.Count <= 2) {
			rerollCost = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_RerollCostTwo,25);
		} else if(items.Count <= 3) {
			rerollCost = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_RerollCostThree,75);
		} else {
			rerollCost = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_RerollCostFour,200);
		}

		rerollCostText.text = rerollCost.ToString();
		rerollCostText.Commit();

		// Items since last bonus
		Debug.Log("----------");
		for (int i = 0; i < items.Count; i++) {
			Debug.Log(items[i].name);
		}
		// Counts picks since the last Artifact in plain PlayerPrefs, restarting at 0 when one is
		// drawn.
		if(item.rarity.rarity != RarityType.Artifact) {
			PlayerPrefs.SetInt("ItemsSinceLastArtifact", PlayerPrefs.GetInt("ItemsSinceLastArtifact", 0) + 1);
		} else {
			PlayerPrefs.SetInt("ItemsSinceLastArtifact", 0);
		}

		AudioClip itemSound = (AudioClip)Resources.Load(item.soundEffect, typeof(AudioClip)) ;
		NGUITools.PlaySound(itemSound);

		// More tutorials
		if(TutorialManager.GetCurrentTutorial() == "Item_Park" && items.Count == itemLocations.Length) {
			TutorialManager.SetCurrentTutorial("Item_Park_Items_Chosen", false);
			NextTutorial();
		}
	}

	public void ShowLoadingVideoOverlay() {
		loadingVideoOverlay.SetActive(true);
	}

	public void HideLoadingVideoOverlay() {
		loadingVideoOverlay.SetActive(false);
	}

	public void ShowNoVideoAvailablePopup() {
		// Cancels any delayed call of itself so the popup is not opened twice; the loading overlay
		// is hidden 0.01 seconds later.
		CancelInvoke ("ShowNoVideoAvailablePopup");

		noVideoAvailablePopup.SetActive(true);
		Invoke ("HideLoadingVideoOverlay", 0.01f);
	}

	public void HideNoVideoAvailablePopup() {
		noVideoAvailablePopup.SetActive(false);
	}

	public void ShowCoinsEarnedFromVideoPopup(int coins) {
		coinsEarnedFromVideoPopup.Show(coins);
	}

	public void HideCoinsEarnedFromVideoPopup() {
		coinsEarnedFromVideoPopup.Hide();
	}

	public void ShowInsufficientCoinsPopup() {
		AudioClip buttonPress = (AudioClip) Resources.Load("Sounds/Effects/UI/SFX_ButtonPress2", typeof(AudioClip));
		NGUITools.PlaySound(buttonPress);

		insufficientCoinsPopup.SetActive(true);
		// Each popup adds this component as a store blocker and its Hide removes it, so shows and
		// hides must stay paired.
		CoinDisplay.AddStoreBlocker(this);
	}
	public void HideInsufficientCoinsPopup() {
		insufficientCoinsPopup.SetActive(false);
		CoinDisplay.RemoveStoreBlocker(this);
	}

	public void ShowGoldenBushAvailablePopup() {
		goldenBushAvailablePopup.SetActive(true);
		CoinDisplay.AddStoreBlocker(this);
	}
	
	public void HideGoldenBushAvailablePopup() {
		goldenBushAvailablePopup.SetActive(false);
		CoinDisplay.RemoveStoreBlocker(this);
	}
	
	public void ShowRerollAvailablePopup() {
		rerollAvailablePopup.SetActive(true);
		CoinDisplay.AddStoreBlocker(this);
	}
	
	public void HideRerollAvailablePopup() {
		rerollAvailablePopup.SetActive(false);
		CoinDisplay.RemoveStoreBlocker(this);
	}

	void ProcessBushClick(int index, bool forceMystery = false, bool forceMoney = false) {
		AddItem (index, forceMystery, forceMoney);

		UpdateBushes ();
		UpdateButtons();

		bushes [index].PlayAnimation ();
	}

	int GetBushIndex (Bush bush) {
		for (int i = 0; i < bushes.Length; i++) {
			if (bush == bushes [i]) {
				return i;
			}
		}

		// A bush not in the array gives 0, so its click counts as the first bush.
		return 0;
	}


	#region callbacks
	/// <summary>
	/// Bushes the clicked.
	/// Item chossen from hitting a bush
	/// </summary>
	/// <param name="cost">Cost.</param>
	public void BushClicked (Bush bush, int cost) {
		int bushIndex = GetBushIndex (bush);

		// Check to see if the user can afford the item they've selected,
		// IF SO remove the coin costs and ADD THE ITEM TO THEIR LIST.
		if(cost <= CoinManager.GetTotal()) {
			CoinManager.Spend(cost);
			// Create coin text, -cost
			CoinFadeOut.Begin(bush.gameObject.transform, -cost, new Vector3(20, 70, -50));
		} else {
			ShowInsufficientCoinsPopup();
			return;
		}
		
		// FOR EVERYTHING ELSE ADD THE ITEM
		ProcessBushClick(bushIndex);
	}

	/// <summary>
	/// Rerolls the clicked.
	/// Reroll the items available in each bush
	/// </summary>
	public void RerollClicked () {
		if(rerollCost > CoinManager.GetTotal()) {
			ShowInsufficientCoinsPopup();
			return;
		}

		// Spends the reroll price, then Reset clears all drawn items, frames and signs for a new
		// round.
		CoinManager.Spend(rerollCost);
		CoinFadeOut.Begin(rerollButton.gameObject.transform, -rerollCost, new Vector3(0, 0, -50));

		Reroll();

		AudioClip shotgunSound = (AudioClip)Resources.Load("Sounds/Effects/UI/SFX_Reload_v2", typeof(AudioClip)) ;
		NGUITools.PlaySound(shotgunSound);
	}

	void EnableRescue() {
		disableRescue = false;
	}

	public void RescueClicked () {
		if(disableRescue) {
			return;
		}

		// Rescue and the back input are ignored for 1.5 seconds.
		disableRescue = true;
		Invoke ("EnableRescue", 1.5f);

		goToScrapbookButton.GetComponent<Collider>().enabled = true;

		// Ending the Items_Chosen step restores the back button, moves on to Match_Move_Tile and
		// releases the store blocker added in NextTutorial.
		if (TutorialManager.GetCurrentTutorial () == "Item_Park_Items_Chosen") {
			backButton.SetActive(true);
			itemParkItemsChosenTutorialHand.SetActive( false );
			TutorialManager.SetCurrentTutorial("Match_Move_Tile", false);
			CoinDisplay.RemoveStoreBlocker(itemParkTutorial);
		}

		ValPlayerPrefs.SetInt("ItemFinderPlayCount", ValPlayerPrefs.GetInt("ItemFinderPlayCount",0) + 1 );

		// The saved board is deleted so the match game starts anew with these frames;
		// resetOnNextSetup makes the return visit build a fresh round.
		GameBoardManager.DeleteSavedGameBoard();
		ScreenController.GetScreenController().GoToMatchGame(itemFrames);

		resetOnNextSetup = true;

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();

	}

	public void GoldenBushSignClicked() {
		StoreManager.ShowMerchandising("Store");
	}

	public void GoToStoreClicked() {
		HideInsufficientCoinsPopup();
		coinDisplay.ShowStore();
	}

	public void PlayVideoClicked() {
		// Availability is logged before the network check, so offline clicks are logged too.
		IPsdkRewardedAds adService = PSDKMgr.Instance.GetRewardedAdsService ();
		if (adService.IsAdReady ()) {
			TTCommon.LogEvent ("Available_Click", false, "RV", "");
		} else {
			TTCommon.LogEvent ("Unavailable_Click", false, "RV", "");
		}

		// Offline, a no-connection popup is added under the main camera, moved 25 units along z,
		// and nothing else happens.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			GameObject prefab = (GameObject)Resources.Load("Prefabs/NoInternetConnectionAvailablePopup", typeof(GameObject));
			GameObject popup = NGUITools.AddChild(Camera.main.gameObject, prefab);
			popup.layer = prefab.layer;
			popup.transform.localPosition += new Vector3(0, 0, 25);
			return;
		}

		// When an ad is ready the overlay stays up until the ad's will-show or did-close event
		// hides it.
		if(adService.IsAdReady()) {
			HideInsufficientCoinsPopup();
			ShowLoadingVideoOverlay();
			TTCommon.Instance.ShowRewardedVideo();
		} else {
			ShowNoVideoAvailablePopup();
		}
	}

	public void CancelStoreClicked() {
		HideInsufficientCoinsPopup();
	}

	public void BackClicked() {
		ScreenController.GetScreenController().GoToMainMenu();
	}

	public void BackButtonInputClicked() {
		// Back input closes the topmost layer first: tutorial panels, then video popups, then the
		// coins popup; it leaves for the main menu only with none of them open, the tutorial
		// finished and no rescue pending.
		if( itemParkTutorial.IsVisible() ) {
			TutorialPanelClicked("Item_Park");
			return;
		}
		if( itemParkItemsChosenTutorial.IsVisible() ) {
			TutorialPanelClicked("Item_Park_Items_Chosen");
			return;
		}
		// This check is not exclusive: after closing this popup the chain below still runs, and
		// with nothing else open it can also leave the screen.
		if ( noVideoAvailablePopup.activeSelf ) {
			HideNoVideoAvailablePopup();
		}

		if( coinsEarnedFromVideoPopup.gameObject.activeSelf ) {
			HideCoinsEarnedFromVideoPopup();
		}
		else if( loadingVideoOverlay.activeSelf ) {
			//do nothing
		}
		else if( insufficientCoinsPopup.activeSelf ) {
			HideInsufficientCoinsPopup();
		}
		else {
			if(TutorialManager.HasFinishedTutorial() == false)
				return;
			if(disableRescue)
				return;

			BackClicked();
		}
	}

	public void GoToScrapbookClicked() {
		ScreenController.GetScreenController().GoToStickerbook(null);
	}

	#endregion
}
