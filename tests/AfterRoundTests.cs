/*
 * xUnit scenarios that drive the game after a match round ends: the rescued-item overlay, mystery
 * boxes, the video bonus, the sticker book, collection rewards, photo saving, offline popups and
 * the tutorial's last steps. Each test sets up saved progress through Session, acts through
 * Commands taps, drags and console commands, and advances simulated time with Host.Run before it
 * asserts on texts, coins and collection counts. Most of the tests reach the overlay through
 * EndRound. It scores one match per requested tile type and then lets the round play out.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class AfterRoundTests
{
	/// <summary>
	/// One tileMatched call per type, in the order given. The six simulated seconds let the round
	/// close before the match screen's rescue overlay is returned.
	/// </summary>
	static ItemRescuedOverlay EndRound(params MatchItemType[] scored)
	{
		foreach (MatchItemType type in scored)
		{
			GamePlay.Instance.tileMatched(type, Vector3.zero, 9);
		}
		Host.Run(6f);
		return Session.Screen<MatchController>().itemRescuedOverlay;
	}

	/// <summary>
	/// Returns null when no cell on screen has that collection key, because Array.Find gives the
	/// default for a class type.
	/// </summary>
	static CollectionCell Cell(string key)
	{
		return System.Array.Find(Object.FindObjectsOfType<CollectionCell>(), delegate(CollectionCell c) { return c.collection.key == key; });
	}

	[Fact]
	public void ARescueOfTwoItemsRevealsBothAndAddsThemToTheCollection()
	{
		Session.Play();
		// Two items are rescued in one round, so the overlay shows them one at a time, starting
		// with the pail.
		Session.StartRound("SUMMER_PAIL", "AUTUMN_FOX");
		ItemRescuedOverlay overlay = EndRound(MatchItemType.Summer, MatchItemType.Autumn);
		Assert.Equal("Sand Pail", overlay.itemName.text);
		Assert.Equal("10", overlay.coinReward.text);
		Assert.Single(System.Array.FindAll(overlay.elationText, delegate(GameObject text) { return text.activeSelf; }));
		Commands.Tap(overlay.nextButton);
		Host.Run(5f);
		Assert.Equal("Fox", overlay.itemName.text);
		Assert.Equal("20", overlay.coinReward.text);
		Assert.False(overlay.nextButton.activeSelf);

		Commands.Tap(overlay.addToCollectionButton);
		Host.Run(10f);
		Assert.False(overlay.gameObject.activeSelf);
		Assert.True(ScreenController.GetScreenController().IsCameraCentered(Session.Find("Stickerbook")));
		Assert.Equal(1, CollectionManager.GetItemCount(RarityDataManager.LookupItem("SUMMER_PAIL")));
		Assert.Equal(1, CollectionManager.GetItemCount(RarityDataManager.LookupItem("AUTUMN_FOX")));
		// The two rewards shown, 10 + 20, are all paid as real coins, and nothing is left promised
		// after the items are added.
		Assert.Equal(30, CoinManager.GetReal());
		Assert.Equal(0, CoinManager.GetPromised());
	}

	[Fact]
	public void AMysteryOpensOnASwipeAsACollectedItemAndArmsTheRatingPrompt()
	{
		Session.Play();
		Session.StartRound("MYSTERY");
		// On a first play the mystery shows the swipe prompt where an item name would be.
		Assert.Equal("Swipe the box!", EndRound(MatchItemType.Ocean).itemName.text);

		// Starts again with the tutorial done and one seal already owned. The mystery then opens
		// as a seal, taking the count to 2.
		Session.Start();
		Session.FinishTutorial();
		Session.Collect(1, "WINTER_SEAL");
		Session.Load();
		Session.StartRound("MYSTERY", "SPRING_BUNNY");
		ItemRescuedOverlay overlay = EndRound(MatchItemType.Ocean, MatchItemType.Spring);
		Commands.Tap(overlay.nextButton);
		Host.Run(10f);
		Assert.Equal("Swipe the box!", overlay.itemName.text);
		Assert.False(overlay.addToCollectionButton.activeSelf);

		// An upward drag of 200 units on the box is the swipe that opens it.
		Commands.Drag(overlay.mysteryBox.gameObject, new Vector2(0, 200));
		Host.Run(5f);
		Assert.Equal("Seal", overlay.itemName.text);
		Assert.Equal(2, CollectionManager.GetItemCount(RarityDataManager.LookupItem("WINTER_SEAL")));
		// A baseline is taken so the check requires exactly one more rating prompt, whatever was
		// shown before.
		int prompts = RateUsManager.shown;
		Commands.Tap(overlay.addToCollectionButton);
		Assert.Equal(prompts + 1, RateUsManager.shown);
		Assert.True(ValPlayerPrefs.HasKey("RequestedRatingAfterFirstMystery"));
	}

	[Fact]
	public void TheVideoBonusPaysACommonItemsCoinsAgainOnce()
	{
		Session.Play();
		Session.StartRound("SUMMER_PAIL");
		ItemRescuedOverlay overlay = EndRound(MatchItemType.Summer);
		Assert.True(overlay.videoBonusButton.activeSelf);
		Commands.Tap(overlay.videoBonusButton);
		Host.Run(4f);
		// The pail pays 10, so a total of 20 means the bonus paid once. The second tap must leave
		// the total unchanged.
		Assert.Equal(20, CoinManager.GetTotal());
		Commands.Tap(overlay.videoBonusButton);
		Host.Run(4f);
		Assert.Equal(20, CoinManager.GetTotal());
	}

	[Fact]
	public void TheStickerBookCentresTheRescuedCollectionAndDimsLaterLockedOnes()
	{
		Session.Start();
		Session.FinishTutorial();
		Session.Collect(1, "WINTER_PENGUIN");
		Session.Load();
		Session.StartRound("WINTER_PENGUIN");
		Commands.Tap(EndRound(MatchItemType.Winter).addToCollectionButton);
		Host.Run(8f);

		CollectionCell winter = Cell("WINTER");
		// The panel is offset by minus the cell's height so the winter cell is centred; the values
		// are compared to 2 decimal places.
		Assert.Equal(-winter.transform.localPosition.y, Session.Screen<StickerbookController>().panel.transform.localPosition.y, 2);
		// After this rescue, the item cell at index 1 shows a count badge reading 2.
		Assert.True(winter.itemCells[1].badge.activeSelf);
		Assert.Equal("2", winter.itemCells[1].badgeCountText.text);
		// A locked collection before the rescued one keeps full alpha, and a later one is dimmed
		// to 0.4.
		Assert.Equal(1f, Cell("OCEAN").locked.GetComponentInChildren<tk2dSprite>(true).color.a);
		Assert.Equal(0.4f, Cell("STABLE").locked.GetComponentInChildren<tk2dSprite>(true).color.a);
	}

	[Fact]
	public void UnlockRepeatedRescueAndCompletionRewardsShowOnceAndPayOnce()
	{
		Session.Start();
		Session.FinishTutorial();
		// Three spring items are owned once and the skirt nine times, so this rescue brings the
		// skirt to ten and completes the spring set.
		Session.Collect(1, "SPRING_BUNNY", "SPRING_CHICK", "SPRING_FAIRY");
		Session.Collect(9, "SPRING_SKIRT");
		Session.Load();
		Session.StartRound("SPRING_SKIRT");
		Commands.Tap(EndRound(MatchItemType.Spring).addToCollectionButton);

		List<string> shown = new List<string>();
		// Two passes of 30 simulated seconds, polling every half second. Each overlay found is
		// recorded and dismissed so the next one can appear, and the sticker book is reopened
		// between passes, where a repeat would show a duplicate.
		for (int i = 0; i < 2; i++)
		{
			for (float t = 0; t < 30f; t += 0.5f)
			{
				Host.Run(0.5f);
				RepeatedRescueOverlay repeated = Object.FindObjectOfType<RepeatedRescueOverlay>();
				PhotoFrame photo = Object.FindObjectOfType<PhotoFrame>();
				CollectionUnlockedOverlay unlocked = Object.FindObjectOfType<CollectionUnlockedOverlay>();
				if (repeated != null)
				{
					shown.Add("repeated " + repeated.x.text);
					repeated.Close();
				}
				if (photo != null && photo.completedSetRewardMessage.activeSelf)
				{
					shown.Add("completed");
					Commands.Tap(photo.completedSetRewardMessage.transform.Find("CollectButton").gameObject);
				}
				if (unlocked != null)
				{
					shown.Add("unlocked " + unlocked.collectionName.text);
					unlocked.Close();
				}
			}
			ScreenController.GetScreenController().GoToStickerbook(null);
		}
		Assert.Equal(new string[] { "repeated x10", "completed", "unlocked Ocean Reef", "unlocked Jungle" }, shown);
		// The total must be exactly 160, so no reward is paid a second time in the second pass.
		Assert.Equal(10 + 50 + 100, CoinManager.GetReal());
	}

	[Fact]
	public void SavingAPhotoAsksForStorageAndWritesAPngOrShowsWhyNot()
	{
		Session.Start();
		Session.FinishTutorial();
		Session.Collect(1, "SPRING_SKIRT", "SPRING_BUNNY", "SPRING_CHICK", "SPRING_FAIRY");
		// The completion reward is marked collected beforehand, so opening the spring photo must
		// not show the reward message.
		CollectionManager.CompletionRewardCollected(RarityDataManager.LookupItem("SPRING_SKIRT").collection);
		Session.Load();
		Session.Tap("MainMenu/BottomBar/StickerbookButton");
		Host.Run(2f);
		Commands.Tap(Cell("SPRING").puzzle.gameObject);
		PhotoFrame photo = Object.FindObjectOfType<PhotoFrame>();
		Assert.False(photo.completedSetRewardMessage.activeSelf);

		// With userGrants false the storage request is refused, and the unable-to-save popup must
		// appear.
		AndroidPermissionsWrapper.userGrants = false;
		Commands.Tap(photo.saveButton);
		Host.Run(1f);
		Assert.True(photo.unableToSavePopup.activeSelf);
		Commands.Tap(photo.unableToSavePopup.transform.Find("OkButton").gameObject);

		AndroidPermissionsWrapper.userGrants = true;
		Commands.Tap(photo.saveButton);
		Host.Run(1f);
		byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Spring Garden.png"));
		// The written file must begin with these four bytes.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, new byte[] { png[0], png[1], png[2], png[3] });
		// The comparison with null is true here once the photo frame has been destroyed after the
		// save.
		Assert.True(photo == null);
	}

	[Fact]
	public void OfflineTheVideoAndStoreButtonsShowTheNoConnectionPopup()
	{
		Session.Play();
		// The offline command makes the store and video buttons show the no-connection popup
		// instead. The test switches back to online at the end.
		Commands.Execute(new string[] { "offline" });
		Session.Tap("Camera/CoinDisplay");
		Assert.Null(Object.FindObjectOfType<MerchandisingController>());
		Session.Tap("Camera/NoInternetConnectionAvailablePopup(Clone)/OkButton");
		Session.Tap("MainMenu/BottomBar/PlayButton");
		Host.Run(1f);
		Session.Tap("ItemFinder/BottomBar/VideoButton");
		Assert.NotNull(Session.Find("Camera/NoInternetConnectionAvailablePopup(Clone)"));
		// No coins are paid for a video while offline.
		Assert.Equal(0, CoinManager.GetTotal());
		Commands.Execute(new string[] { "online" });
	}

	[Fact]
	public void TheTutorialEndsThroughTheStickerBookAndTheStore()
	{
		Session.Start();
		// Jumps straight to the Item_Rescued step without the earlier tutorial steps.
		TutorialManager.SetCurrentTutorial("Item_Rescued", false);
		Session.Collect(1, "SPRING_SKIRT");
		Session.Load();
		ScreenController.GetScreenController().GoToStickerbook(new List<Item> { RarityDataManager.LookupItem("SPRING_SKIRT") });
		Host.Run(4f);
		Session.Tap("Stickerbook/ItemRescuedTutorial");
		Host.Run(2f);
		Assert.Equal("Store_Info", TutorialManager.GetCurrentTutorial());
		Session.Tap("Stickerbook/StoreInfoTutorial");
		Session.Tap("Camera/CoinDisplay");
		Assert.Equal("End", TutorialManager.GetCurrentTutorial());
		// The back command leaves the store opened from the coin display and returns to the
		// sticker book for the End step.
		Commands.Execute(new string[] { "back" });
		Session.Tap("Stickerbook/EndTutorial");
		Assert.True(TutorialManager.HasFinishedTutorial());
		Assert.True(TTCommon.Instance.IsBannerShown);

		ScreenController.GetScreenController().GoToStickerbook(null);
		Host.Run(0.2f);
		// The first sticker-book visit after the tutorial shows an interstitial within 0.2 s, and
		// it is gone 1.5 s later.
		Assert.True(TTCommon.Instance.IsInterstitialShown);
		Host.Run(1.5f);
		Assert.False(TTCommon.Instance.IsInterstitialShown);
	}
}
