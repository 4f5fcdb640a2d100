/*
 * Loads game variable definitions, each an ID with a raw value, into a static map and answers
 * typed lookups against it. LoadDefinitions runs the load coroutine on the singleton taken from
 * the ItemRescueManagers container. A successful load replaces the whole map, records the
 * timestamp and sets GameVariablesLoaded, which WaitForDefinitionsLoadComplete polls each frame.
 * Lookups work before any load and fall back to the caller's default when the map or the ID is
 * missing.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class GameVariableEntry
{
    public GameVariableEntry()
    {
    }

    public GameVariableID ID { get; private set; }
    public object Value { get; private set; }
}

public class GameVariablesManager : ItemRescueSingletonBehaviour
{
    private static readonly string GameVariableDefinitionsFileKey = "GameVariableDefinitions";

    /// <summary>
    /// Static, so it outlives and is shared beyond any one component instance.
    /// </summary>
    private static Dictionary<GameVariableID, object> _gameVariableMap = null;

    private long _currentDefinitionsTimestamp;

    private static GameVariablesManager _instance = null;

    private GameVariablesManager() //Constructor
    {
    }

    public bool GameVariablesLoaded { get; private set; }

    public static void Init()
    {
        //For easily creating the Singleton GameObject
        GetManager();
    }

    public long LastTimeStamp
    {
        get { return this._currentDefinitionsTimestamp; }
        private set {}
    }

    public static GameVariablesManager GetManager()
    {
        if (!_shuttingDown)
        {
            if (_instance == null)
            {
                // Later calls return the cached instance; once shutdown has begun no new instance
                // is fetched, and null may be returned.
                _instance = ItemRescueManagers.GetContainer().GetContainerComponent<GameVariablesManager>();
            }
        }

        return _instance;
    }

    public static IEnumerator LoadDefinitions()
    {
        yield return GetManager().StartCoroutine(GetManager().LoadGameVariableDefinitions());
    }

    private IEnumerator LoadGameVariableDefinitions()
    {
        //ignore local timestamp due to unkonwn system clocks on devices
        if (_gameVariableMap == null || (_gameVariableMap.Count == 0))
        {
            // With no variables loaded, the timestamp is reset to -1 before the request.
            this._currentDefinitionsTimestamp = -1;
        }

        var gameVariableLoaderRoutine = TTCommon.StartSGFCoroutine<DefinitionFileData<GameVariableEntry>>(this.LoadDefinitions<GameVariableEntry>(GameVariableDefinitionsFileKey, this._currentDefinitionsTimestamp));
        yield return gameVariableLoaderRoutine.WaitForCompletion();

        try
        {
            var gameVariableDefintionsData = gameVariableLoaderRoutine.Result;

            if (gameVariableDefintionsData != null)
            {
                if (gameVariableDefintionsData.Entries != null && gameVariableDefintionsData.Entries.Count > 0)
                {
                    // ToDictionary throws on a repeated ID; the catch below logs it and the
                    // previous map stays in place.
                    _gameVariableMap = gameVariableDefintionsData.Entries.ToDictionary(k => k.ID, v => v.Value);
                    this._currentDefinitionsTimestamp = gameVariableDefintionsData.UpdateTimestamp;

                    this.GameVariablesLoaded = true;

                    Debug.Log("GameVariableDefinitions Load Complete! Game Variables: " + _gameVariableMap.Count);
                }
                else
                {
                    // An empty or missing entry list leaves the old map and the loaded flag
                    // unchanged.
                    Debug.LogError("Game variable definitions load failed. JSON parse returned no results. Data: " + gameVariableDefintionsData.RawData);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Game variable definitions download failed! Exception: " + ex);
        }
    }

    public Coroutine WaitForDefinitionsLoadComplete()
    {
        return this.StartCoroutine(this.InternalWaitForDefinitionsLoadComplete());
    }

    private IEnumerator InternalWaitForDefinitionsLoadComplete()
    {
        // Checks once per frame; if no load ever succeeds, this keeps waiting.
        while (!this.GameVariablesLoaded)
        {
            yield return null;
        }
    }

    public object GetRawValue(GameVariableID id, object defaultValue)
    {
        object value = defaultValue;

        if (_gameVariableMap != null)
        {
            if (!_gameVariableMap.TryGetValue(id, out value))
            {
                // TryGetValue sets its out value to null on a miss, so the default has to be put
                // back.
                value = defaultValue;
            }
        }

        return value;
    }

    public T GetValueOrDefault<T>(GameVariableID id)
    {
        return GetValueOrDefault<T>(id, default(T));
    }

    public T GetValueOrDefault<T>(GameVariableID id, T defaultValue)
    {
        T value = defaultValue;

        try
        {
            object rawValue = null;

            if (_gameVariableMap != null)
            {
                if (_gameVariableMap.TryGetValue(id, out rawValue))
                {
                    // Unwraps nullable types so that, for example, int? is converted as int.
                    Type typeToConvertTo = System.Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                    if (typeToConvertTo.IsEnum)
                    {
                        // Enums are first converted to their underlying integer type; for example,
                        // a stored long 2 becomes int 2 before the cast to the enum.
                        value = (T)Convert.ChangeType(rawValue, Enum.GetUnderlyingType(typeToConvertTo));
                    }
                    else
                    {
                        // Convertible values, such as a stored string "5" requested as int, become
                        // 5; other values must already be of type T.
                        if (rawValue is IConvertible)
                        {
                            value = (T)Convert.ChangeType(rawValue, typeToConvertTo);
                        }
                        else
                        {
                            value = (T)rawValue;
                        }
                    }
                }
            }
        }
        catch
        {
            // Any failed conversion or cast returns the caller's default instead of throwing.
            value = defaultValue;
        }

        return value;
    }
}
