/*
 * Loads tutorial steps through a loader coroutine and merges them by id into a static list, whose
 * first entry TutorialManager treats as a new player's step. GetManager fetches the component from
 * the ItemRescueManagers container and caches it, and LoadDefinitions runs LoadTutorialDefinitions
 * on it and yields until that ends. A load that returns entries stores their timestamp for the
 * next request and sets TutorialsDataLoaded, which WaitForDefinitionsLoadComplete polls once a
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialDefinition
{
    public string id;
}

/// <summary>
/// Loads the first-run tutorial's steps, in order, from the bundled TutorialDefinitions file.
/// </summary>
public class TutorialDataManager : ItemRescueSingletonBehaviour
{
    private static readonly string TutorialDefinitionsFileKey = "TutorialDefinitions";

    private static List<TutorialDefinition> tutorials = new List<TutorialDefinition>();

    /// <summary>
    /// The timestamp of the last load that returned entries, sent back to the loader on the next
    /// request.
    /// </summary>
    private long _currentDefinitionsTimestamp;

    private static TutorialDataManager _instance;

    private TutorialDataManager()
    {
    }

    public bool TutorialsDataLoaded { get; private set; }

    public static void Init()
    {
        GetManager();
    }

    public static TutorialDataManager GetManager()
    {
        if (!_shuttingDown && _instance == null)
        {
            _instance = ItemRescueManagers.GetContainer().GetContainerComponent<TutorialDataManager>();
        }
        return _instance;
    }

    public static IEnumerator LoadDefinitions()
    {
        yield return GetManager().StartCoroutine(GetManager().LoadTutorialDefinitions());
    }

    private IEnumerator LoadTutorialDefinitions()
    {
        if (tutorials.Count == 0)
        {
            // The field starts at 0, so while nothing has been merged the loader is sent -1
            // instead.
            _currentDefinitionsTimestamp = -1;
        }

        // The wrapper's Result is the last DefinitionFileData the loader yielded, or null if it
        // yielded none.
        var tutorialLoaderRoutine = TTCommon.StartSGFCoroutine<DefinitionFileData<TutorialDefinition>>(this.LoadDefinitions<TutorialDefinition>(TutorialDefinitionsFileKey, _currentDefinitionsTimestamp));
        yield return tutorialLoaderRoutine.WaitForCompletion();

        try
        {
            var tutorialDefinitionsData = tutorialLoaderRoutine.Result;
            // On a null result nothing changes, so a WaitForDefinitionsLoadComplete waiter keeps
            // waiting until a later load returns entries.
            if (tutorialDefinitionsData != null)
            {
                if (tutorialDefinitionsData.Entries != null && tutorialDefinitionsData.Entries.Count > 0)
                {
                    // A step already present is replaced in place, so a later load updates it.
                    foreach (TutorialDefinition tutorial in tutorialDefinitionsData.Entries)
                    {
                        int index = tutorials.FindIndex(delegate(TutorialDefinition t) { return t.id == tutorial.id; });
                        if (index >= 0)
                        {
                            tutorials[index] = tutorial;
                        }
                        else
                        {
                            tutorials.Add(tutorial);
                        }
                    }
                    _currentDefinitionsTimestamp = tutorialDefinitionsData.UpdateTimestamp;
                    TutorialsDataLoaded = true;

                    // The count is the merged total: with 10 steps held, a file of 3 whose 2 ids
                    // already exist logs 11.
                    Debug.Log("TutorialDefinitions Load Complete! Entries Processed: " + tutorials.Count);
                }
                else
                {
                    Debug.LogError("Tutorial definitions load failed. JSON parse returned no results. Data: " + tutorialDefinitionsData.RawData);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Tutorial definitions download failed! Exception: " + e);
        }
    }

    public Coroutine WaitForDefinitionsLoadComplete()
    {
        return StartCoroutine(InternalWaitForDefinitionsLoadComplete());
    }

    private IEnumerator InternalWaitForDefinitionsLoadComplete()
    {
        while (!TutorialsDataLoaded)
            yield return null;
    }

    public static List<TutorialDefinition> GetAllTutorials()
    {
        return tutorials;
    }
}
