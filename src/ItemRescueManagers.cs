/*
 * Owns a persistent root GameObject that holds singleton manager components, with one child
 * GameObject per component type. GetContainer attaches this class to the root.
 * GetContainerComponent creates a named child holding the requested component on first request,
 * then serves it from a static type-keyed map. RemoveFrameworkComponent destroys that child so the
 * next request builds a new one, and no lookup creates objects once the shared shutdown flag is
 * set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ItemRescueManagers : ItemRescueSingletonBehaviour
{
    private static readonly string ContainerGameObjectName = "ItemRescueManagers";

    private static GameObject _containerGameObject = null;
    /// <summary>
    /// Keyed by exact component type, with one entry per type, kept until removed.
    /// </summary>
    private static Dictionary<Type, MonoBehaviour> _containerComponentsMap = 
        new Dictionary<Type, MonoBehaviour>();
    
    private static ItemRescueManagers _instance = null;

    private ItemRescueManagers() //Constructor
    {
    }

    public static ItemRescueManagers GetContainer()
    {
        if (!_shuttingDown)
        {
            if (_instance == null)
            {
                GameObject containerObject = GetContainerGameObject();
                if (containerObject != null)
                {
                    // The root is located or created first, so this component always sits on the
                    // shared container object.
                    _instance = containerObject.AddComponent<ItemRescueManagers>();
                    if (_instance == null)
                    {
                        Debug.LogError("ItemRescueManagers singleton instance creation failed!");
                    }
                }
            }
        }

        return _instance;
    }

    internal TComponent GetContainerComponent<TComponent>()
        where TComponent : MonoBehaviour
    {
        TComponent component = null;

        if (!_shuttingDown)
        {
            Type typeOfComponentToGet = typeof(TComponent);
            MonoBehaviour cachedComponent = null;

            try
            {
                if (!_containerComponentsMap.TryGetValue(typeOfComponentToGet, out cachedComponent))
                {
                    GameObject containerObject = GetContainerGameObject();

                    string typeName = typeOfComponentToGet.ToString();
                    int periodIndex = typeName.LastIndexOf('.');
                    // Strips a namespace, so "Foo.GameVariablesManager" names the child
                    // "GameVariablesManager"; a name without a period is kept as is.
                    if (periodIndex > -1 && (periodIndex + 1) < typeName.Length)
                    {
                        typeName = typeName.Substring(periodIndex + 1);
                    }

                    GameObject componentContainingGameObject = new GameObject(typeName);
                    component = componentContainingGameObject.AddComponent<TComponent>();
                    // Parenting under the root keeps all managers grouped in one hierarchy.
                    componentContainingGameObject.transform.parent = containerObject.transform;

                    // Keeps the manager alive across scene loads, which the cached map entry
                    // relies on.
                    DontDestroyOnLoad(componentContainingGameObject);

                    // Cached only after creation, so later calls reuse this instance instead of
                    // adding another.
                    _containerComponentsMap.Add(typeOfComponentToGet, component);
                }
                else
                {
                    component = cachedComponent as TComponent;
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("ItemRescueManagers component retrieval/creation failed! Exception: " + ex);
            }
        }

        return component;
    }

    internal void RemoveFrameworkComponent<TComponent>()
        where TComponent : MonoBehaviour
    {
        Type typeOfComponentToRemove = typeof(TComponent);
        MonoBehaviour cachedComponent = null;

        try
        {
            if (_containerComponentsMap != null 
                && _containerComponentsMap.TryGetValue(typeOfComponentToRemove, out cachedComponent))
            {
                // The entry is dropped before the object is destroyed, so a later request builds a
                // fresh component.
                _containerComponentsMap.Remove(typeOfComponentToRemove);
                if (cachedComponent != null)
                {
                    Destroy(cachedComponent.gameObject);
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("ItemRescueManagers component removal failed! Exception: " + ex);
        }
    }

    private static GameObject GetContainerGameObject()
    {
        if (!_shuttingDown)
        {
            if (_containerGameObject == null)
            {
                // Reuses an existing object with this name before creating one.
                _containerGameObject = GameObject.Find(ContainerGameObjectName);
                if (_containerGameObject == null)
                {
                    _containerGameObject = new GameObject(ContainerGameObjectName);
                    // A newly created root persists across scene loads; a root found by name is
                    // used as it is.
                    DontDestroyOnLoad(_containerGameObject);
                }
            }
        }

        return _containerGameObject;
    }
}
