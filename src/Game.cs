/*
 * Static purchase queries: ads count as disabled once the NO_ADS purchase is recorded, and
 * everything-purchased is always false.
 */
using UnityEngine;

public class Game
{
	public static bool IsEverythingPurchased()
	{
		return false;
	}
	
	public static bool AreAdsDisabled()
	{
		return IAPManager.HasIAP ("NO_ADS");
	}
}
