/*
 * Loads rarity definitions into static lists and uses them to pick a weighted random reward item
 * for a bush. LoadDefinitions runs a coroutine on the container's manager that waits for the
 * definition file, replaces entries whose id is already loaded, files each entry into one bucket
 * per RarityType flag, then stores the file timestamp and sets RarityDataLoaded. GetRandomItem
 * first checks two click-score counters kept in ValPlayerPrefs for the MYSTERY and MONEY items,
 * and otherwise calls RandomRarityFromCost. The lookup methods read the same static buckets, so
 * they see data only after a load has run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class RarityDataManager : ItemRescueSingletonBehaviour
{
    /// <summary>
    /// File key handed to LoadDefinitions&lt;Rarity&gt; when the rarity definition file is
    /// requested.
    /// </summary>
    private static readonly string RarityDefinitionsFileKey = "RarityDefinitions";
    /// <summary>
    /// Buckets keyed by a single RarityType flag. An entry with several flags sits in several
    /// buckets, and a bucket exists only once some entry has carried its flag.
    /// </summary>
    private static Dictionary<RarityType, List<Rarity>> _rarityMap = new Dictionary<RarityType, List<Rarity>>();
    /// <summary>
    /// Holds each loaded entry once, kept unique by id across reloads; the weighted draw walks it
    /// in this order.
    /// </summary>
    private static List<Rarity> _allRarity = new List<Rarity>();
    /// <summary>
    /// Sent with each definitions request. It is -1 while no buckets exist, otherwise the
    /// UpdateTimestamp of the last file that yielded entries.
    /// </summary>
    private long _currentDefinitionsTimestamp;
    private static RarityDataManager _instance;
    public bool RarityDataLoaded { get; private set; }
    /// <summary>
    /// The setter is empty, so only LoadRarityDefinitions changes the value read here.
    /// </summary>
    public long LastTimeStamp
    {
        get { return _currentDefinitionsTimestamp; }
        private set { }
    }

    private RarityDataManager()
    {
    }

    /// <summary>
    /// Only forces the lookup in GetManager so the instance gets cached; the result is discarded.
    /// </summary>
    public static void Init()
    {
        GetManager();
    }

    /// <summary>
    /// Once _shuttingDown is set, no lookup is made and the cached instance, possibly null, is
    /// returned. Otherwise the first call fetches the component from the container and later calls
    /// reuse it.
    /// </summary>
    public static RarityDataManager GetManager()
    {
        if (!_shuttingDown)
        {
            if (_instance == null)
            {
                _instance = ItemRescueManagers.GetContainer().GetContainerComponent<RarityDataManager>();
            }
        }

        return _instance;
    }

    /// <summary>
    /// Yielding on this inside another coroutine suspends that caller until LoadRarityDefinitions
    /// has finished, whether or not it succeeded.
    /// </summary>
    public static IEnumerator LoadDefinitions()
    {
        yield return GetManager().StartCoroutine(GetManager().LoadRarityDefinitions());
    }

    private IEnumerator LoadRarityDefinitions()
    {
        // With no buckets loaded, the request carries -1 rather than a timestamp left from an
        // earlier file.
        if (_rarityMap == null || _rarityMap.Count == 0)
        {
            _currentDefinitionsTimestamp = -1;
        }
        SGFCoroutine<DefinitionFileData<Rarity>> rarityLoaderRoutine = TTCommon.StartSGFCoroutine<DefinitionFileData<Rarity>>(LoadDefinitions<Rarity>(RarityDefinitionsFileKey, _currentDefinitionsTimestamp));
        yield return rarityLoaderRoutine.WaitForCompletion();    // Wait for the download.
        try
        {
            // A null result ends the load silently: nothing is logged and RarityDataLoaded keeps
            // its previous value.
            DefinitionFileData<Rarity> rarityDefintionsData = rarityLoaderRoutine.Result;
            if (rarityDefintionsData != null)
            {
                if (rarityDefintionsData.Entries != null && rarityDefintionsData.Entries.Count > 0)
                {
                    foreach (Rarity rarityEntry in rarityDefintionsData.Entries)
                    {
                        // An entry already loaded under the same id is replaced, in the flat list
                        // and in every bucket.
                        Rarity loaded = _allRarity.Find(delegate(Rarity r) { return r.id == rarityEntry.id; });
                        if (loaded != null)
                        {
                            _allRarity.Remove(loaded);
                            foreach (List<Rarity> bucket in _rarityMap.Values)
                            {
                                bucket.Remove(loaded);
                            }
                        }

                        // Add to the "all" list
                        _allRarity.Add(rarityEntry);

                        // Add to each specific rarity type's bucket
                        foreach (RarityType curRarityType in System.Enum.GetValues(typeof(RarityType)))
                        {
                            // Skip the Null entry, it could result in duplicate items towards the bottom
                            if (curRarityType == RarityType.Null)
                            {
                                continue;
                            }

                            // Should we add this Item to the current rarity bucket?
                            if ((rarityEntry.rarity & curRarityType) == curRarityType)
                            {
                                // Does the bucket exist yet?
                                if (_rarityMap.ContainsKey(curRarityType))
                                {
                                    // An entry joins every bucket whose flag bits are all set in
                                    // its rarity, so an entry flagged Common and Rare goes into
                                    // both the Common and the Rare bucket.
                                    _rarityMap[curRarityType].Add(rarityEntry);
                                }
                                else
                                {
                                    // The first entry carrying a flag creates that flag's bucket.
                                    _rarityMap.Add(curRarityType, new List<Rarity>() {rarityEntry});
                                }
                            }
                        }
                    }
                    // The timestamp and the loaded flag change only when the file had at least one
                    // entry, so an empty file leaves WaitForDefinitionsLoadComplete waiting on a
                    // first load.
                    _currentDefinitionsTimestamp = rarityDefintionsData.UpdateTimestamp;
                    RarityDataLoaded = true;

                    Debug.Log("RarityDefinitions Load Complete! Rarity Items Processed: " + _rarityMap.Count);
                }
                else
                {
                    Debug.LogError("Rarity definitions load failed. JSON parse returned no results. Data: " + rarityDefintionsData.RawData);
                }
            }
        }
        catch (System.Exception e)
        {
            // Any exception is logged and the coroutine ends normally. Entries processed before it
            // stay in both lists, and neither the timestamp nor RarityDataLoaded is updated.
            Debug.LogError("Rarity definitions download failed! Exception: " + e);
        }
    }

    /// <summary>
    /// Returns a Coroutine to yield on that checks RarityDataLoaded once per frame and keeps
    /// running until some load sets it.
    /// </summary>
    public Coroutine WaitForDefinitionsLoadComplete()
    {
        return StartCoroutine(InternalWaitForDefinitionsLoadComplete());
    }

    private IEnumerator InternalWaitForDefinitionsLoadComplete()
    {
        while (!RarityDataLoaded)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Picks one definition at random, weighted by its tier flags and the bush type's tier
    /// percentages. An entry is dropped first when its item is not found, shares a collection tile
    /// with an excluded item, or belongs to a locked collection. bush must be non-null. Returns
    /// null when the remaining weights sum to zero or less.
    /// </summary>
    public static Rarity RandomRarityFromCost(Bush bush, List<Item> exclusionList = null)
    {
        // Don't modify the actual _allRarity list
        ReadOnlyCollection<Rarity> availableRarity = new ReadOnlyCollection<Rarity>(_allRarity);

        // Form a list of Item Tiles we have already rescued. No tile duplicates is an easy way to prevent rescuing multiple variants of
        // an animal in quick succession.
        List<MatchItemType> tileTypeExclusionList = new List<MatchItemType>();
        // Entries that pass both the tile filter and the unlock check.
        List<Rarity> unlockedExcludedRarities = new List<Rarity>();

        if (exclusionList != null)
        {
            foreach (Item rescuedItem in exclusionList)
            {
                // Each tile is recorded once, however many excluded items share it.
                if (!tileTypeExclusionList.Contains(rescuedItem.collection.tile))
                {
                    tileTypeExclusionList.Add(rescuedItem.collection.tile);
                }
            }
        }

        // Take the list of available Rarity, and only include items we can actually rescue without duplicating. Also, don't
        // allow any items that the player has not unlocked yet.
        foreach (Rarity rarity in availableRarity)
        {
            // LookupItem scans the whole item list for each entry, so this loop costs entries
            // times items.
            Item item = LookupItem(rarity.itemID);
            if (item != null)
            {
                if (!tileTypeExclusionList.Contains(item.collection.tile) && CollectionManager.IsUnlocked(item.collection))
                {
                    unlockedExcludedRarities.Add(rarity);
                }
            }
        }

        // Both weighting passes below read only the filtered entries.
        availableRarity = new ReadOnlyCollection<Rarity>(unlockedExcludedRarities);

        float totalPool = 0.0f;

        //Calculate total Pool
        float commonPercentage = 100;
        float uncommonPercentage = 0;
        float rarePercentage = 0;
        float artifactPercentage = 0;

        // Each percentage comes from a game variable, with the literal as fallback. Small uses the
        // FreeBush set (100/0/0/0) while coins are below Bush_SmallPriceCeiling, else SmallBush
        // (60/40/0/0). Medium uses 0/60/40/0. Large uses GoldenBush (0/0/40/60) once
        // GoldBushPurchased is at least 1, else 0/0/60/40. Any other type keeps 100/0/0/0.
        switch (bush.bushType)
        {
            case Bush.BushType.Small:
                // With 10 coins and the default ceiling of 15 the test is true and the FreeBush
                // set applies; with exactly 15 coins the SmallBush set does.
                if (CoinManager.GetTotal() < GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_SmallPriceCeiling, 15))
                {
                    commonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_FreeBushCommonModifier, 100f);
                    uncommonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_FreeBushUncommonModifier, 0f);
                    rarePercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_FreeBushRareModifier, 0f);
                    artifactPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_FreeBushArtifactModifier, 0f);
                }
                else
                {
                    commonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_SmallBushCommonModifier, 60f);
                    uncommonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_SmallBushUncommonModifier, 40f);
                    rarePercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_SmallBushRareModifier, 0f);
                    artifactPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_SmallBushArtifactModifier, 0f);
                }
                break;
            case Bush.BushType.Medium:
                commonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_MediumBushCommonModifier, 0f);
                uncommonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_MediumBushUncommonModifier, 60f);
                rarePercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_MediumBushRareModifier, 40f);
                artifactPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_MediumBushArtifactModifier, 0f);
                break;
            case Bush.BushType.Large:
                if (ValPlayerPrefs.GetInt("GoldBushPurchased") >= 1)
                {
                    commonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_GoldenBushCommonModifier, 0f);
                    uncommonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_GoldenBushUncommonModifier, 0f);
                    rarePercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_GoldenBushRareModifier, 40f);
                    artifactPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_GoldenBushArtifactModifier, 60f);
                }
                else
                {
                    commonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_LargeBushCommonModifier, 0f);
                    uncommonPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_LargeBushUncommonModifier, 0f);
                    rarePercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_LargeBushRareModifier, 60f);
                    artifactPercentage = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Rarity_LargeBushArtifactModifier, 40f);
                }
                break;
        }

        // First pass sums every entry's weight: if entry A gives 3 and entry B gives 1, totalPool
        // is 4.
        foreach (Rarity rarity in availableRarity)
        {
            float poolAmmount = 0.0f;
            // An entry with several tier flags is weighted once for each of them.
            if ((rarity.rarity & RarityType.Common) == RarityType.Common)
            {
                poolAmmount += rarity.PoolRange(commonPercentage);
            }
            if ((rarity.rarity & RarityType.Uncommon) == RarityType.Uncommon)
            {
                poolAmmount += rarity.PoolRange(uncommonPercentage);
            }
            if ((rarity.rarity & RarityType.Rare) == RarityType.Rare)
            {
                poolAmmount += rarity.PoolRange(rarePercentage);
            }
            if ((rarity.rarity & RarityType.Artifact) == RarityType.Artifact)
            {
                poolAmmount += rarity.PoolRange(artifactPercentage);
            }
            totalPool += poolAmmount;
        }

        // Reached when filtering left no entries or every weight came out zero or below.
        if (totalPool <= 0.0f)
        {
            Debug.LogWarning("No tables were found matching this critera. Ending prematurely.");
            return null;
        }

        //Get the result
        float randomValue = Random.Range(0.0f, totalPool);

        //Which item does this random value relate to? Just iterate through tables and check!
        float tableMin = 0.0f;
        // The second pass recomputes each weight exactly as the first did and in the same order,
        // so its running total retraces totalPool. A change to the weighting must be made in both
        // passes.
        foreach (Rarity rarity in availableRarity)
        {
            float poolAmmount = 0.0f;
            if ((rarity.rarity & RarityType.Common) == RarityType.Common)
            {
                poolAmmount += rarity.PoolRange(commonPercentage);
            }
            if ((rarity.rarity & RarityType.Uncommon) == RarityType.Uncommon)
            {
                poolAmmount += rarity.PoolRange(uncommonPercentage);
            }
            if ((rarity.rarity & RarityType.Rare) == RarityType.Rare)
            {
                poolAmmount += rarity.PoolRange(rarePercentage);
            }
            if ((rarity.rarity & RarityType.Artifact) == RarityType.Artifact)
            {
                poolAmmount += rarity.PoolRange(artifactPercentage);
            }

            // With weights A=3 and B=1, a randomValue of 2.5 is below 0+3 and returns A. A value
            // of 3.2 is not, so tableMin becomes 3 and 3.2 < 3+1 returns B. An entry of weight
            // zero never passes this test.
            if (randomValue < tableMin + poolAmmount)
            {
                return rarity;
            }
            tableMin += poolAmmount;
        }
        Debug.LogWarning("Rarity list was empty, or did not contain a result for the random value.");
        return null;
    }

    /// <summary>
    /// Returns MYSTERY when its stored click score has reached its threshold, else MONEY under the
    /// same test, else a weighted draw with both excluded. The returned Item's rarity field is set
    /// on the shared object LookupItem found. Returns null when the draw fails.
    /// </summary>
    public static Item GetRandomItem(Bush bush, List<Item> exclusionList = null)
    {
        // This will be the list we use for exclusion if Money and Mystery have bucket counters
        List<Item> tempItemExclusionList = new List<Item>();

        // Make a duplicate of the item exclusion list
        if (exclusionList != null)
        {
            foreach (Item exclusionItem in exclusionList)
            {
                tempItemExclusionList.Add(exclusionItem);
            }
        }

        Rarity rarity = null;

        // Check to see if Mystery item bucket emptied first
        Item mysteryItem = LookupItem("MYSTERY");
        Item moneyItem = LookupItem("MONEY");

        // With no stored score a player starts at 125 against a threshold of 250 by default, so
        // nothing triggers until the score reaches 250. Mystery is checked first and wins when
        // both counters are full.
        if (ValPlayerPrefs.GetInt("BushClickScoreSinceLastMystery",
                GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Rarity_MysteryInitialBucketAmount, 125)) >= GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Rarity_MysteryBushClickThreshold, 250) && mysteryItem != null)
        {
            ValPlayerPrefs.SetInt("BushClickScoreSinceLastMystery", 0); // Reset the bucket
            // The rarity is built here rather than taken from the definitions, so MYSTERY needs no
            // loaded entry.
            mysteryItem.rarity = new Rarity {itemID = mysteryItem.key, max = 1000f};
            return mysteryItem;
        }
        else if (ValPlayerPrefs.GetInt("BushClickScoreSinceLastMoney",
                     GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Rarity_MoneyInitialBucketAmount, 20)) >= GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Rarity_MoneyBushClickThreshold, 150) && moneyItem != null)
        {
            // Same scheme as mystery, with defaults of 20 initial and 150 threshold; only this
            // counter is reset.
            ValPlayerPrefs.SetInt("BushClickScoreSinceLastMoney", 0); // Reset the bucket
            moneyItem.rarity = new Rarity {itemID = moneyItem.key, max = 1000f};
            return moneyItem;
        }
        else
        {
            // Exclusion in RandomRarityFromCost works by collection tile, so this also removes
            // every item sharing a tile with MYSTERY or MONEY.
            if (!tempItemExclusionList.Contains(mysteryItem) && mysteryItem != null)
            {
                tempItemExclusionList.Add(mysteryItem);
            }

            if (!tempItemExclusionList.Contains(moneyItem) && moneyItem != null)
            {
                tempItemExclusionList.Add(moneyItem);
            }

            rarity = RandomRarityFromCost(bush, tempItemExclusionList);

            if (rarity != null)
            {
                // RandomRarityFromCost keeps only entries whose LookupItem succeeded.
                Item item = LookupItem(rarity.itemID);
                item.rarity = rarity;
                return item;
            }
        }

        return null;
    }

    public static ReadOnlyCollection<Rarity> GetListOfRarity(RarityType rarity)
    {
        return GetListOfRarity((int) rarity);
    }

    /// <summary>
    /// Combines the buckets of every RarityType whose bits are all set in rarityMask. An entry in
    /// several selected buckets is listed once per bucket, so with mask Common|Rare an entry
    /// flagged both appears twice. Returns null, not an empty collection, when nothing matches.
    /// </summary>
    public static ReadOnlyCollection<Rarity> GetListOfRarity(int rarityMask)
    {
        List<Rarity> list = new List<Rarity>();
        foreach (RarityType type in System.Enum.GetValues(typeof(RarityType)))
        {
            // Skip the Null entry, it could result in duplicate items towards the bottom
            if (type == RarityType.Null)
            {
                continue;
            }

            // Is this RarityType in the passed in bitmask?
            if ((rarityMask & (int) type) == (int) type)
            {
                // A flag that no loaded entry carried has no bucket and adds nothing.
                if (_rarityMap.ContainsKey(type))
                {
                    list.AddRange(_rarityMap[type]);
                }
            }
        }

        if (list.Count > 0)
        {
            return new ReadOnlyCollection<Rarity>(list);
        }
        else
        {
            Debug.LogError("Empty List of Rarity for type: " + rarityMask);
            return null;
        }
    }

    /// <summary>
    /// Returns the first entry whose itemID equals item.key, searching bucket by bucket. Reloads
    /// keep one entry per id, so any bucket gives the same object. An entry with no tier flags sits
    /// in no bucket and is not found here.
    /// </summary>
    public static Rarity GetRarityOfItem(Item item)
    {
        if (item != null)
        {
            foreach (KeyValuePair<RarityType, List<Rarity>> kvp in _rarityMap)
            {
                foreach (Rarity rarity in kvp.Value)
                {
                    if (rarity.itemID == item.key)
                    {
                        return rarity;
                    }
                }
            }
        }
        return null;
    }

    // Return the lowest rarity the item is in
    public static RarityType GetLowestRarityOfItem(Item item)
    {
        Rarity rarity = GetRarityOfItem(item);
        if (rarity != null)
        {
            foreach (RarityType type in System.Enum.GetValues(typeof(RarityType)))
            {
                // Skip the Null entry, it could result in duplicate items towards the bottom
                if (type == RarityType.Null)
                {
                    continue;
                }

                if ((rarity.rarity & type) == type)
                {
                    return type;
                }
            }
        }
        return RarityType.Null;
    }

    /// <summary>
    /// Linear search with an exact, case-sensitive key comparison; the first match wins, and null
    /// means no item has that key.
    /// </summary>
    public static Item LookupItem(string itemID)
    {
        List<Item> items = CollectionDataManager.GetAllItems();
        foreach (Item item in items)
        {
            if (item.key == itemID)
            {
                return item;
            }
        }
        return null;
    }
}
