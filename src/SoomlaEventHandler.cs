/*
 * Listens to Soomla store events and mostly only logs them. The constructor wires every handler to
 * the static StoreEvents. Of all the handlers, only onItemPurchased changes game state, by raising
 * SaveManager's upgrade-confirm flag when the purchased item is the premium upgrade defined in
 * SoomlaAssets.
 */
using UnityEngine;
using Soomla;

public class SoomlaEventHandler {
	
	/// <summary>
	/// These subscriptions go onto static events and nothing here removes them, so each new
	/// instance adds another full set; with two instances every event would log twice and the
	/// upgrade flag would be set twice.
	/// </summary>
	public SoomlaEventHandler () {
	      StoreEvents.OnMarketPurchase += onMarketPurchase;
	      StoreEvents.OnMarketRefund += onMarketRefund;
	      StoreEvents.OnItemPurchased += onItemPurchased;
	      StoreEvents.OnGoodEquipped += onGoodEquipped;
	      StoreEvents.OnGoodUnEquipped += onGoodUnequipped;
	      StoreEvents.OnGoodUpgrade += onGoodUpgrade;
	      StoreEvents.OnBillingSupported += onBillingSupported;
	      StoreEvents.OnBillingNotSupported += onBillingNotSupported;
	      StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
	      StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
	      StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;
	      StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
	      StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
	      StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
	      StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
	      StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
	      StoreEvents.OnStoreControllerInitialized += onStoreControllerInitialized;
	      StoreEvents.OnIabServiceStarted += onIabServiceStarted;
		  StoreEvents.OnIabServiceStopped += onIabServiceStopped;
	  }
	 
	  public void onMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken) {
	      Debug.Log("virtual item purchased on market complete: " + pvi.Name + " (token: " + purchaseToken + ")");
	  }
	 
	  public void onMarketRefund(PurchasableVirtualItem pvi) {
	      Debug.Log("virtual item refunded: " + pvi.Name);
	  }
	 
	  public void onItemPurchased(PurchasableVirtualItem pvi) {
	      Debug.Log("virtual item purchase complete: " + pvi.Name);
		  
		  // Only SoomlaAssets.upgradeID matches here; any other item is only logged. The handler
		  // queues the upgrade through the flag and leaves applying and saving it to whatever
		  // reads QueueUpgradeConfirm.
		  if (pvi.ItemId == SoomlaAssets.upgradeID) {
			//do upgrade
			SaveManager.QueueUpgradeConfirm = true;
		  }
	  }
	 
	  /// <summary>
	  /// The equip, unequip and upgrade handlers are empty, since the catalogue in SoomlaAssets
	  /// defines no virtual goods for them to act on.
	  /// </summary>
	  public void onGoodEquipped(EquippableVG good) {
	  }
	 
	  public void onGoodUnequipped(EquippableVG good) {
	  }
	 
	  public void onGoodUpgrade(VirtualGood good, UpgradeVG currentUpgrade) {
	  }
	 
	  public void onBillingSupported() {
		  Debug.Log("Billing-supported event");
	  }
	 
	  public void onBillingNotSupported() {
		  Debug.Log("Billing-not supported event");
	  }
	 
	  public void onMarketPurchaseStarted(PurchasableVirtualItem pvi) {
	      Debug.Log("virtual item purchase on market started: "+ pvi.Name);
	  }
	 
	  public void onItemPurchaseStarted(PurchasableVirtualItem pvi) {
	      Debug.Log("virtual item purchase started: " + pvi.Name);
	  }
	 
	  public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi) {
	      Debug.Log("virtual item purchased on market cancelled: " + pvi.Name);
	  }
	 
	  public void onUnexpectedErrorInStore(string message) {
	      Debug.Log("unexpected error: " + message);
	  }
	 
	  /// <summary>
	  /// The balance handlers stay empty because the catalogue has no currencies or goods.
	  /// </summary>
	  public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded) {
	  }
	 
	  public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded) {
	  }
	 
	  public void onRestoreTransactionsStarted() {
	  }
	 
	  /// <summary>
	  /// The success flag is not read, and nothing here sets the upgrade flag when transactions are
	  /// restored.
	  /// </summary>
	  public void onRestoreTransactionsFinished(bool success) {
	  }
	 
	  public void onStoreControllerInitialized() {
	  }
	 
	  public void onIabServiceStarted() {
	  }
	 
	  public void onIabServiceStopped() {
	  }
}
