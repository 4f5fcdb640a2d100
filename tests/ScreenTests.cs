/*
 * Exercises the main menu, item park, sticker book, store, first-run tutorial, ad banner and
 * screen rotation. It taps scene objects by hierarchy path, advances host time, then checks coins,
 * tutorial steps, visibility and layout. Picks reads which items the item park has chosen, and
 * OpenItemPark moves from the main menu to the item park; both assume the scene Session loaded.
 * Every test begins with Session.Start or Session.Play, which reset the saved data and reload the
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScreenTests
{
	/// <summary>
	/// Returns the keys of the item frames under the finder, in hierarchy order.
	/// GetComponentsInChildren skips inactive objects by default, and the list is empty before any
	/// bush is bought.
	/// </summary>
	static List<string> Picks(ItemFinderController finder)
	{
		List<string> keys = new List<string>();
		foreach (ItemFrame frame in finder.GetComponentsInChildren<ItemFrame>())
		{
			keys.Add(frame.item.key);
		}
		return keys;
	}

	static void OpenItemPark()
	{
		Session.Tap("MainMenu/BottomBar/PlayButton");
		// One second lets the move to the item park finish before the next tap.
		Host.Run(1f);
	}

	[Fact]
	public void TheMainMenuPopsItemsAndAMoneyBagPaysItsCoinsOnce()
	{
		Session.Play();
		// Ten seconds on the main menu gives at least one spawn point time to produce an item.
		Host.Run(10f);
		ItemSpawn[] spawns = Object.FindObjectsOfType<ItemSpawn>();
		Assert.Contains(spawns, delegate(ItemSpawn s) { return s.itemParent.childCount > 0; });

		// A money bag is spawned directly and tapped twice. Real coins must equal the configured
		// reward exactly once, so the second tap pays nothing.
		spawns[0].Spawn(RarityDataManager.LookupItem("MONEY"), 0.6f, 2f, 0.6f);
		Host.Run(0.7f);
		GameObject bag = spawns[0].itemParent.Find("MONEY(Clone)/Sprite").gameObject;
		Commands.Tap(bag);
		Commands.Tap(bag);
		Assert.Equal(GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.MainMenu_MoneyBagPopupReward), CoinManager.GetReal());
	}

	[Fact]
	public void TheItemParkSellsFourItemsAndItsRescueOpensTheMatch()
	{
		Session.Play();
		// 1000 coins lets four small bushes at 15 each be bought, leaving 1000 - 60 = 940.
		CoinManager.AddReal(1000);
		OpenItemPark();
		for (int i = 0; i < 4; i++)
		{
			Session.Tap("ItemFinder/SmallBush");
		}
		Host.Run(1.5f);
		ItemFinderController finder = Session.Screen<ItemFinderController>();
		List<string> picked = Picks(finder);
		Assert.Equal(4, picked.Count);
		Assert.Equal(1000 - 4 * 15, CoinManager.GetReal());

		// Rescue hands the picks to the match, whose frames must hold the same keys in the same
		// order.
		Session.Tap("ItemFinder/BottomBar/RescueButton");
		Host.Run(1f);
		Assert.True(ScreenController.GetScreenController().IsCameraCentered(Session.Find("Match")));
		List<string> inMatch = new List<string>();
		foreach (Transform location in Session.Screen<MatchController>().itemLocations)
		{
			inMatch.Add(location.GetComponentInChildren<ItemFrame>().item.key);
		}
		Assert.Equal(picked, inMatch);
	}

	[Fact]
	public void ABushTooDearShowsTheInsufficientCoinsPopupAndTheBackKeyClosesItFirst()
	{
		Session.Play();
		OpenItemPark();
		// A new player cannot afford the large bush, so the insufficient-coins popup opens and
		// nothing is picked.
		Session.Tap("ItemFinder/LargeBush");
		Assert.True(Session.Find("ItemFinder/InsufficientCoinsPopup").activeSelf);
		Assert.Empty(Picks(Session.Screen<ItemFinderController>()));

		// The first back only closes the popup and stays on the item park; the second returns to
		// the main menu.
		Commands.Execute(new string[] { "back" });
		Host.Run(1f);
		Assert.False(Session.Find("ItemFinder/InsufficientCoinsPopup").activeSelf);
		Assert.True(ScreenController.GetScreenController().IsCameraCentered(Session.Find("ItemFinder")));
		Commands.Execute(new string[] { "back" });
		Host.Run(1f);
		Assert.True(ScreenController.GetScreenController().IsCameraCentered(Session.Find("MainMenu")));
	}

	[Fact]
	public void TwentyRescuesUnlockTheRerollAndTheGoldenBushSign()
	{
		Session.Start();
		Session.FinishTutorial();
		// Five each of four items gives 20 rescues, enough to show the golden bush sign and both
		// notice popups on entry.
		Session.Collect(5, "SPRING_SKIRT", "SUMMER_PAIL", "AUTUMN_ACORN", "WINTER_MITTEN");
		CoinManager.AddReal(500);
		Session.Load();
		OpenItemPark();
		Assert.True(Session.Find("ItemFinder/GoldenBushSign").activeSelf);
		Assert.True(Session.Find("ItemFinder/GoldenBushAvailablePopup").activeSelf);
		Assert.True(Session.Find("ItemFinder/RerollAvailablePopup").activeSelf);

		Session.Tap("ItemFinder/SmallBush");
		Session.Tap("ItemFinder/SmallBush");
		Host.Run(1f);
		// Reroll clears both picks. The cost is 2 × 15 for the bushes plus the configured
		// Bush_RerollCostTwo, 25 when unset, so 500 - 30 - 25 = 445 by default.
		Session.Tap("ItemFinder/BottomBar/RerollButton");
		Assert.Empty(Picks(Session.Screen<ItemFinderController>()));
		Assert.Equal(500 - 2 * 15 - GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_RerollCostTwo, 25), CoinManager.GetReal());
	}

	[Fact]
	public void ARewardedVideoInTheItemParkPaysItsCoins()
	{
		Session.Play();
		OpenItemPark();
		// Four seconds for the video to finish. It pays 5 real coins and logs its completion line
		// through Session.log.
		Session.Tap("ItemFinder/BottomBar/VideoButton");
		Host.Run(4f);
		Assert.True(Session.Find("ItemFinder/CoinsEarnedFromVideoPopup").activeSelf);
		Assert.Equal(5, CoinManager.GetReal());
		Assert.True(Session.Logged("analytics: Video_Completed {RV=}"));
	}

	[Fact]
	public void TheStickerBookShowsEveryShownCollectionLockedOnesWithTheRescuesNeeded()
	{
		Session.Play();
		Session.Tap("MainMenu/BottomBar/StickerbookButton");
		Host.Run(2f);
		List<string> names = new List<string>();
		string ocean = null;
		// Each shown collection has one cell. Ocean Reef must be locked, and a new player needs
		// five rescues; the notification test sees 4 after one item.
		foreach (CollectionCell cell in Object.FindObjectsOfType<CollectionCell>())
		{
			names.Add(cell.collection.name);
			if (cell.collection.key == "OCEAN")
			{
				ocean = cell.unlockText.text;
				Assert.True(cell.locked.activeSelf);
			}
		}
		Assert.Equal(new string[] { "Spring Garden", "Summer Beach", "Autumn Woods", "Winter Wonderland", "Ocean Reef", "Jungle", "Stable", "Desert", "Arctic" }, names);
		Assert.Equal("RESCUE 5 MORE PETS TO UNLOCK", ocean);
	}

	[Fact]
	public void TheCoinDisplayOpensTheStoreAndAnUnpaidPurchaseFailsAndClosesNothing()
	{
		Session.Play();
		// The coin display opens the store within 0.2 s and logs the visit with MainMenu as its
		// source.
		Session.Tap("Camera/CoinDisplay");
		Host.Run(0.2f);
		MerchandisingController store = Object.FindObjectOfType<MerchandisingController>();
		MerchandisingCell[] cells = store.GetComponentsInChildren<MerchandisingCell>();
		Assert.Equal(8, cells.Length);
		Assert.True(Session.Logged("analytics: Got_to_Store {Scene_Source=MainMenu}"));
		Assert.Equal("$2.99", cells[0].priceLabel.text);
		Assert.Equal("x5", cells[6].amountLabel.text);

		// The buy tap shows the blocker at once. With no payment made, the purchase fails within a
		// second, the blocker goes away, the store stays open and no coins are granted.
		Commands.Tap(cells[2].transform.Find("BuyButton").gameObject);
		Assert.True(store.blocker.activeSelf);
		Host.Run(1f);
		Assert.False(store.blocker.activeSelf);
		// Unity's overloaded == treats a destroyed object as null. Here it shows the store is
		// still alive; after back, the same reference compares equal to null.
		Assert.True(store != null);
		Assert.Equal(0, CoinManager.GetTotal());

		Commands.Execute(new string[] { "back" });
		Host.Run(0.1f);
		Assert.True(store == null);
	}

	[Fact]
	public void TheFirstRunTutorialGoesFromIntroThroughTheItemParkToItsItemsChosen()
	{
		// No FinishTutorial call, so the first-run tutorial sits on its Intro step.
		Session.Start();
		OpenItemPark();
		Assert.Equal("Intro", TutorialManager.GetCurrentTutorial());
		// The taps must follow this order. The hand leads to the sticker book, and its intro leads
		// to the Rescue button, which returns to the item park on the Item_Park step.
		Session.Tap("ItemFinder/FirstStepTutorialHand");
		Host.Run(1f);
		Session.Tap("Stickerbook/IntroTutorial");
		Host.Run(3.5f);
		Assert.True(Session.Find("Stickerbook/introTutorialHand").activeSelf);
		Session.Tap("Stickerbook/BottomBar/RescueButton");
		Host.Run(1f);
		Assert.Equal("Item_Park", TutorialManager.GetCurrentTutorial());
		Session.Tap("ItemFinder/ItemParkTutorial");
		Host.Run(5f);
		// The item park tutorial leaves the player with 200 real coins.
		Assert.Equal(200, CoinManager.GetReal());
		for (int i = 0; i < 4; i++)
		{
			Session.Tap("ItemFinder/SmallBush");
		}
		// Four picks move the step to Item_Park_Items_Chosen. The first pick is SPRING_SKIRT,
		// instanced under slot 0 with the common name tag.
		Assert.Equal("Item_Park_Items_Chosen", TutorialManager.GetCurrentTutorial());
		Assert.True(Session.Find("ItemFinder/ItemParkItemsChosenTutorial").activeSelf);
		Assert.Equal("SPRING_SKIRT", Picks(Session.Screen<ItemFinderController>())[0]);
		Assert.Equal("SPRING_SKIRT(Clone)", Session.Find("ItemFinder/ItemLocation0/itemParent/ItemFrame(Clone)/item1Parent").transform.GetChild(0).name);
		Assert.True(Session.Find("ItemFinder/ItemLocation0/nameTag/nameTagCommon").activeSelf);
		Assert.False(Session.Find("ItemFinder/ItemLocation0/nameTag/nameTagRare").activeSelf);
	}

	[Fact]
	public void AfterTheTutorialTheBannerShowsAndLiftsTheBottomBars()
	{
		Session.Start();
		Session.Tap("MainMenu/BottomBar/StickerbookButton");
		// During the tutorial no banner shows, and the bottom bar sits at -420.
		Assert.Equal(-420f, Session.Find("MainMenu/BottomBar").transform.localPosition.y);

		Session.FinishTutorial();
		Host.Run(1f);
		Session.Tap("Stickerbook/BottomBar/BackButton");
		// Once the tutorial is finished, the banner shows and both bottom bars rise by 100 to
		// -320, within three decimal places. The NO_ADS purchase then hides the banner.
		Assert.True(TTCommon.Instance.IsBannerShown);
		Assert.Equal(-420f + 100f, Session.Find("MainMenu/BottomBar").transform.localPosition.y, 3);
		Assert.Equal(-420f + 100f, Session.Find("ItemFinder/BottomBar").transform.localPosition.y, 3);

		Unibiller.CompletePurchase(StoreManager.GetID("NO_ADS"));
		Assert.False(TTCommon.Instance.IsBannerShown);
	}

	[Fact]
	public void RotatingToLandscapeRelaysOutUnlessTheStickerBookScrolls()
	{
		Session.Play();
		// Landscape at 1024 wide sets the camera size to 384, along with the landscape positions,
		// scale and background checked here.
		Host.Rotate(true);
		Host.Run(0.2f);
		Assert.Equal(1024, Screen.width);
		Assert.Equal(384f, Camera.main.orthographicSize);
		Assert.Equal(new Vector3(380, 340, 0), Session.Find("Camera/CoinDisplay").transform.localPosition);
		Assert.Equal(new Vector3(0.75f, 0.75f, 1), Session.Find("MainMenu/Title").transform.localScale);
		Assert.True(Session.Find("MainMenu/LandscapeBackground").activeSelf);
		Assert.Equal(500f, Session.Screen<StickerbookController>().panel.baseClipRegion.w);

		Host.Rotate(false);
		Host.Run(0.2f);
		Session.Collect(1, "SPRING_SKIRT");
		// A sticker book visit with a newly collected item. A rotation during the next second
		// keeps the width at 768, and it becomes 1024 only after 8 more seconds.
		ScreenController.GetScreenController().GoToStickerbook(new List<Item> { RarityDataManager.LookupItem("SPRING_SKIRT") });
		Host.Run(0.5f);
		Host.Rotate(true);
		Host.Run(0.5f);
		Assert.Equal(768, Screen.width);
		Host.Run(8f);
		Assert.Equal(1024, Screen.width);
		// Back to portrait so the host is left upright.
		Host.Rotate(false);
		Host.Run(0.2f);
	}
}
