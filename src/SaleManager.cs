/// <summary>
/// Sales on the store's units. None runs: a free bush stays free and no unit is featured.
/// </summary>
public class SaleManager
{
	public static bool FreeBushClicked()
	{
		return true;
	}

	public static string FeaturedUnit()
	{
		return string.Empty;
	}
}
