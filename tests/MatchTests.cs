/*
 * Plays match-three rounds in the test host and checks the board, item frames, coins, powerups,
 * clock and saved round. Each test sets up a player through Session and starts a round from four
 * item keys with Session.StartRound, which returns only once the game is in GameState.Playing. It
 * then makes matches, either with a real swipe found by Swipe or by calling
 * GamePlay.Instance.tileMatched directly, and advances time with Host.Run before asserting. Runs
 * and Swipe read the live board through Map.Instance, so they need a round on screen. All game
 * state is static, and Session resets it when each test begins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MatchTests
{
	/// <summary>
	/// A player with eight items, so the powerup bar shows, who has played playCount rounds.
	/// </summary>
	static void PlayWithPowerups(int playCount)
	{
		// Start wipes prefs and loads a new player. The prefs written below only take effect
		// through the Load at the end, which reloads the scene from them.
		Session.Start();
		Session.FinishTutorial();
		Session.Collect(1, "SPRING_SKIRT", "SPRING_BUNNY", "SUMMER_PAIL", "SUMMER_CRAB", "AUTUMN_ACORN", "AUTUMN_FOX", "WINTER_MITTEN", "WINTER_PENGUIN");
		ValPlayerPrefs.SetInt("POWERUP_AVAILABLE_POPUP_SHOWN", 1);
		// Written before Load so that the reloaded scene sees it. The tests pass 0 and 4.
		ValPlayerPrefs.SetInt("MatchGamePlayCount", playCount);
		Session.Load();
	}

	static ItemFrame Frame(MatchController match, int index)
	{
		// Slots follow the key order given to StartRound. The first test indexes by (int)type, so
		// it relies on Spring through Winter being the first four enum values, in the same order
		// as its keys.
		return match.itemLocations[index].GetComponentInChildren<ItemFrame>();
	}

	static string Stat(MatchController match, string key)
	{
		// Stats are formatted strings, so clock checks compare text such as "110.00" rather than
		// numbers.
		return (string)match.GetAnalyticsStats()[key];
	}

	/// <summary>
	/// Lists the type of every straight line of three equal items, across and down. Each window of
	/// three is tested on its own, so a line of four adds its type twice. An empty list means no
	/// match is waiting, which the shuffle check relies on.
	/// </summary>
	static List<MatchItemType> Runs()
	{
		List<MatchItemType> types = new List<MatchItemType>();
		for (int row = 0; row < Map.maxRow; row++)
		{
			for (int col = 0; col < Map.maxCol; col++)
			{
				for (int axis = 0; axis < 2; axis++)
				{
					// Axis 0 tests (row, col), (row, col+1) and (row, col+2). Axis 1 tests (row,
					// col), (row+1, col) and (row+2, col); for row 2, col 5 that is (2,5), (3,5),
					// (4,5). Only the far square is null-checked, because the start lies inside
					// the loops and the middle lies between the two.
					Square last = Map.Instance.GetSquare(row + 2 * axis, col + 2 * (1 - axis));
					if (last != null && Map.Instance.GetSquare(row, col).item.type == last.item.type && Map.Instance.GetSquare(row + axis, col + 1 - axis).item.type == last.item.type)
					{
						types.Add(last.item.type);
					}
				}
			}
		}
		return types;
	}

	/// <summary>
	/// Swipes a tile one square up or right where that makes a match of a wanted type.
	/// </summary>
	static MatchItemType Swipe(Predicate<MatchItemType> wanted)
	{
		// Tries each square with its neighbour to the right (axis 0) or one row up (axis 1), in
		// row then column order. It makes the first move whose resulting board holds a run of a
		// wanted type.
		for (int row = 0; row < Map.maxRow; row++)
		{
			for (int col = 0; col < Map.maxCol; col++)
			{
				for (int axis = 0; axis < 2; axis++)
				{
					Square a = Map.Instance.GetSquare(row, col);
					Square b = Map.Instance.GetSquare(row + axis, col + 1 - axis);
					if (b == null)
					{
						continue;
					}
					// The trial exchanges the two items in the model only, reads Runs, and puts
					// them back before the command. This way Commands.Swipe acts on the board as
					// it was.
					MatchItem item = a.item;
					a.item = b.item;
					b.item = item;
					List<MatchItemType> runs = Runs();
					b.item = a.item;
					a.item = item;
					if (runs.Exists(wanted))
					{
						// Axis 1 pairs the square with row+1, which the command calls up, over a
						// distance of one square. The returned type is the first wanted run found.
						Commands.Swipe(row, col, axis == 1 ? "up" : "right", 1);
						return runs.Find(wanted);
					}
				}
			}
		}
		// Reached only when no neighbour exchange yields a wanted run, which fails the test.
		throw new InvalidOperationException("no move makes a match");
	}

	[Fact]
	public void ASwipeThatLinesUpThreeRemovesThemAndFillsTheFrames()
	{
		Session.Play();
		MatchController match = Session.StartRound("SPRING_SKIRT", "SUMMER_PAIL", "AUTUMN_ACORN", "WINTER_MITTEN");
		// Only types up to Winter are accepted, so the match falls on one of the four season
		// items, and its type doubles as the frame index.
		MatchItemType type = Swipe(delegate(MatchItemType t) { return t <= MatchItemType.Winter; });
		Host.Run(3f);
		// These are lower bounds only, since the move is found by search and the number of tiles
		// removed is not fixed in advance.
		Assert.True(match.tilesRemoved >= 3);
		Assert.True(match.totalScore >= 3);
		Assert.True(Frame(match, (int)type).GetValue() > 0);
		Assert.Equal(Frame(match, (int)type).GetValue(), Frame(match, (int)type).progressBar.Value);
		Assert.Equal(GameState.Playing, GamePlay.Instance.currentState);
		Assert.False(GamePlay.Instance.isBlockedInput);
	}

	[Fact]
	public void TheClockRunningOutEndsTheRoundAndTheOverlayListsTheRescuedItems()
	{
		// A past-tutorial player who owns one AUTUMN_ACORN, whose count is checked after the
		// round.
		Session.Start();
		Session.FinishTutorial();
		Session.Collect(1, "AUTUMN_ACORN");
		Session.Load();
		MatchController match = Session.StartRound("SPRING_SKIRT", "MYSTERY", "MONEY", "SUMMER_PAIL");
		// Matches are fed straight to the game without touching the board; the last argument is
		// the tile count. In the resume test three tiles give a frame value of 0.5, so six fill a
		// frame.
		GamePlay.Instance.tileMatched(MatchItemType.Spring, Vector3.zero, 6);
		GamePlay.Instance.tileMatched(MatchItemType.Ocean, Vector3.zero, 9);
		// The round is still running 85 s after StartRound returns and has ended by 95 s, so the
		// clock runs out in between.
		Host.Run(85f);
		Assert.Equal(GameState.Playing, GamePlay.Instance.currentState);
		Host.Run(10f);

		ItemRescuedOverlay overlay = match.itemRescuedOverlay;
		Assert.True(overlay.gameObject.activeSelf);
		Assert.Equal("Money Bag", overlay.itemName.text);
		// The test expects 10 coins for each of the two rescued items. The rest must be the money
		// bag's payout, which has to lie in 1 to 99 and match the shown number.
		int roll = CoinManager.GetTotal() - 10 - 10;
		Assert.InRange(roll, 1, 99);
		Assert.Equal(roll.ToString(), overlay.coinReward.text);
		// The ACORN count rises from 1 to 2 while MYSTERY stays at 0, so the round credits ACORN
		// rather than the MYSTERY key.
		Assert.Equal(2, CollectionManager.GetItemCount(RarityDataManager.LookupItem("AUTUMN_ACORN")));
		Assert.Equal(0, CollectionManager.GetItemCount(RarityDataManager.LookupItem("MYSTERY")));
		Assert.False(match.allItemsRescuedOverlay.gameObject.activeSelf);

		// Each Next tap steps the overlay to its following entry: Money Bag, then Spring Skirt,
		// then a third entry with the label checked below.
		Commands.Tap(overlay.nextButton);
		Host.Run(4f);
		Assert.Equal("Spring Skirt", overlay.itemName.text);
		Commands.Tap(overlay.nextButton);
		Host.Run(3f);
		Assert.Equal("Swipe the box!", overlay.itemName.text);
	}

	[Fact]
	public void RescuingAllFourEndsTheRoundWithTheAllFourBonus()
	{
		Session.Play();
		MatchController match = Session.StartRound("SPRING_SKIRT", "SUMMER_PAIL", "AUTUMN_ACORN", "WINTER_MITTEN");
		// Six tiles per type fill all four frames at once.
		foreach (MatchItemType type in new MatchItemType[] { MatchItemType.Spring, MatchItemType.Summer, MatchItemType.Autumn, MatchItemType.Winter })
		{
			GamePlay.Instance.tileMatched(type, Vector3.zero, 6);
		}
		Host.Run(2f);
		Assert.True(match.allItemsRescuedOverlay.IsVisible());
		Assert.Equal("40", match.allItemsRescuedOverlay.coinReward.text);
		// Four rescues at 10 coins each plus the 40-coin bonus make 80 in all.
		Assert.Equal(4 * 10 + 40, CoinManager.GetTotal());
		// The all-four overlay comes first, and the per-item overlay appears only after Continue.
		Assert.False(match.itemRescuedOverlay.gameObject.activeSelf);
		Commands.Tap(Session.Find("Match/AllItemsRescuedOverlay/ContinueButton"));
		Host.Run(1f);
		Assert.True(match.itemRescuedOverlay.gameObject.activeSelf);
	}

	[Fact]
	public void EachPowerupSpendsOneAndDoesItsEffectAndWithNoneLeftTheStoreOpens()
	{
		// Each count reads 4 after one use, so the setup is expected to start every powerup at 5.
		PlayWithPowerups(0);
		MatchController match = Session.StartRound("OCEAN_SHELL", "JUNGLE_FROG", "HORSE_1", "DESERT_CACTUS");

		Session.Tap("Match/PowerupPanel/RESCUE");
		Host.Run(2f);
		// RESCUE completes exactly one of the four frames.
		Assert.Single(Array.FindAll(new int[] { 0, 1, 2, 3 }, delegate(int i) { return Frame(match, i).GetValue() >= 1f; }));
		Assert.Equal(4, PowerupManager.Get(PowerupType.RESCUE));

		Session.Tap("Match/PowerupPanel/BOMB");
		Host.Run(3f);
		Assert.True(match.tilesRemoved >= 9);
		Assert.Equal(4, PowerupManager.Get(PowerupType.BOMB));

		// A snapshot of the board text. SHUFFLE must change it and leave no ready-made run, which
		// Runs reports as empty.
		string board = Commands.Board();
		Session.Tap("Match/PowerupPanel/SHUFFLE");
		Host.Run(3f);
		Assert.NotEqual(board, Commands.Board());
		Assert.Empty(Runs());
		Assert.Equal(4, PowerupManager.Get(PowerupType.SHUFFLE));

		Session.Tap("Match/PowerupPanel/TIME");
		Host.Run(2f);
		Assert.Equal("110.00", Stat(match, "match_duration"));
		Assert.Equal(4, PowerupManager.Get(PowerupType.TIME));

		// With no RESCUE left, a tap changes no frame. Instead it opens the store, shows the pause
		// popup, sets the music duck field to 0.8 and stops time.
		PowerupManager.Set(PowerupType.RESCUE, 0);
		float[] before = new float[4];
		for (int i = 0; i < 4; i++)
		{
			before[i] = Frame(match, i).GetValue();
		}
		Session.Tap("Match/PowerupPanel/RESCUE");
		Host.Run(1f);
		Assert.All(new int[] { 0, 1, 2, 3 }, delegate(int i) { Assert.Equal(before[i], Frame(match, i).GetValue()); });
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<MerchandisingController>());
		Assert.True(match.pausePopup.activeSelf);
		// duck is private and static, so it is read by reflection with a null target.
		Assert.Equal(0.8f, (float)typeof(MusicManager).GetField("duck", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void OneToThreeItemsRescuedOfferMoreTime()
	{
		PlayWithPowerups(4);
		MatchController match = Session.StartRound("SPRING_SKIRT", "SUMMER_PAIL", "AUTUMN_ACORN", "WINTER_MITTEN");
		GamePlay.Instance.tileMatched(MatchItemType.Spring, Vector3.zero, 6);
		// 91 s runs past the clock with one item rescued, so the round stops on the more-time
		// popup with time frozen instead of ending.
		Host.Run(91f);
		Assert.Equal(0f, Time.timeScale);
		// Using the powerup destroys the popup, restores normal time and extends the duration to
		// 110.00, as the TIME powerup does, and play goes on.
		Session.Tap("Camera/AddMoreTimePopup(Clone)/PowerupOnly/UseButton");
		Host.Run(1f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<AddMoreTimePopup>());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("110.00", Stat(match, "match_duration"));
		Assert.Equal(GameState.Playing, GamePlay.Instance.currentState);
	}

	[Fact]
	public void PauseAndInfoFreezeTheClockAndResumeUnfreezesIt()
	{
		Session.Play();
		MatchController match = Session.StartRound("SPRING_SKIRT", "SUMMER_PAIL", "AUTUMN_ACORN", "WINTER_MITTEN");
		Session.Tap("Match/PauseButton");
		// Read right after the tap. It must not move while the popup is open, and must advance
		// within 1 s of OK.
		string elapsed = Stat(match, "match_elapsed");
		Host.Run(2f);
		Assert.True(match.pausePopup.activeSelf);
		Assert.Equal(0.8f, (float)typeof(MusicManager).GetField("duck", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
		Assert.Equal(elapsed, Stat(match, "match_elapsed"));
		Session.Tap("Match/PausePopup/OkButton");
		Host.Run(1f);
		Assert.NotEqual(elapsed, Stat(match, "match_elapsed"));

		Session.Tap("Match/InfoButton");
		elapsed = Stat(match, "match_elapsed");
		Host.Run(2f);
		Assert.True(match.infoPopup.activeSelf);
		Assert.Equal(elapsed, Stat(match, "match_elapsed"));
		Session.Tap("Match/InfoPopup/OkButton");
		// timeScale is back to 1 straight after OK, with no host time run.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ExitReturnsToTheMainMenu()
	{
		Session.Play();
		Session.StartRound("SPRING_SKIRT", "SUMMER_PAIL", "AUTUMN_ACORN", "WINTER_MITTEN");
		Session.Tap("Match/PauseButton");
		// Exit returns to the main menu with normal time and deletes the saved round, so
		// GetGameBoard reads null.
		Session.Tap("Match/PausePopup/ExitButton");
		Host.Run(1f);
		Assert.True(ScreenController.GetScreenController().IsCameraCentered(Session.Find("MainMenu")));
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameBoardManager.GetGameBoard());
	}

	[Fact]
	public void ARoundSavedInTheBackgroundResumesAfterARestart()
	{
		Session.Play();
		Session.StartRound("SUMMER_PAIL", "SPRING_BUNNY", "AUTUMN_ACORN", "WINTER_MITTEN");
		// Partial progress: 3 Summer tiles and 9 Spring tiles, then 5 s of play so that the
		// elapsed stat is nonzero before the restart.
		GamePlay.Instance.tileMatched(MatchItemType.Summer, Vector3.zero, 3);
		GamePlay.Instance.tileMatched(MatchItemType.Spring, Vector3.zero, 9);
		Host.Run(5f);
		string elapsed = Stat(Session.Screen<MatchController>(), "match_elapsed");
		Session.Load();

		// The match comes back centred with the same slot order, Summer at 0.5 from its three
		// tiles, and the elapsed time it had before the restart.
		MatchController match = Session.Screen<MatchController>();
		Assert.True(ScreenController.GetScreenController().IsCameraCentered(match.gameObject));
		Assert.Equal("SUMMER_PAIL", Frame(match, 0).item.key);
		Assert.Equal("WINTER_MITTEN", Frame(match, 3).item.key);
		Assert.Equal(0.5f, Frame(match, 0).GetValue());
		Assert.Equal(elapsed, Stat(match, "match_elapsed"));

		// Enough for the clock to run out. The first overlay entry is the Spring slot's bunny,
		// which its nine tiles filled.
		Host.Run(100f);
		Assert.True(match.itemRescuedOverlay.gameObject.activeSelf);
		Assert.Equal("Bunny", match.itemRescuedOverlay.itemName.text);
	}

	[Fact]
	public void TheTutorialRoundHasNoClockAndEndsWhenEveryItemIsRescued()
	{
		Session.Start();
		// Putting the player on the Match_Move_Tile step with stored item keys makes the reloaded
		// game open straight into the tutorial round.
		TutorialManager.SetCurrentTutorial("Match_Move_Tile", false);
		ValPlayerPrefs.SetString("TutorialItemKeys", Json.Encode(new List<string> { "SPRING_SKIRT", "SUMMER_PAIL", "AUTUMN_ACORN", "WINTER_MITTEN" }));
		Session.Load();
		Host.Run(5f);
		MatchController match = Session.Screen<MatchController>();
		Assert.True(match.matchMoveTileTutorial.IsVisible());
		// After 100 s the elapsed stat is still 0.00, so this round has no running clock.
		Host.Run(100f);
		Assert.Equal("0.00", Stat(match, "match_elapsed"));

		Swipe(delegate(MatchItemType t) { return true; });
		Host.Run(3f);
		Assert.Equal("Match_Move_Tile_Anywhere", TutorialManager.GetCurrentTutorial());
		Assert.True(match.matchMoveTileAnywhereTutorial.IsVisible());
		// Filling all four frames moves the step to Item_Rescued, hides the anywhere hint and
		// shows the all-four overlay.
		foreach (MatchItemType type in new MatchItemType[] { MatchItemType.Spring, MatchItemType.Summer, MatchItemType.Autumn, MatchItemType.Winter })
		{
			GamePlay.Instance.tileMatched(type, Vector3.zero, 6);
		}
		Host.Run(3f);
		Assert.Equal("Item_Rescued", TutorialManager.GetCurrentTutorial());
		Assert.False(match.matchMoveTileAnywhereTutorial.IsVisible());
		Assert.True(match.allItemsRescuedOverlay.IsVisible());
	}
}
