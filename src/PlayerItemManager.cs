using System.Collections.Generic;

public class PlayerItemManager
{
	/// <summary>
	/// Every item the player has rescued at least once.
	/// </summary>
	public static List<Item> GetCollectedItems()
	{
		return CollectionDataManager.GetAllItems().FindAll(delegate(Item item) { return CollectionManager.GetItemCount(item) > 0; });
	}
}
