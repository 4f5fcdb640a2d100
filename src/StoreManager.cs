using UnityEngine;
using Unibill;

/// <summary>
/// The store: opens the merchandising overlay with a cell per in-app purchase, starts purchases
/// through Unibill and gives the player what a completed purchase buys.
/// </summary>
public class StoreManager
{
	public delegate void PurchaseComplete();
	public delegate void PurchaseFailed();
	public delegate void StoreVisited(string entryPoint);

	public static PurchaseComplete purchaseComplete;
	public static PurchaseFailed purchaseFailed;
	public static PurchaseFailed purchaseCancelled;
	public static StoreVisited storeVisited;
	public static StoreVisited storeVisitFailed;

	/// <summary>
	/// Parallel lists: each IAP's Unibill id and what it gives, coins or powerups (NO_ADS and the
	/// golden bush give themselves). Each IAP's cell prefab is Prefabs/Store/ plus its name.
	/// </summary>
	private static readonly string[] IAPNames = { "NO_ADS", "GOLDEN_BUSH", "COINS_SMALL", "COINS_LARGE", "POWERUP_BOMB", "POWERUP_SHUFFLE", "POWERUP_TIME", "POWERUP_RESCUE" };
	private static readonly string[] IDs = { "no_ads", "golden_bush", "coins_small", "coins_large", "powerup_bomb", "powerup_shuffle", "com.selterex.petpark.powerup3", "powerup_rescue" };
	private static readonly int[] Rewards = { 0, 0, 500, 3000, 5, 5, 5, 3 };

	static StoreManager()
	{
		Unibiller.onPurchaseCompleteEvent += HandlePurchaseComplete;
		Unibiller.onPurchaseFailed += HandlePurchaseFailed;
		Unibiller.onPurchaseCancelled += HandlePurchaseCancelled;
	}

	/// <summary>
	/// With no connection the store can't open, and storeVisitFailed is raised instead.
	/// </summary>
	public static void ShowMerchandising(string entryPoint)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (storeVisitFailed != null)
			{
				storeVisitFailed(entryPoint);
			}
			return;
		}

		MerchandisingController controller = MerchandisingController.Create();
		MerchandisingDisplay display = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Store/MerchandisingDisplay")).GetComponent<MerchandisingDisplay>();
		for (int i = 0; i < IAPNames.Length; ++i)
		{
			display.Add("Prefabs/Store/" + IAPNames[i]);
		}
		controller.SetMerchandisingDisplay(display);

		if (storeVisited != null)
		{
			storeVisited(entryPoint);
		}
	}

	public static void InitiatePurchase(string iapName)
	{
		Unibiller.initiatePurchase(GetID(iapName));
	}

	public static string GetID(string iapName)
	{
		int index = System.Array.IndexOf(IAPNames, iapName);
		return index < 0 ? iapName : IDs[index];
	}

	public static int GetRewardAmount(string iapName)
	{
		int index = System.Array.IndexOf(IAPNames, iapName);
		return index < 0 ? 0 : Rewards[index];
	}

	static void HandlePurchaseComplete(PurchaseEvent purchaseEvent)
	{
		int index = System.Array.IndexOf(IDs, purchaseEvent.PurchasedItem.Id);
		if (index < 0)
		{
			return;
		}

		string iapName = IAPNames[index];
		if (iapName == "NO_ADS")
		{
			IAPManager.UnlockIAP(iapName);
			if (TTCommon.Instance != null)
			{
				TTCommon.Instance.HideBannerAds();
			}
		}
		else if (iapName == "GOLDEN_BUSH")
		{
			ValPlayerPrefs.SetInt("GoldBushPurchased", 1);
			IAPManager.UnlockIAP(iapName);
		}
		else if (iapName.StartsWith("COINS_"))
		{
			CoinManager.AddReal(Rewards[index]);
		}
		else
		{
			PowerupType powerupType = (PowerupType)System.Enum.Parse(typeof(PowerupType), iapName.Substring("POWERUP_".Length));
			PowerupManager.Add(powerupType, Rewards[index]);
		}
		ValPlayerPrefs.Save();

		if (purchaseComplete != null)
		{
			purchaseComplete();
		}
	}

	static void HandlePurchaseFailed(PurchaseFailedEvent purchaseFailedEvent)
	{
		if (purchaseFailed != null)
		{
			purchaseFailed();
		}
	}

	static void HandlePurchaseCancelled(PurchasableItem item)
	{
		if (purchaseCancelled != null)
		{
			purchaseCancelled();
		}
	}
}
