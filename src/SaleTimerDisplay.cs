using UnityEngine;

public class SaleTimerDisplay : MonoBehaviour
{
	// Filled by the issue "Game state layer".
	public static void AddSaleHider(object hider)
	{
	}

	public static void RemoveSaleHider(object hider)
	{
	}
}
