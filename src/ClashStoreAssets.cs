using Soomla.Store;

/// <summary>
/// This class defines our game's economy, which includes virtual goods, virtual currencies,
/// currency packs, and virtual categories.
/// </summary>
public class ClashStoreAssets : IStoreAssets {

	/** An item that is bought for real money (see PurchaseWithMarketItem) 
	 *  and gives a permanent upgrade.
	 *  We choose to keep this item's 'item_id' the same as the market's product id 
	 *  for simplicity.
	 */
	public const string NO_ADS_LIFETIME_PRODUCT_ID = "remove_ads";
	
	/** Virtual Goods **/

	public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
		"No Ads",																				// name
		"No More Ads!",							 								// description
		"remove_ads",																		// item id
		// First we create a PurchaseWithMarket that uses the item_id of the real market item we
		// want to point to and the item's price in the market. 
		new PurchaseWithMarket(NO_ADS_LIFETIME_PRODUCT_ID, 0.99));					// the way this virtual good is purchased
	
	/// <summary>
	/// Soomla compares this number to decide whether stored asset metadata needs refreshing, so
	/// raise it when the goods change.
	/// </summary>
	public int GetVersion() {
		return 0;
	}
	
	/// <summary>
	/// This economy has no currencies, packs or categories; empty arrays are returned rather than
	/// null.
	/// </summary>
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
	}
	
	/// <summary>
	/// The no-ads lifetime good is the only item. Its item id equals the market product id.
	/// </summary>
	public VirtualGood[] GetGoods() {
		return new[]{NO_ADS_LTVG};
	}

	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}
}
