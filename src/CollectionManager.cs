/*
 * Tracks each player's collection progress as integers in ValPlayerPrefs, behind a static
 * in-memory cache. Each key is a collection or item key plus a suffix. Item counts drive the rest
 * of the state. SetItemCount writes a count, then flags a completion reward when every item in
 * that item's collection is owned. It also records a repeated-rescue milestone when the count
 * matches a threshold from GameVariablesManager. UpdateUnlockStatus unlocks collections based on
 * the total of all item counts and marks them for reveal, and every write raises valuesUpdated so
 * listeners can refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CollectionManager {
	public delegate void ValuesUpdated();
	/// <summary>
	/// Raised after every write through SetPlayerPrefsInt, so a method that writes several keys
	/// raises it once per key.
	/// </summary>
	public static ValuesUpdated valuesUpdated;

	/// <summary>
	/// Holds each key's value after its first read or write; later reads do not go back to
	/// ValPlayerPrefs until ClearCache.
	/// </summary>
	static Dictionary<string, object> cache = new Dictionary<string, object>();
	static int GetPlayerPrefsInt(string key, int defaultValue = 0) {
		if (!cache.ContainsKey(key)) {
			// Values are read as ints and cast back on return, so only ints may be stored under
			// these keys.
			cache[key] = ValPlayerPrefs.GetInt(key, defaultValue);
		}
		return (int)cache[key];
	}

	static void SetPlayerPrefsInt(string key, int value) {
		// Updating the cache together with storage keeps later reads consistent without reloading.
		cache[key] = value;
		ValPlayerPrefs.SetInt(key, value);

		if (valuesUpdated != null) {
			valuesUpdated();
		}
	}

	public static void ClearCache() {
    	cache.Clear();
    }

    public static void Save() {
    	ValPlayerPrefs.Save();
    	// Clearing after saving makes the next read of each key reload it from storage.
    	ClearCache();
    }

    public static void UpdateUnlockStatus() {
		List<Collection> collections = CollectionDataManager.GetAllCollections();
		for (int i = 0; i < collections.Count; i++) {
			Collection collection = collections[i];
			if (!IsUnlocked(collection)) {
				// The total counts every owned copy; for example, item counts 3, 0 and 2 give 5,
				// so a collection needing 5 rescues unlocks.
				if (GetTotalItemCount() >= collection.requiredRescues) {
					Unlock(collection);
				}
			}
		}
	}

	public static void Unlock(Collection collection) {
		if (!IsUnlocked(collection)) {
			SetPlayerPrefsInt(collection.key + "_UNLOCKED", 1);
			// A fresh unlock is flagged so the reveal overlay can show it; the overlay clears the
			// flag.
			SetNeedsReveal(collection, true);
		}
	}

	public static bool IsUnlocked(Collection collection) {
		// Collections needing zero or fewer rescues count as unlocked without any stored flag.
		if (collection.requiredRescues <= 0) {
			return true;
		}
		return GetPlayerPrefsInt(collection.key + "_UNLOCKED", 0) > 0;
	}

	public static void SetNeedsReveal(Collection collection, bool needsReveal) {
		SetPlayerPrefsInt(collection.key + "_NEEDS_REVEAL", (needsReveal ? 1 : 0));
	}

	public static bool ShouldReveal(Collection collection) {
		return GetPlayerPrefsInt(collection.key + "_NEEDS_REVEAL", 0) > 0;
	}

	public static void SetHasCompletionReward(Collection collection) {
		SetPlayerPrefsInt(collection.key + "_HAS_COMPLETION_REWARD", 1);
	}
	/// <summary>
	/// Moves the collection from pending reward to collected, so it still counts as complete.
	/// </summary>
	public static void CompletionRewardCollected(Collection collection) {
		SetPlayerPrefsInt(collection.key + "_HAS_COMPLETION_REWARD", 0);
		SetPlayerPrefsInt(collection.key + "_COMPLETION_REWARD_COLLECTED", 1);
	}
	public static bool HasCompletionReward(Collection collection) {
		return GetPlayerPrefsInt(collection.key + "_HAS_COMPLETION_REWARD", 0) > 0;
	}
	public static bool HasCollectedCompletionReward(Collection collection) {
		return GetPlayerPrefsInt(collection.key + "_COMPLETION_REWARD_COLLECTED", 0) > 0;
	}

	public static void SetRepeatedRescueReward(Item item, int rescues) {
		SetPlayerPrefsInt(item.key + "_REPEATED_RESCUES", rescues);
	}
	public static Dictionary<string, int> GetRepeatedRescueReward(Item item) {
		// The -1 default, and any value of 0 or below, mean no milestone is pending.
		int rescues = GetPlayerPrefsInt(item.key + "_REPEATED_RESCUES", -1);
		if (rescues <= 0) {
			return null;
		}
		else {
			int claimedRescues = GetPlayerPrefsInt(item.key + "_REPEATED_RESCUES_CLAIMED", -1);
			// A milestone that has already been claimed gives nothing until a different count is
			// recorded.
			if (claimedRescues == rescues) {
				return null;
			}
			else {
				IList counts = (IList)GameVariablesManager.GetManager().GetRawValue(GameVariableID.Collection_RepeatedRescue, null);
				IList rewards = item.repeatedRescueReward;
				// Thresholds and rewards are matched by position, so both lists must be the same
				// length.
				if (counts == null || rewards == null || counts.Count != rewards.Count) {
					return null;
				}
				int countIndex = -1;
				for (int i = 0; i < counts.Count; ++i) {
					if ((int)counts[i] == rescues) {
						countIndex = i;
						break;
					}
				}
				if (countIndex == -1) {
					return null;
				}

				// Example: thresholds 10, 25, 50 with rewards 100, 200, 300 and 25 pending rescues
				// return Count 25 and Reward 200.
				Dictionary<string, int> rewardData = new Dictionary<string,int>();
				rewardData["Count"] = (int)counts[countIndex];
				rewardData["Reward"] = (int)rewards[countIndex];
				return rewardData;
			}
		}
	}
	public static void RepeatedRescueRewardClaimed(Item item) {
		// Remembers which milestone was claimed, then clears the pending one so
		// GetRepeatedRescueReward returns null.
		SetPlayerPrefsInt(item.key + "_REPEATED_RESCUES_CLAIMED", GetPlayerPrefsInt(item.key + "_REPEATED_RESCUES", 0));
		SetPlayerPrefsInt(item.key + "_REPEATED_RESCUES", -1);
	}

	public static int GetItemCount(Item item) {
		return GetPlayerPrefsInt(item.key + "_COUNT", 0);
	}

	public static int GetTotalItemCount() {
		List<Item> items = CollectionDataManager.GetAllItems();
		int count = 0;
		for (int i = 0; i < items.Count; ++i) {
			count += GetItemCount(items[i]);
		}
		return count;
	}

	public static int GetCompletedCollectionCount() {
		int numCompleted = 0;
		List<Collection> collections = CollectionDataManager.GetAllCollections();
		foreach (Collection collection in collections) {
			// Counts a collection whether its reward is still waiting or already taken.
			if (HasCompletionReward(collection) || HasCollectedCompletionReward(collection)) {
				numCompleted++;
			}
		}

		return numCompleted;
	}

	public static float GetCompletionPercentage() {
		int numCollected = 0;
		List<Collection> collections = CollectionDataManager.GetAllCollections();
		foreach (Collection collection in collections) {
			if (HasCollectedCompletionReward(collection)) {
				numCollected++;
			}
		}
		
		// With no collections nothing is collected.
		if (collections.Count == 0) {
			return 0f;
		}
		// Only collected rewards count here; for example, 3 of 4 collections collected gives 0.75.
		return (float)numCollected / (float)collections.Count;
	}

	public static int GetItemCountByLowestRarity(RarityType rarityType) {
		int count = 0;

		List<Collection> collections = CollectionDataManager.GetAllCollections();
		foreach (Collection collection in collections) {
			foreach (Item item in collection.items) {
				// Counts items owned at least once, not how many copies of each.
				if (RarityDataManager.GetLowestRarityOfItem(item) == rarityType && GetItemCount(item) > 0) {
					count++;
				}
			}
		}

		return count;
	}
	
	public static void SetItemCount(Item item, int count) {
		SetPlayerPrefsInt(item.key + "_COUNT", count);

		bool completed = true;
		for (int i = 0; i < item.collection.items.Length; ++i) {
			if (GetItemCount(item.collection.items[i]) <= 0) {
				completed = false;
				break;
			}
		}

		// Hidden collections never get a reward, and the flag is set at most once because both the
		// pending and the collected states are checked.
		if (completed && !item.collection.hideInStickerbook && !HasCompletionReward(item.collection) && !HasCollectedCompletionReward(item.collection)) {
			SetHasCompletionReward(item.collection);
		}

		IList counts = (IList)GameVariablesManager.GetManager().GetRawValue(GameVariableID.Collection_RepeatedRescue, null);
		if (counts != null) {
			for (int i = 0; i < counts.Count; ++i) {
				// Only an exact match records a milestone; with thresholds 10, 25, 50, setting
				// count 25 records 25 while 26 records nothing.
				if ((int)counts[i] == count) {
					SetRepeatedRescueReward(item, count);
					break;
				}
			}
		}
	}
}
