// Stand-in for the Unibill billing plug-in: it answers unpaid. Its items come from
// src/Resources/unibillInventory.json and every purchase fails a moment after it starts; only a
// test's own call to CompletePurchase makes one complete.
using System;
using System.Collections.Generic;
using System.Text.Json;
using Unibill;
using UnityEngine;

public enum PurchaseType
{
	Consumable,
	NonConsumable
}

public class PurchasableItem
{
	public string Id;
	public string name;
	public string localizedPriceString;
	public string isoCurrencySymbol;
	public PurchaseType PurchaseType;
	public bool AvailableToPurchase;
}

public static class Unibiller
{
	public static Action<PurchaseFailedEvent> onPurchaseFailed;
	public static Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static Action<PurchasableItem> onPurchaseCancelled;
	public static Action<bool> onTransactionsRestored;

	static List<PurchasableItem> items;
	static Dictionary<string, int> purchases = new Dictionary<string, int>();

	public static void Initialise()
	{
		if (items != null)
		{
			return;
		}
		items = new List<PurchasableItem>();
		TextAsset inventory = (TextAsset)Resources.Load("unibillInventory", typeof(TextAsset));
		foreach (JsonElement entry in JsonDocument.Parse(inventory.text).RootElement.GetProperty("purchasableItems").EnumerateArray())
		{
			PurchasableItem item = new PurchasableItem();
			item.Id = entry.GetProperty("id").GetString();
			item.name = entry.GetProperty("name").GetString();
			item.localizedPriceString = entry.GetProperty("price").GetString();
			item.isoCurrencySymbol = entry.GetProperty("currency").GetString();
			item.PurchaseType = (PurchaseType)Enum.Parse(typeof(PurchaseType), entry.GetProperty("purchaseType").GetString());
			item.AvailableToPurchase = true;
			items.Add(item);
		}
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		Initialise();
		return items.Find(delegate(PurchasableItem item) { return item.Id == id; });
	}

	public static int GetPurchaseCount(PurchasableItem item)
	{
		int count;
		purchases.TryGetValue(item.Id, out count);
		return count;
	}

	public static void initiatePurchase(string id)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		if (item == null)
		{
			item = new PurchasableItem();
			item.Id = id;
		}
		Host.After(0.5f, delegate()
		{
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed(new PurchaseFailedEvent(item));
			}
		});
	}

	public static void CompletePurchase(string id)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		int count;
		purchases.TryGetValue(id, out count);
		purchases[id] = count + 1;
		if (onPurchaseCompleteEvent != null)
		{
			onPurchaseCompleteEvent(new PurchaseEvent(item));
		}
	}
}

namespace Unibill
{
	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }

		public PurchaseEvent(PurchasableItem item)
		{
			PurchasedItem = item;
		}
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }

		public PurchaseFailedEvent(PurchasableItem item)
		{
			PurchasedItem = item;
		}
	}
}
