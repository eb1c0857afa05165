/*
 * Keeps one persistent store object that initializes the Soomla store once. It treats the first
 * virtual good as the no-ads item and shows or hides the main menu's no-ads button from that
 * item's balance.
 */
using UnityEngine;
using Soomla.Store;
using System.Collections.Generic;

public class StoreMenu : MonoBehaviour {

	private static StoreMenu instance = null;
	bool hasInitialized = false;
	public static VirtualGood noAdsItem;
	public static int hasBoughtNoAds;

	void Awake()
	{
		if (instance == null)                       //If no instance exists
		{
			instance = this;                        //Set instance to this object
			DontDestroyOnLoad(gameObject);          //Make sure gameObject is not destroyed if a new scene is loaded
		}
		else
		{
			// A duplicate removes only this component, not its game object.
			Destroy(this);
		}
	}

	// Use this for initialization
	void Start () {
		if(!hasInitialized)
		{
			hasInitialized = true;
			StoreEvents.OnMarketPurchase += onMarketPurchase;
			StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
			SoomlaStore.Initialize(new ClashStoreAssets());
		}
	}

	void OnLevelWasLoaded(){
		if(Application.loadedLevelName == "Main menu")
		{
			CheckIfBoughtAds ();
		}
	}
	
	void CheckIfBoughtAds()
	{
		// Only a balance of exactly 1 hides the button.
		if(hasBoughtNoAds == 1)
		{
			MainMenu.instance.btnNoAdds.SetActive(false);
		}
		else
		{
			MainMenu.instance.btnNoAdds.SetActive(true);
		}
	}

	public void onSoomlaStoreInitialized()
	{
		noAdsItem = StoreInfo.Goods[0];
		// The static balance outlives scene loads and is rechecked whenever the main menu loads.
		hasBoughtNoAds = StoreInventory.GetItemBalance(noAdsItem.ItemId);
		CheckIfBoughtAds ();
	}

	public void BuyNoAdds()
	{
		try{
			StoreInventory.BuyItem(noAdsItem.ItemId);
		} catch(System.Exception e){
			Debug.Log ("SOOMLA/UNITY" + e.Message);
		}
	}

	public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		// Any completed market purchase marks no-ads as bought.
		hasBoughtNoAds = 1;
		MainMenu.instance.btnNoAdds.SetActive(false);
	}
}
