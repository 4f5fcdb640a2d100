/*
 * Records purchases as flags in ValPlayerPrefs under an IAP_ prefix; unlocking stores 1 and saves
 * at once, and any nonzero value counts as owned.
 */
using UnityEngine;

public class IAPManager
{
    public IAPManager()
    {
    }

    public static bool HasIAP(string name)
    {
        return (ValPlayerPrefs.GetInt("IAP_" + name, 0) != 0);
    }

    public static void UnlockIAP(string name)
    {
        ValPlayerPrefs.SetInt("IAP_" + name, 1);
        ValPlayerPrefs.Save();
    }
}
