public class SaleManager
{
	// Filled by the issue "Game state layer".
	public static bool FreeBushClicked()
	{
		return false;
	}

	public static string FeaturedUnit()
	{
		return null;
	}
}
