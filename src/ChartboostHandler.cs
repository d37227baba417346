using UnityEngine;
using ChartboostSDK;

/// <summary>
/// Handles the ad network's rewarded-video events. Sits beside VideoAd on "OnlineDataObject",
/// which reads and writes CachedVideo.
/// </summary>
public class ChartboostHandler : MonoBehaviour {
	
	private UIManager m_uiManager;
	
	/// <summary>
	/// True from the moment a rewarded video is cached until it is dismissed.
	/// </summary>
	public bool CachedVideo { get; set; }
	
	// The network's events are static, so the handlers come off again when this object goes,
	// otherwise a handler from an old scene would pay the reward a second time.
	void OnEnable () {
		Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
	}
	
	void OnDisable () {
		Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
	}
	
	void didCacheRewardedVideo (CBLocation location) {
		Debug.Log("CHARTBOOST: rewarded video cached");
		CachedVideo = true;
		
		// Same as VideoAd.CanShowVideo: the button only shows while the categories are showing.
		if (m_uiManager == null) {
			m_uiManager = Camera.main.GetComponent<UIManager>();
		}
		if ( m_uiManager.shopScreen != null && m_uiManager.shopScreen.GetShowingCategories() ) {
			m_uiManager.shopScreen.ShowVideoAdButton(true);
		}
	}
	
	void didCompleteRewardedVideo (CBLocation location, int reward) {
		Debug.Log("CHARTBOOST: rewarded video complete, reward " + reward);
		// Recorded before the coins are added, so the save that AddCoins forces includes it.
		SaveManager.ProfileData.lastVideoSeen = TimeManager.GetCurrentTimeWithOffset();
		CurrencyManager.AddCoins(reward);
		// AddCoins saves nothing for a reward of 0; this request still saves when the video was seen.
		SaveManager.RequestSaveProfile();
	}
	
	void didDismissRewardedVideo (CBLocation location) {
		Debug.Log("CHARTBOOST: rewarded video dismissed");
		CachedVideo = false;
		
		if (m_uiManager == null) {
			m_uiManager = Camera.main.GetComponent<UIManager>();
		}
		m_uiManager.blockerPanel.GetComponent<BlockerPanel>().VideoShowing = false;
		
		// Caching succeeds through didCacheRewardedVideo, which sets CachedVideo again.
		Chartboost.cacheRewardedVideo( CBLocation.Default );
	}
}
