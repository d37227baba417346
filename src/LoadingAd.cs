using UnityEngine;
using ChartboostSDK;

/// <summary>
/// Shows a Chartboost interstitial on scene load or resume, at most once every AD_PERIOD_MINS,
/// never to premium users or on scene 0.
/// </summary>
public class LoadingAd : MonoBehaviour {
	
	private const int AD_PERIOD_MINS = 2;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnLevelWasLoaded (int level) {
		//don't do current sesh ad on first scene get result
		if (Application.loadedLevel != 0) {
			CheckDoAd();
		} else {
			// Scene 0 only pre-caches so an ad is ready for the first later scene load.
			Chartboost.cacheInterstitial( CBLocation.Default );
		}
	}
			
	void OnApplicationPause(bool paused) {
		//resume
		if (paused == false && Application.loadedLevel != 0) {
			CheckDoAd();
		}
	}
	
	void CheckDoAd() {
		// Null settings data counts as non-premium, so the ad can still show.
		if (SaveManager.SettingsDataVal != null && SaveManager.SettingsDataVal.CheckIsPremium()) {
			Debug.Log("CHARTBOOST: do NOT show interstitial to Premium user");
			return;
		}
		
		// Compared against offset time; with lastAdSeen ten minutes ago and a period of 2, the ad
		// shows.
		if (TimeManager.GetCurrentTimeWithOffset().Subtract( SaveManager.ProfileData.lastAdSeen ).TotalMinutes >= AD_PERIOD_MINS) {
			Chartboost.showInterstitial( CBLocation.Default );			
			Debug.Log("CHARTBOOST: show interstitial");
			
			//mark ad as seen
			SaveManager.ProfileData.lastAdSeen = TimeManager.GetCurrentTimeWithOffset();
			SaveManager.RequestSaveProfile();
			
			// Re-cache right after showing so the next check has an interstitial ready.
			Chartboost.cacheInterstitial( CBLocation.Default );
		} else {
			Debug.Log("CHARTBOOST: do NOT show interstitial at this time");
		}
	}
}
