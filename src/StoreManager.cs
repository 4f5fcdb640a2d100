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

	// Filled by the issue "Game state layer".
	public static void ShowMerchandising(string entryPoint)
	{
	}

	public static void InitiatePurchase(string iapName)
	{
	}

	public static string GetID(string iapName)
	{
		return iapName;
	}

	public static int GetRewardAmount(string iapName)
	{
		return 0;
	}
}
