/*
 * Base class for the item rescue singletons. It shares a static shutdown flag and offers a
 * coroutine that reads a JSON definition file from Resources and yields its parsed entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public abstract class ItemRescueSingletonBehaviour : MonoBehaviour
{
    /// <summary>
    /// Shared by every subclass and never reset, so destroying any one of them stops all further
    /// singleton creation.
    /// </summary>
    protected static bool _shuttingDown = false;

    protected ItemRescueSingletonBehaviour() //Constructor
    {
    }

    private void OnDestroy()
    {
        _shuttingDown = true;
    }

    protected IEnumerator LoadDefinitions<T>(string definitionFileKey, long currentDefinitionsTimestamp) where T : new()
    {
        // Reads the bundled default from the Resources path SSFDefaults followed by the key.
        TextAsset definitionAsset = Resources.Load("SSFDefaults/" + definitionFileKey) as TextAsset;

        if (definitionAsset != null)
        {
            List<T> definitionEntries = new List<T>();

            string content = definitionAsset.text;


            try
            {
                // The file must decode to a JSON array, and each element is expected to be an
                // object.
                List<object> definitions = Json.Decode(content) as List<object>;

                if (definitions != null && definitions.Count > 0)
                {
                    foreach (object entry in definitions)
                    {
                        // Elements that fail to deserialize are logged and skipped, so the result
                        // may hold fewer entries than the file.
                        T definitionValue = Json.Deserialize<T>(entry as Dictionary<string, object>);

                        if (definitionValue != null)
                        {
                            definitionEntries.Add(definitionValue);
                        }
                        else
                        {
                            Debug.LogError("Definition parse failed.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, the entries parsed so far are still returned below.
                Debug.LogException(ex);
            }

            Debug.Log("Definitions Load Complete! File Key: " + definitionFileKey);

            yield return new DefinitionFileData<T>(definitionEntries, 0, content); //forcing to not use cached data && not cache it either
        }

        // A missing asset yields only this null, without any DefinitionFileData.
        yield return null;
    }
}
