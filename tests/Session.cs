using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One engine for the whole run: the player's boot scene is loaded once, as the program does; each
/// test then starts from a new player's saved data and a freshly loaded game scene.
/// </summary>
public static class Session
{
	public static List<string> log = new List<string>();
	static bool booted;

	public static void Boot()
	{
		if (!booted)
		{
			booted = true;
			Host.log = log.Add;
			Player.Start(Path.Combine(Path.GetTempPath(), "ItemRescueTests-" + Guid.NewGuid().ToString("N")), 1, false);
		}
		log.Clear();
		Host.errors.Clear();
	}

	/// <summary>
	/// A new player: no saved prefs, nothing registered by an earlier test, the game scene loaded
	/// afresh.
	/// </summary>
	public static void Start()
	{
		Boot();
		Host.LoadScene(2);
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		CoinDisplay.storeBlockers.Clear();
		typeof(SaleTimerDisplay).GetField("saleHiders", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, new List<object>());
		LocalNotifications.CancelAll();
		Host.Rotate(false);
		Host.SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
		UnityEngine.Random.InitState(1);
		Load();
	}

	/// <summary>
	/// A restart of the app: it goes to the background, then the game scene loads afresh from the
	/// saved prefs and runs its first second.
	/// </summary>
	public static void Load()
	{
		Host.Pause(true);
		StoreManager.purchaseComplete = null;
		StoreManager.purchaseFailed = null;
		StoreManager.purchaseCancelled = null;
		StoreManager.storeVisited = null;
		StoreManager.storeVisitFailed = null;
		PowerupManager.valueUpdated = null;
		PowerupManager.powerupSpent = null;
		Host.SetDataPath(Application.persistentDataPath);
		CollectionManager.ClearCache();
		Time.timeScale = 1;
		Host.LoadScene(2);
		Host.Run(1f);
		Host.errors.Clear();
	}

	/// <summary>
	/// A player past the tutorial, in the game scene.
	/// </summary>
	public static void Play()
	{
		Start();
		FinishTutorial();
		Load();
	}

	public static void FinishTutorial()
	{
		TutorialManager.SetCurrentTutorial("End", false);
		TutorialManager.SetFinishedTutorial();
	}

	/// <summary>
	/// A round set up as the item park hands it on: a frame per item, then the start popup runs
	/// and the board drops in.
	/// </summary>
	public static MatchController StartRound(params string[] keys)
	{
		MatchController match = Screen<MatchController>();
		List<ItemFrame> frames = new List<ItemFrame>();
		foreach (string key in keys)
		{
			Item item = RarityDataManager.LookupItem(key);
			item.rarity = RarityDataManager.GetRarityOfItem(item);
			ItemFrame frame = NGUITools.AddChild(match.gameObject, Resources.Load<GameObject>("Prefabs/ItemFrame")).GetComponent<ItemFrame>();
			frame.SetItem(item);
			frames.Add(frame);
		}
		ScreenController.GetScreenController().GoToMatchGame(frames);
		Host.Run(1f);
		if (match.powerupAvailablePopup.activeSelf)
		{
			Commands.Tap(match.powerupAvailablePopup.transform.Find("OkButton").gameObject);
		}
		Host.Run(5f);
		Assert.Equal(GameState.Playing, GamePlay.Instance.currentState);
		return match;
	}

	public static void Collect(int count, params string[] keys)
	{
		foreach (string key in keys)
		{
			CollectionManager.SetItemCount(RarityDataManager.LookupItem(key), count);
		}
	}

	public static GameObject Find(string path)
	{
		return Commands.Find(path);
	}

	public static void Tap(string path)
	{
		Commands.Tap(Find(path));
	}

	public static T Screen<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	public static bool Logged(string line)
	{
		return log.Contains(line);
	}
}
