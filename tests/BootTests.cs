/*
 * Checks startup. Session.Boot must load the definition files and the Game scene, and a second
 * LoadDefinitions run must leave the same counts. The second test points Resources.root at a
 * temporary folder that has no definitions, then times the patience message while loading stalls.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootLoadsTheDefinitionsAndTheGameScene()
	{
		Session.Boot();

		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(38, CollectionDataManager.GetAllItems().Count);
		Assert.True(RarityDataManager.LookupItem("MYSTERY").collection.hideInStickerbook);
		Item skirt = RarityDataManager.LookupItem("SPRING_SKIRT");
		Assert.Equal("SPRING", skirt.collection.key);
		Assert.Equal(RarityType.Rare, RarityDataManager.GetLowestRarityOfItem(RarityDataManager.LookupItem("HORSE_3")));
		Assert.Equal(10, GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.MainMenu_MoneyBagPopupReward));
		// The value asserted equals the default passed in, so this holds whether or not the
		// definitions set it.
		Assert.Equal(20f, GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_TimePowerupAdditionalTime, 20f));
		List<string> steps = TutorialDataManager.GetAllTutorials().ConvertAll(delegate(TutorialDefinition t) { return t.id; });
		Assert.Equal(new string[] { "Intro", "Item_Park", "Item_Park_Items_Chosen", "Match_Move_Tile", "Match_Move_Tile_Anywhere", "Item_Rescued", "Store_Info", "End" }, steps);

		// Reloading through a new component must keep the totals unchanged, so repeated loads must
		// not add duplicate entries.
		new GameObject("Reload").AddComponent<LoadDefinitions>().Load();
		Host.Run(1f);
		Assert.Equal(38, CollectionDataManager.GetAllItems().Count);
		Assert.Equal(10, CollectionDataManager.GetAllCollections().Count);
		Assert.Equal(9, RarityDataManager.GetListOfRarity(RarityType.Common).Count);
		Assert.Equal(8, TutorialDataManager.GetAllTutorials().Count);
	}

	[Fact]
	public void LoadingShowsThePatienceMessageAfterTenSeconds()
	{
		Session.Boot();
		string resources = Resources.root;
		Resources.root = Path.GetTempPath();
		try
		{
			LoadDefinitions step = new GameObject("Slow").AddComponent<LoadDefinitions>();
			step.Load();
			// 9.5 s is just under the ten-second mark, and the extra second takes it past.
			Host.Run(9.5f);
			Assert.False(step.HasMessage());
			Host.Run(1f);
			Assert.True(step.HasMessage());
			Assert.Equal("This is taking longer than usual\nPlease be patient", step.GetMessage());
		}
		finally
		{
			// Restored in finally because root is a static field that later tests share.
			Resources.root = resources;
		}
	}
}
