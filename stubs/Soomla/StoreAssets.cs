// Stand-in for the Soomla store (billing): always unpaid. The economy's types, as plain data
// that the game's ClashStoreAssets describes.
namespace Soomla.Store
{
    public interface IStoreAssets
    {
        VirtualGood[] GetGoods();
    }

    // Bought with real money at this market product id and price.
    public class PurchaseWithMarket
    {
        public string ProductId { get; }
        public double Price { get; }

        public PurchaseWithMarket(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    public abstract class VirtualItem
    {
        public string Name { get; }
        public string Description { get; }
        public string ItemId { get; }

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseWithMarket PurchaseType { get; }

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    // A good bought once and kept for good.
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    // The game's economy has none of these; nothing constructs them.
    public class VirtualCurrency
    {
    }

    public class VirtualCurrencyPack
    {
    }

    public class VirtualCategory
    {
    }
}
