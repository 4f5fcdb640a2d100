/*
 * Checks saved and event-driven state beneath the screens: the stored tutorial step and its
 * analytics, tutorial panel clicks, store purchase results, the saved round, collected items, sale
 * hider counting and local notifications scheduled on pause. Tests that subscribe to static events
 * detach in finally, so later tests do not see those handlers. Session.Load also clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateTests
{
	[Fact]
	public void TheTutorialStepPersistsAndIsLoggedOnlyWhenAsked()
	{
		Session.Start();
		Assert.Equal("Intro", TutorialManager.GetCurrentTutorial());

		// The second argument controls logging: false stores the step without an analytics line,
		// and true logs it.
		TutorialManager.SetCurrentTutorial("Item_Park", false);
		Host.Run(0.1f);
		Assert.DoesNotContain(Session.log, delegate(string line) { return line.StartsWith("analytics: Tutorial_Step"); });
		// Rereading the data path shows the step was persisted, not only held in memory.
		Host.SetDataPath(Application.persistentDataPath);
		Assert.Equal("Item_Park", TutorialManager.GetCurrentTutorial());

		TutorialManager.SetCurrentTutorial("Item_Park_Items_Chosen", true);
		Host.Run(0.1f);
		Assert.True(Session.Logged("analytics: Tutorial_Step {Step=Item_Park_Items_Chosen}"));

		// After SetFinishedTutorial, later step changes are ignored, so the step stays
		// Item_Park_Items_Chosen.
		TutorialManager.SetFinishedTutorial();
		TutorialManager.SetCurrentTutorial("Item_Rescued", true);
		Assert.True(TutorialManager.HasFinishedTutorial());
		Assert.Equal("Item_Park_Items_Chosen", TutorialManager.GetCurrentTutorial());
	}

	[Fact]
	public void ATapOnATutorialPanelRaisesItsStep()
	{
		Session.Start();
		TutorialPanel panel = new GameObject("Panel").AddComponent<TutorialPanel>();
		// The collider lets UICamera hit the object. A press then release counts as a click and
		// raises tutorialPanelClicked with the panel's id.
		panel.gameObject.AddComponent<BoxCollider>();
		panel.tutorialId = "Store_Info";
		List<string> clicked = new List<string>();
		panel.tutorialPanelClicked += clicked.Add;

		UICamera.Press(panel.gameObject);
		UICamera.Release(panel.gameObject);
		Assert.Equal(new string[] { "Store_Info" }, clicked);
	}

	[Fact]
	public void AnUnpaidPurchaseFailsAndGrantsNothing()
	{
		Session.Start();
		int failed = 0, cancelled = 0;
		StoreManager.PurchaseFailed onFailed = delegate() { failed++; };
		StoreManager.PurchaseFailed onCancelled = delegate() { cancelled++; };
		StoreManager.purchaseFailed += onFailed;
		StoreManager.purchaseCancelled += onCancelled;
		try
		{
			// No payment completes in the host, so the purchase fails once within a second, grants
			// no coins and logs its failure reason.
			StoreManager.InitiatePurchase("COINS_SMALL");
			Host.Run(1f);
			Assert.Equal(1, failed);
			Assert.Equal(0, CoinManager.GetTotal());
			Assert.True(Session.Logged("analytics: Failed_Purchase {Failed_Reason=Uknown}"));

			// The cancel callback is invoked directly for NO_ADS. It raises purchaseCancelled once
			// and leaves ads enabled.
			Unibiller.onPurchaseCancelled(Unibiller.GetPurchasableItemById(StoreManager.GetID("NO_ADS")));
			Assert.Equal(1, cancelled);
			Assert.False(Game.AreAdsDisabled());
		}
		finally
		{
			// Handlers are detached even when an assert fails.
			StoreManager.purchaseFailed -= onFailed;
			StoreManager.purchaseCancelled -= onCancelled;
		}
	}

	[Fact]
	public void ACompletedPurchaseGrantsItsRewardOnce()
	{
		Session.Start();
		int completed = 0;
		StoreManager.PurchaseComplete onComplete = delegate() { completed++; };
		StoreManager.purchaseComplete += onComplete;
		int bombs = PowerupManager.Get(PowerupType.BOMB);
		try
		{
			// Each completed purchase raises purchaseComplete once, so four calls give 4. Each
			// also grants its reward: coins, bombs, the golden bush flag and ads disabled.
			Unibiller.CompletePurchase(StoreManager.GetID("COINS_SMALL"));
			Unibiller.CompletePurchase(StoreManager.GetID("POWERUP_BOMB"));
			Unibiller.CompletePurchase(StoreManager.GetID("GOLDEN_BUSH"));
			Unibiller.CompletePurchase(StoreManager.GetID("NO_ADS"));
		}
		finally
		{
			StoreManager.purchaseComplete -= onComplete;
		}
		Assert.Equal(4, completed);
		Assert.Equal(StoreManager.GetRewardAmount("COINS_SMALL"), CoinManager.GetReal());
		Assert.Equal(bombs + StoreManager.GetRewardAmount("POWERUP_BOMB"), PowerupManager.Get(PowerupType.BOMB));
		Assert.Equal(1, ValPlayerPrefs.GetInt("GoldBushPurchased"));
		Assert.True(Game.AreAdsDisabled());
		Assert.Equal("com.selterex.petpark.powerup3", StoreManager.GetID("POWERUP_TIME"));

		// After these purchases the first two store cells read Unlocked in place of a price.
		StoreManager.ShowMerchandising("Store");
		Host.Run(0.2f);
		MerchandisingCell[] cells = Object.FindObjectOfType<MerchandisingController>().GetComponentsInChildren<MerchandisingCell>();
		Assert.Equal("Unlocked", cells[0].priceLabel.text);
		Assert.Equal("Unlocked", cells[1].priceLabel.text);
	}

	[Fact]
	public void ASavedRoundReadsBackAndADeletedOneReadsNothing()
	{
		Session.Start();
		MatchController controller = Session.Screen<MatchController>();
		List<ItemFrame> frames = new List<ItemFrame>();
		foreach (string key in new string[] { "SPRING_SKIRT", "HORSE_3" })
		{
			ItemFrame frame = NGUITools.AddChild(controller.gameObject, Resources.Load<GameObject>("Prefabs/ItemFrame")).GetComponent<ItemFrame>();
			frame.SetItem(RarityDataManager.LookupItem(key));
			frames.Add(frame);
		}

		// Two frames with scores 3 and 7.5 and 42.5 s elapsed are saved and reread from the data
		// path. They are then rebuilt as frames in the same order, with HORSE_3 coming back Rare.
		GameBoardManager.SaveGameBoard(frames, new List<float> { 3f, 7.5f }, 42.5f);
		Host.SetDataPath(Application.persistentDataPath);
		Assert.Equal(new float[] { 3f, 7.5f }, GameBoardManager.GetGameBoard().scores);
		Assert.Equal(42.5f, GameBoardManager.GetGameBoard().timeElapsed);
		List<ItemFrame> restored = GameBoardManager.ItemFramesFromSavedGame(controller);
		Assert.Equal(new string[] { "SPRING_SKIRT", "HORSE_3" }, restored.ConvertAll(delegate(ItemFrame f) { return f.item.key; }));
		Assert.Equal(RarityType.Rare, restored[1].item.rarity.rarity);

		// After deletion, both the board and the rebuilt frames read null.
		GameBoardManager.DeleteSavedGameBoard();
		Assert.Null(GameBoardManager.GetGameBoard());
		Assert.Null(GameBoardManager.ItemFramesFromSavedGame(controller));
	}

	[Fact]
	public void CollectedItemsAreTheItemsWithACount()
	{
		Session.Start();
		Assert.Empty(PlayerItemManager.GetCollectedItems());
		CollectionManager.SetItemCount(RarityDataManager.LookupItem("HORSE_3"), 2);
		CollectionManager.SetItemCount(RarityDataManager.LookupItem("OCEAN_FISH"), 1);
		// A new player lists none. Once counts are set, both items appear, though not in the order
		// they were set: OCEAN_FISH comes before HORSE_3.
		Assert.Equal(new string[] { "OCEAN_FISH", "HORSE_3" }, PlayerItemManager.GetCollectedItems().ConvertAll(delegate(Item i) { return i.key; }));
	}

	[Fact]
	public void SaleHidersHideTheSaleDisplayUntilTheLastLeaves()
	{
		Session.Start();
		GameObject go = new GameObject("Sale");
		// The object starts inactive so that display is assigned before the component's Awake and
		// OnEnable run on activation.
		go.SetActive(false);
		SaleTimerDisplay sale = go.AddComponent<SaleTimerDisplay>();
		sale.display = new GameObject("Timer");
		go.SetActive(true);
		object popup = new object(), overlay = new object();
		try
		{
			// Hiders are counted: removing one of two keeps the display hidden, and removing the
			// last shows it again.
			SaleTimerDisplay.AddSaleHider(popup);
			SaleTimerDisplay.AddSaleHider(overlay);
			SaleTimerDisplay.RemoveSaleHider(popup);
			Assert.False(sale.display.activeSelf);
			SaleTimerDisplay.RemoveSaleHider(overlay);
			Assert.True(sale.display.activeSelf);
		}
		finally
		{
			// Destroyed even when an assert fails. Session.Start also empties the static hider
			// list by reflection.
			Object.Destroy(sale.gameObject);
		}
	}

	[Fact]
	public void NotificationsAreRegisteredInTheBackgroundOnceDefinitionsAreLoaded()
	{
		Session.Start();
		// Init plus 0.2 s loads the notification definitions. SPRING_SKIRT is then collected so
		// that one rescue counts.
		NotificationManager.Init();
		Host.Run(0.2f);
		CollectionManager.SetItemCount(RarityDataManager.LookupItem("SPRING_SKIRT"), 1);
		GameObject waiting = new GameObject("Waiting");
		waiting.AddComponent<NotificationManager>();

		// A pause message sent to this added manager alone schedules nothing. The host going to
		// the background schedules one notification 86400 s out, and coming back clears it.
		waiting.SendMessage("OnApplicationPause", true);
		Assert.Empty(LocalNotifications.Pending);

		Host.Pause(true);
		Assert.Equal(new string[] { "4: Ocean Reef: RESCUE 4 MORE PETS TO UNLOCK (in 86400 s)" }, LocalNotifications.Pending);
		Host.Pause(false);
		Assert.Empty(LocalNotifications.Pending);
		Object.Destroy(waiting);
	}
}
