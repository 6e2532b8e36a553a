// Stand-in for the Unibill billing library: a store that answers every purchase unpaid, written from the game's callers.
// Its items and price strings come from the inventory the host supplies (SetInventory). CompletePurchaseForTest is the
// only way a purchase completes: only a test's own call may use it, never the game, the example or another stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unibill
{
	public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

	public class PurchasableItem
	{
		public string Id { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public string localizedPriceString { get; set; }
		public override string ToString() => Id;
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; }
		public string Receipt { get; }
		internal PurchaseEvent(PurchasableItem item, string receipt) { PurchasedItem = item; Receipt = receipt; }
	}

	public static class Unibiller
	{
		static PurchasableItem[] inventory;
		static readonly Dictionary<string, int> purchases = new Dictionary<string, int>();

		public static event Action<UnibillState> onBillerReady;
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
		public static event Action<PurchasableItem> onPurchaseCancelled, onPurchaseFailed, onPurchaseDeferred;
		public static event Action<bool> onTransactionsRestored;
		public static event Action<PurchasableItem, int> onDownloadProgressedEvent;
		public static event Action<PurchasableItem, string> onDownloadFailedEvent, onDownloadCompletedEventString;

		public static bool Initialised { get; private set; }

		/// <summary>Host: the store's items with their price strings. Starts a fresh store, as a new app start would:
		/// not initialised, no handlers, no purchases.</summary>
		public static void SetInventory(IEnumerable<PurchasableItem> items)
		{
			inventory = items?.ToArray();
			purchases.Clear();
			Initialised = false;
			onBillerReady = null; onPurchaseCompleteEvent = null; onTransactionsRestored = null;
			onPurchaseCancelled = onPurchaseFailed = onPurchaseDeferred = null;
			onDownloadProgressedEvent = null; onDownloadFailedEvent = onDownloadCompletedEventString = null;
		}

		/// <summary>Ready with SUCCESS once the host supplied an inventory, else CRITICAL_ERROR.</summary>
		public static void Initialise()
		{
			Initialised = true;
			onBillerReady?.Invoke(inventory != null ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
		}

		public static PurchasableItem[] AllPurchasableItems => inventory?.ToArray() ?? new PurchasableItem[0];

		public static PurchasableItem GetPurchasableItemById(string id) => inventory?.FirstOrDefault(i => i.Id == id);

		/// <summary>No payment can be made here: the purchase is cancelled (failed for an item not in the store).</summary>
		public static void initiatePurchase(PurchasableItem item, string developerPayload = "")
		{
			if (item != null && GetPurchasableItemById(item.Id) == item) onPurchaseCancelled?.Invoke(item);
			else onPurchaseFailed?.Invoke(item);
		}

		public static void initiatePurchase(string purchasableId, string developerPayload = "")
		{
			var item = GetPurchasableItemById(purchasableId);
			if (item == null) Debug.LogError("Unibill: unknown item " + purchasableId);
			else initiatePurchase(item, developerPayload);
		}

		/// <summary>Nothing was ever bought, so nothing is restored.</summary>
		public static void restoreTransactions() => onTransactionsRestored?.Invoke(true);

		public static int GetPurchaseCount(PurchasableItem item) => item != null && purchases.TryGetValue(item.Id, out int n) ? n : 0;

		/// <summary>Forgets the purchases recorded so far.</summary>
		public static void clearTransactions() => purchases.Clear();

		/// <summary>Tests only (see the top of this file): completes a purchase of a store item with the given receipt.</summary>
		public static void CompletePurchaseForTest(string id, string receipt)
		{
			var item = GetPurchasableItemById(id) ?? throw new ArgumentException("no store item " + id);
			purchases[id] = GetPurchaseCount(item) + 1;
			onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item, receipt));
		}
	}
}

namespace Unibill.Impl
{
	public static class Util
	{
		public static string ReadAllText(string path) => System.IO.File.ReadAllText(path);
	}
}
