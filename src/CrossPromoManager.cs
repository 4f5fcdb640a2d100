/*
 * Opens the shared more-apps shelf, ignoring the entry name, and always reports success.
 */
using UnityEngine;

public static class CrossPromoManager
{
	public static bool ShowCatalog(string entryName)
	{
		TTCommon.Instance.ShowAppShelf(TTCommon.kMoreAppsKey);
		return true;
	}
}
