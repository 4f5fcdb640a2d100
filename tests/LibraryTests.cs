/*
 * Unit checks of helper code: ValPlayerPrefs keys, the text file helper, MissionManager's win
 * rule, the dictionary GetValueOrDefault conversion, the EventHandler Raise extension and
 * ColorToHex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class LibraryTests
{
	[Fact]
	public void ValPlayerPrefsEncryptsKeysAndReadsValuesBack()
	{
		Session.Start();
		ValPlayerPrefs.SetInt("COINS", 12);
		ValPlayerPrefs.SetString("NAME", "Pony");
		ValPlayerPrefs.SetFloat("VOLUME", 0.5f);
		// The plain key is absent from PlayerPrefs while ValPlayerPrefs still finds it, so values
		// are stored under a transformed key.
		Assert.False(PlayerPrefs.HasKey("COINS"));
		Assert.True(ValPlayerPrefs.HasKey("COINS"));
		Assert.Equal(12, ValPlayerPrefs.GetInt("COINS"));
		Assert.Equal("Pony", ValPlayerPrefs.GetString("NAME"));
		Assert.Equal(0.5f, ValPlayerPrefs.GetFloat("VOLUME"));
		Assert.Equal(3, ValPlayerPrefs.GetInt("MISSING", 3));
	}

	[Fact]
	public void TextFileHelperWritesIntoANewFolderAndReadsBack()
	{
		Session.Start();
		string folder = "Texts" + Guid.NewGuid().ToString("N");
		TextFileHelper.WriteFile("saved", "a.txt", folder);
		Assert.Equal("saved", TextFileHelper.ReadFile("a.txt", folder));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, folder, "a.txt")));
		// A file that does not exist reads as null instead of throwing.
		Assert.Null(TextFileHelper.ReadFile("missing.txt"));
	}

	[Fact]
	public void MissionManagerWinsWhenEveryRequestedGoalIsMet()
	{
		LevelData.requestMissions = new List<Mission> { new Mission(5, MissionType.Score), new Mission(2, MissionType.Rescue) };
		MissionManager missions = new MissionManager();
		missions.InitScore(LevelData.requestMissions);
		missions.AddScore(5, MissionType.Score);
		missions.AddScore(1, MissionType.Rescue);
		// The score goal is met but the rescue goal stands at 1 of 2, so this is not yet a win.
		Assert.False(missions.IsWin());
		missions.AddScore(1, MissionType.Rescue);
		Assert.True(missions.IsWin());
	}

	[Fact]
	public void GetValueOrDefaultConvertsOrFallsBack()
	{
		Dictionary<string, object> map = new Dictionary<string, object> { { "tile", 3 }, { "count", "many" }, { "time", "2.5" } };
		// The int 3 converts to the enum member with that value. The string "many" cannot convert,
		// so the given 7 is returned, and "2.5" parses as a float.
		Assert.Equal(MatchItemType.Winter, map.GetValueOrDefault<MatchItemType>("tile"));
		Assert.Equal(7, map.GetValueOrDefault("count", 7));
		Assert.Equal(2.5f, map.GetValueOrDefault<float>("time"));
		Assert.Equal(0, map.GetValueOrDefault<int>("missing"));
	}

	[Fact]
	public void RaiseCallsTheHandlersWithTheSender()
	{
		object seen = null;
		EventHandler handler = delegate(object sender, EventArgs e) { seen = sender; };
		handler.Raise("sender");
		Assert.Equal("sender", seen);
		EventHandler none = null;
		// Raising a null handler must not throw.
		none.Raise(this);
	}

	[Fact]
	public void ColorToHexTruncatesEachChannel()
	{
		// 0.5 × 255 = 127.5 is truncated to 127 (7F) rather than rounded, and zero channels give
		// 00.
		Assert.Equal("#7FFF0000", new Color(0.5f, 1f, 0f, 0f).ColorToHex());
	}
}
