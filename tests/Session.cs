using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One engine for the whole run: the player's boot scene is loaded once, as the program does.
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
	/// A new player: no saved prefs, nothing registered by an earlier test.
	/// </summary>
	public static void Start()
	{
		Boot();
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		CollectionManager.ClearCache();
		CoinDisplay.storeBlockers.Clear();
		LocalNotifications.CancelAll();
		Time.timeScale = 1;
	}

	public static bool Logged(string line)
	{
		return log.Contains(line);
	}
}
