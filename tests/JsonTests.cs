/*
 * Exercises the game's Json decoder, its Deserialize into typed objects, and a definition load
 * where one bad entry is skipped. Probe derives from the loader singleton only to run the
 * LoadDefinitions coroutine for one step and return what it yields.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class JsonTests
{
	class Probe : ItemRescueSingletonBehaviour
	{
		public DefinitionFileData<Rarity> Load(string key)
		{
			// The test relies on the routine's first yielded value being the parsed file data.
			IEnumerator routine = LoadDefinitions<Rarity>(key, 0);
			routine.MoveNext();
			return (DefinitionFileData<Rarity>)routine.Current;
		}
	}

	[Fact]
	public void DecodeKeepsWholeNumbersAsInts()
	{
		// 5000000000 is above int.MaxValue (2147483647), so it must come back as a long, while 10
		// fits and stays an int.
		List<object> values = (List<object>)Json.Decode("[10, 2.5, 5000000000, true, null, \"x\"]");
		Assert.IsType<int>(values[0]);
		Assert.Equal(2.5, values[1]);
		Assert.IsType<long>(values[2]);
		Assert.Equal(true, values[3]);
		Assert.Null(values[4]);
		Assert.Null(Json.Decode(string.Empty));
	}

	[Fact]
	public void DeserializeFillsEnumsColoursPrivateSettersAndNestedItems()
	{
		GameVariableEntry entry = Json.Deserialize<GameVariableEntry>((Dictionary<string, object>)Json.Decode("{\"ID\": \"Collection_RepeatedRescue\", \"Value\": [10, 100]}"));
		Assert.Equal(GameVariableID.Collection_RepeatedRescue, entry.ID);
		Assert.Equal(100, (int)((IList)entry.Value)[1]);

		Collection collection = Json.Deserialize<Collection>((Dictionary<string, object>)Json.Decode("{\"key\": \"C\", \"tile\": \"Winter\", \"color\": \"#FF800040\", \"items\": [{\"key\": \"A\", \"repeatedRescueReward\": [5]}]}"));
		Assert.Equal(MatchItemType.Winter, collection.tile);
		// Hex pairs divided by 255: 0x80 is 128 and 0x40 is 64. The two colours are compared
		// through ToString.
		Assert.Equal(new Color(1f, 128 / 255f, 0f, 64 / 255f).ToString(), collection.color.ToString());
		// Each nested item is given a back reference to the collection that contains it.
		Assert.Same(collection, collection.items[0].collection);
		Assert.Equal(new int[] { 5 }, collection.items[0].repeatedRescueReward);
	}

	[Fact]
	public void AFailingDefinitionEntryIsSkippedAndTheRestLoad()
	{
		Session.Boot();
		string resources = Resources.root;
		// A folder with a unique name keeps this file apart from other runs.
		Resources.root = Path.Combine(Path.GetTempPath(), "JsonTests-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(Resources.root, "SSFDefaults"));
		// The B entry is expected to fail to parse, so only A and C load, which puts C at index 1
		// with its max of 2.5.
		File.WriteAllText(Path.Combine(Resources.root, "SSFDefaults", "Probe.json"), "[{\"itemID\": \"A\", \"rarity\": \"Common\"}, {\"itemID\": \"B\", \"rarity\": \"Legendary\"}, {\"itemID\": \"C\", \"max\": 2.5}]");
		try
		{
			DefinitionFileData<Rarity> data = new GameObject("Probe").AddComponent<Probe>().Load("Probe");
			Assert.Equal(new string[] { "A", "C" }, new List<Rarity>(data.Entries).ConvertAll(delegate(Rarity r) { return r.itemID; }));
			Assert.Equal(2.5f, data.Entries[1].max);
			Assert.Contains("Definition parse failed.", Host.errors);
		}
		finally
		{
			Resources.root = resources;
		}
	}
}
