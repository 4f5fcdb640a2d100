/*
 * A singleton component that loads collection definitions through the definition loader. It keeps
 * them, with a flat list of all their items, in static lists. Each load sends the timestamp of the
 * last successful load, or -1 when nothing is held. Returned entries are merged by key. Callers
 * can wait for the first successful load through WaitForDefinitionsLoadComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectionDataManager : ItemRescueSingletonBehaviour
{
    private static readonly string CollectionsDefinitionsFileKey;
    public bool CollectionsDataLoaded { get; private set; }
    public long LastTimeStamp
    {
        get
        {
            return _currentDefinitionsTimestamp;
        }
        private set
        {

        }
    }

    private long _currentDefinitionsTimestamp;

    private static List<Collection> collections;
    private static List<Item> items;

    #region INSTANCE MANAGEMENT

    static CollectionDataManager()
    {
        CollectionsDefinitionsFileKey = "CollectionsDefinitions";

        collections = new List<Collection>();
        items = new List<Item>();
    }

    private CollectionDataManager()
    {
    }
    private static CollectionDataManager _instance;

    public static void Init()
    {
        GetManager();
    }

    /// <summary>
    /// The instance is fetched from the manager container on first call. During shutdown, whatever
    /// instance is already held is returned, which may be null.
    /// </summary>
    public static CollectionDataManager GetManager()
    {
        if (!_shuttingDown && _instance == null)
        {
            _instance = ItemRescueManagers.GetContainer().GetContainerComponent<CollectionDataManager>();
        }
        return _instance;
    }

    #endregion INSTANCE MANAGEMENT

    public static IEnumerator LoadDefinitions()
    {
        yield return GetManager().StartCoroutine(GetManager().LoadCollectionsDefinitions());
    }

    private IEnumerator LoadCollectionsDefinitions()
    {
        // With nothing held, the timestamp is reset to -1 before the request.
        if (collections == null || collections.Count == 0)
            _currentDefinitionsTimestamp = -1L;

        var collectionsLoaderRoutine = TTCommon.StartSGFCoroutine<DefinitionFileData<Collection>>(this.LoadDefinitions<Collection>(CollectionsDefinitionsFileKey, _currentDefinitionsTimestamp));
        yield return collectionsLoaderRoutine.WaitForCompletion();

        // Exceptions while merging are logged, not rethrown, so the caller's coroutine still
        // finishes.
        try
        {
            var collectionsDefintionsData = collectionsLoaderRoutine.Result;
            if (collectionsDefintionsData != null)
            {
                if (collectionsDefintionsData.Entries != null && collectionsDefintionsData.Entries.Count > 0)
                {
                    foreach (var collection in collectionsDefintionsData.Entries)
                    {
                        // A collection already present is replaced in place, with its items, so a
                        // later load updates it.
                        int index = collections.FindIndex(delegate(Collection c) { return c.key == collection.key; });
                        if (index >= 0)
                        {
                            // The old collection's items are removed by reference before its slot
                            // is replaced, so no stale items stay in the flat list.
                            items.RemoveAll(delegate(Item item) { return item.collection == collections[index]; });
                            collections[index] = collection;
                        }
                        else
                        {
                            collections.Add(collection);
                        }
                        if (collection.items != null)
                            items.AddRange(collection.items);
                    }
                    // The timestamp and loaded flag change only when at least one entry arrives.
                    // An empty result logs an error and leaves both as they were.
                    _currentDefinitionsTimestamp = collectionsDefintionsData.UpdateTimestamp;
                    CollectionsDataLoaded = true;

                    Debug.Log("CollectionsDefinitions Load Complete! Entries Processed: " + collections.Count);
                }
                else
                {
                    Debug.LogError("Collections definitions load failed. JSON parse returned no results. Data: " + collectionsDefintionsData.RawData);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Collections definitions download failed! Exception: " + e);
        }
    }

    public Coroutine WaitForDefinitionsLoadComplete()
    {
        return StartCoroutine(InternalWaitForDefinitionsLoadComplete());
    }

    private IEnumerator InternalWaitForDefinitionsLoadComplete()
    {
        // Checks once per frame. It never ends if no load succeeds.
        while (!CollectionsDataLoaded)
            yield return null;
    }

    public static List<Collection> GetAllCollections()
    {
        // Returns the live static list, so later loads change what callers already hold.
        return collections;
    }

    public static List<Item> GetAllItems()
    {
        return items;
    }
}
