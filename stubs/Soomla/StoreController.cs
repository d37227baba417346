// Stands in for the Soomla store (StoreController, StoreInventory, StoreEvents). It answers
// unpaid: buying a market item starts the market purchase and then cancels it, and an item is
// owned only after a test's own SetOwnedForTest call; only then does buying it complete the
// purchase (OnItemPurchased).
using System;
using System.Collections.Generic;

namespace Soomla
{
	public static class StoreController
	{
		internal static readonly Dictionary<string, PurchasableVirtualItem> s_items = new Dictionary<string, PurchasableVirtualItem>();

		public static void Initialize(IStoreAssets assets)
		{
			s_items.Clear();
			foreach (NonConsumableItem item in assets.GetNonConsumableItems())
			{
				s_items[item.ItemId] = item;
			}
			StoreEvents.RaiseInitialized();
		}
	}

	public static class StoreInventory
	{
		private static readonly HashSet<string> s_owned = new HashSet<string>();

		/// Market items are never paid for here: the purchase starts and is then cancelled, unless
		/// SetOwnedForTest marked the item, when the market hands it over.
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item;
			if (!StoreController.s_items.TryGetValue(itemId, out item))
			{
				StoreEvents.RaiseUnexpectedError("unknown item: " + itemId);
				return;
			}
			StoreEvents.RaiseMarketPurchaseStarted(item);
			if (s_owned.Contains(itemId)) StoreEvents.RaiseItemPurchased(item);
			else StoreEvents.RaiseMarketPurchaseCancelled(item);
		}

		/// Safe before StoreController.Initialize; false unless SetOwnedForTest marked the item.
		public static bool NonConsumableItemExists(string itemId)
		{
			return s_owned.Contains(itemId);
		}

		/// Test-only: marks an item owned (or not). Nothing in the game or the start calls this.
		public static void SetOwnedForTest(string itemId, bool owned)
		{
			if (owned) s_owned.Add(itemId); else s_owned.Remove(itemId);
		}
	}

	public static class StoreEvents
	{
#pragma warning disable 0067 // the market purchase, refund and goods events are never raised: the stand-in sells nothing
		public static event Action<PurchasableVirtualItem, string> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketRefund;
		public static event Action<EquippableVG> OnGoodEquipped;
		public static event Action<EquippableVG> OnGoodUnEquipped;
		public static event Action<VirtualGood, UpgradeVG> OnGoodUpgrade;
		public static event Action OnBillingSupported;
		public static event Action OnBillingNotSupported;
		public static event Action<PurchasableVirtualItem> OnItemPurchaseStarted;
		public static event Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
		public static event Action<VirtualGood, int, int> OnGoodBalanceChanged;
		public static event Action OnRestoreTransactionsStarted;
		public static event Action<bool> OnRestoreTransactionsFinished;
		public static event Action OnIabServiceStarted;
		public static event Action OnIabServiceStopped;
#pragma warning restore 0067
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<PurchasableVirtualItem> OnItemPurchased;
		public static event Action<string> OnUnexpectedErrorInStore;
		public static event Action OnStoreControllerInitialized;

		internal static void RaiseMarketPurchaseStarted(PurchasableVirtualItem item) { OnMarketPurchaseStarted?.Invoke(item); }
		internal static void RaiseMarketPurchaseCancelled(PurchasableVirtualItem item) { OnMarketPurchaseCancelled?.Invoke(item); }
		internal static void RaiseItemPurchased(PurchasableVirtualItem item) { OnItemPurchased?.Invoke(item); }
		internal static void RaiseUnexpectedError(string message) { OnUnexpectedErrorInStore?.Invoke(message); }
		internal static void RaiseInitialized() { OnStoreControllerInitialized?.Invoke(); }
	}
}
