/*
 * Schedules local progress notifications when the app goes to the background and cancels them all
 * when it returns. Registration waits until both game-variable and collection definitions have
 * loaded, and going to the background before then schedules nothing. For each locked collection
 * close to unlocking, one notification gives the number of rescues still needed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NotificationManager : ItemRescueSingletonBehaviour 
{
    //////////////////////////////////////////////////////////////////
    // Singleton-related Data

    private static NotificationManager _instance = null;


    //////////////////////////////////////////////////////////////////
    // Member data

    private bool canRegisterNotifications = false;

    // A progress notification comes a day after the game went to the background.
    private const int NotificationDelay = 24 * 60 * 60;


    //////////////////////////////////////////////////////////////////
    // Static interface
    
    // Call this function to be sure the object is created
    public static void Init()
    {
        GetManager();
    }
    
    public static NotificationManager GetManager()
    {
        if (!_shuttingDown && (_instance == null))
        {
            // Created on first request through the shared container and cached; while shutting
            // down, the cached value, possibly null, is returned instead.
            _instance = ItemRescueManagers.GetContainer().GetContainerComponent<NotificationManager>();
        }
        
        return _instance;
    }


    private void Awake()
    {
    }

    void Start()
    {
        StartCoroutine(WaitForDefinitions());
    }
    

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            AppBackgrounded();
        }
        else
        {
            AppForegrounded();
        }
    }

    void AppBackgrounded()
    {
        RegisterNotifications();
    }

    void AppForegrounded()
    {
        CancelNotifications();
    }

    private IEnumerator WaitForDefinitions()
    {
        yield return GameVariablesManager.GetManager().WaitForDefinitionsLoadComplete();
        yield return CollectionDataManager.GetManager().WaitForDefinitionsLoadComplete();

        canRegisterNotifications = true;
    }

    private void CancelNotifications()
    {
        LocalNotifications.CancelAll();
    }

    private void RegisterNotifications()
    {
        if (!canRegisterNotifications)
        {
            return;
        }
        
        // Cleared first so repeated backgrounding never leaves duplicate notifications.
        CancelNotifications();

        List<Collection> collections = CollectionDataManager.GetAllCollections();

        // The threshold is 5 when the variable is not defined.
        int minItemCount = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Notification_ProgressionItemRescuesLeftRequiredToFire, 5);

        for (int i = 0; i < collections.Count; ++i)
        {
            Collection collection = collections[i];

            if (!CollectionManager.IsUnlocked(collection))
            {
                int itemCount = CollectionManager.GetTotalItemCount();
                
                // Example: requiredRescues 20 with 17 items rescued leaves 3, below 5, giving
                // "RESCUE 3 MORE PETS TO UNLOCK"; exactly one left uses "PET".
                if (collection.requiredRescues - itemCount < minItemCount)
                {
                    // Worded as the collection's locked cell words it.
                    int itemsNeeded = collection.requiredRescues - itemCount;
                    if (itemsNeeded > 0)
                    {
                        // The collection's list index is the notification id, so each collection
                        // has at most one notification pending.
                        LocalNotifications.Schedule(i, collection.name, "RESCUE " + itemsNeeded + " MORE " + (itemsNeeded == 1 ? "PET" : "PETS") + " TO UNLOCK", NotificationDelay);
                    }
                }
            }
        }
    }

}
