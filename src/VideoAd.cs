/*
 * Decides when a Chartboost rewarded video may be offered, and plays it. CanShowVideo checks the
 * scene, the time since ProfileData.lastVideoSeen and the cache flag on the sibling
 * ChartboostHandler, and asks for a cache when no video is ready. PlayVideoAd shows the video and
 * marks the blocker panel as showing one.
 */
using UnityEngine;
using ChartboostSDK;

public class VideoAd : MonoBehaviour {
	
	/// <summary>
	/// A zero period means any non-negative gap passes; for example, 0.4 minutes gives 0.4 &gt;= 0.
	/// </summary>
	private const int AD_PERIOD_MINS = 0;
	
	private UIManager m_uiManager;
	private ChartboostHandler m_chartboostHandler;
	
	void Awake () {
		m_chartboostHandler = GetComponent<ChartboostHandler>();
	}
	
	void Update () {
		
	}
	
	public void PlayVideoAd () {
		Chartboost.showRewardedVideo( CBLocation.Default );
		Debug.Log("CHARTBOOST: show reward video");
		
		if (m_uiManager == null) {
			m_uiManager = Camera.main.GetComponent<UIManager>();
		}
		m_uiManager.blockerPanel.GetComponent<BlockerPanel>().VideoShowing = true;
	}
	
	public bool CanShowVideo () {
		double minsSinceVid = TimeManager.GetCurrentTimeWithOffset().Subtract( SaveManager.ProfileData.lastVideoSeen ).TotalMinutes;
		Debug.Log ("Mins since last vid: " + minsSinceVid);
		
		//don't show on first scene start
		if (Application.loadedLevel == 0) {
			return false;
		}
		
		//error? last vid was saved in future?
		if (minsSinceVid < 0) {
			Debug.Log("CHARTBOOST: Errrrrm last saw vid in future? something is rekt, reset to now");
			SaveManager.ProfileData.lastVideoSeen = TimeManager.GetCurrentTimeWithOffset();
			SaveManager.RequestSaveProfile();
			return false;
		}
		
		if (minsSinceVid >= AD_PERIOD_MINS) {
			//cached
			if (m_chartboostHandler.CachedVideo) {
				Debug.Log("CHARTBOOST: Ready to show video ad");
				return true;
			} else if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
				//never cached before, (but does have), main scene getResult
				Debug.Log("CHARTBOOST: Ready to show video ad, show button");
				// The first time the SDK reports a ready video, the flag is stored so that later
				// calls take the first branch. The shop's video button is shown only while the
				// shop lists categories.
				m_chartboostHandler.CachedVideo = true;
				if (m_uiManager == null) {
					m_uiManager = Camera.main.GetComponent<UIManager>();
				}
				if ( m_uiManager.shopScreen != null && m_uiManager.shopScreen.GetShowingCategories() ) {
					m_uiManager.shopScreen.ShowVideoAdButton(true);
				}
				return true;
			} else {
				//exists but not cached. always get called on scene load, just trigger cache if doesn't exist
				Debug.Log("CHARTBOOST: Have not yet cached a video");
				// The method returns false now; a later call can pass once the SDK reports the
				// video as ready.
				Chartboost.cacheRewardedVideo( CBLocation.Default );
				return false;
			}
			
		} else {
			Debug.Log("CHARTBOOST: do NOT show video at this time");
			return false;
		}
	}
}
