// Stand-in for the Soomla store (billing): always unpaid. There is no market here: no purchase
// ever completes, and no setting, file or environment variable changes that.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public static class StoreEvents
    {
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action OnSoomlaStoreInitialized;

        internal static void RaiseStoreInitialized()
        {
            OnSoomlaStoreInitialized?.Invoke();
        }
    }

    public static class StoreInfo
    {
        public static List<VirtualGood> Goods = new List<VirtualGood>();
    }

    public static class SoomlaStore
    {
        // Keeps the assets' goods in StoreInfo and tells the subscribers the store is ready.
        public static void Initialize(IStoreAssets assets)
        {
            StoreInfo.Goods = new List<VirtualGood>(assets.GetGoods());
            StoreEvents.RaiseStoreInitialized();
        }
    }

    public static class StoreInventory
    {
        private static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

        public static int GetItemBalance(string itemId)
        {
            int balance;
            return balances.TryGetValue(itemId, out balance) ? balance : 0;
        }

        /// <summary>
        /// For tests only: adds amount (may be negative) to the item's balance. Nothing in the game
        /// or the store calls it.
        /// </summary>
        public static void GiveItem(string itemId, int amount)
        {
            balances[itemId] = GetItemBalance(itemId) + amount;
        }

        // No billing here: a purchase never completes.
        public static void BuyItem(string itemId)
        {
            throw new InvalidOperationException("billing unavailable");
        }
    }
}
