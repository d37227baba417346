/*
 * Supplies the Soomla store catalogue: empty arrays for currencies, goods, currency packs and
 * categories, and a single non-consumable market item, the premium upgrade at 1.99.
 * SoomlaEventHandler compares purchased item IDs with the static upgradeID, so changing it here
 * changes which purchase unlocks premium.
 */
using UnityEngine;
using Soomla;

public class SoomlaAssets : IStoreAssets {
	public static string upgradeID = "premium_upgrade";
	public static NonConsumableItem upgradeItem = new NonConsumableItem("Premium Upgrade", "Upgrade to the premium version of Generation Ship", upgradeID, new PurchaseWithMarket(new MarketItem(upgradeID, MarketItem.Consumable.NONCONSUMABLE, 1.99)));
	
    public int GetVersion() {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[]{};
    }

    public VirtualGood[] GetGoods() {
        return new VirtualGood[]{};
    }

    public VirtualCurrencyPack[] GetCurrencyPacks() {
        return new VirtualCurrencyPack[]{};
    }

    public VirtualCategory[] GetCategories() {
        return new VirtualCategory[]{};
    }
	
	public NonConsumableItem[] GetNonConsumableItems() {
        return new NonConsumableItem[]{upgradeItem};
    }
}
