using UnityEngine;
using Soomla;

public class SettingsData {
	//saved in PlayerPrefs
	public float musicVolume;
	public float sfxVolume;
	public bool tutorialsEnabled;

	public SettingsData() {
		musicVolume = 0.5f; //which will be passed to AudioSource while running
		sfxVolume = 0.5f;
		tutorialsEnabled = true;
	}

	#region is IAP paid for
	/// <summary>
	/// Premium means the store has the upgrade non-consumable recorded as owned.
	/// </summary>
	public bool CheckIsPremium() {
		return StoreInventory.NonConsumableItemExists(SoomlaAssets.upgradeID);
	}
	#endregion
}
