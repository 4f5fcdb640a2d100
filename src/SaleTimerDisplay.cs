using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sale timer: hidden while any overlay or popup has registered itself as a hider.
/// </summary>
public class SaleTimerDisplay : MonoBehaviour
{
	public GameObject display;

	private static List<object> saleHiders = new List<object>();
	private static List<SaleTimerDisplay> displays = new List<SaleTimerDisplay>();

	void Awake()
	{
		displays.Add(this);
		Refresh();
	}

	void OnDestroy()
	{
		displays.Remove(this);
	}

	public static void AddSaleHider(object hider)
	{
		if (!saleHiders.Contains(hider))
		{
			saleHiders.Add(hider);
		}
		RefreshAll();
	}

	public static void RemoveSaleHider(object hider)
	{
		saleHiders.Remove(hider);
		RefreshAll();
	}

	static void RefreshAll()
	{
		foreach (SaleTimerDisplay saleTimerDisplay in displays)
		{
			saleTimerDisplay.Refresh();
		}
	}

	void Refresh()
	{
		display.SetActive(saleHiders.Count == 0);
	}
}
