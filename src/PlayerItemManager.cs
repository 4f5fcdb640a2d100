using System.Collections.Generic;

public class PlayerItemManager
{
	// Filled by the issue "Game state layer".
	public static List<Item> GetCollectedItems()
	{
		return new List<Item>();
	}
}
