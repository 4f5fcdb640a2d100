/*
 * Drives the random pop-ups. After the item definitions load, it loops forever: wait a random
 * delay, reroll random items until the spawn rules accept one, and send it to a random ItemSpawn.
 * The spawn dictionary records the running spawn count at each item's last appearance, and the
 * rules compare that with itemsSpawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSpawnController : MonoBehaviour
{
	public ItemSpawn[] itemSpawns;
	
	private int itemsSpawned = 0;
	/// <summary>
	/// Value is itemsSpawned just after the item's latest spawn.
	/// </summary>
	private Dictionary<Item, int> spawn = new Dictionary<Item, int> ();

	void Start ()
	{
		StartCoroutine (SpawnItem ());
	}
	
	IEnumerator SpawnItem ()
	{
		List<Item> items = CollectionDataManager.GetAllItems ();
		// Polls each frame until the returned list has entries.
		while (items.Count == 0) {
			yield return null;
		}
		
		// Delay bounds in seconds, defaulting to 2 and 6.
		float min = GameVariablesManager.GetManager ().GetValueOrDefault<float> (GameVariableID.MainMenu_MinimumSpawnDelay, 2);
		float max = GameVariablesManager.GetManager ().GetValueOrDefault<float> (GameVariableID.MainMenu_MaximumSpawnDelay, 6);
		
		while (true)
		{
			yield return new WaitForSeconds (UnityEngine.Random.Range (min, max));
			
			float popInDuration = 0.6f;
			float duration = 2f;
			float popOutDuration = 0.6f;

			// The spacing stays below the count of items that may pop, so one of them always can.
			int eligible = items.FindAll (delegate(Item i) { return !i.shouldNotPopup && i.key != "MONEY" && CollectionManager.IsUnlocked (i.collection); }).Count;
			// With 3 eligible items, min(5, 2) gives a spacing of 2.
			int spacing = Mathf.Min (GameVariablesManager.GetManager ().GetValueOrDefault<int> (GameVariableID.MainMenu_NumberOfSpawnsRequiredBeforeShowingSameItemAgain, 5), eligible - 1);

			Item item = null;
			// Keeps rerolling one candidate per frame until no rule rejects it.
			while (item == null ||
			       // find rules to prevent spawning
			       item.shouldNotPopup ||
			       !CollectionManager.IsUnlocked (item.collection) ||
			       (item.key == "HORSE_3" && UnityEngine.Random.Range (0, 100) <= 60) ||
			       (item.key == "MONEY" && (spawn.ContainsKey (item) ? (itemsSpawned - spawn [item]) : itemsSpawned) < GameVariablesManager.GetManager ().GetValueOrDefault<int> (GameVariableID.MainMenu_MoneyBagMinimumItemSpawn, 25)) || 
			       (spawn.ContainsKey (item) && (itemsSpawned - spawn [item]) < spacing))
			{
				// HORSE_3 is rejected on 61 of 100 rolls. Money needs 25 spawns since it last
				// appeared. With spacing 5, an item spawned as the 10th is allowed again once
				// itemsSpawned reaches 15.
				item = items [UnityEngine.Random.Range (0, items.Count)];
				yield return null;
			}
			
			ItemSpawn itemSpawn = itemSpawns [UnityEngine.Random.Range (0, itemSpawns.Length)];
			itemSpawn.Spawn (item, popInDuration, duration, popOutDuration);
			itemsSpawned++;
			spawn [item] = itemsSpawned;
			// Waits the full pop-up length, so only one pop-up runs at a time.
			yield return new WaitForSeconds (popInDuration+duration+popOutDuration);
		}
	}
}
