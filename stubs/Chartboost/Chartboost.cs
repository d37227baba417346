// Stands in for the Chartboost ad network SDK (ChartboostSDK.Chartboost and CBLocation).
// Caching succeeds at once. Only a cached ad shows, and showing uses up the cache. A shown
// interstitial or rewarded video stays visible (isImpressionVisible) for IMPRESSION_FRAMES
// frames; then a rewarded video raises didCompleteRewardedVideo with rewardAmount, which the
// start sets from its settings, and then didDismissRewardedVideo. An interstitial just closes.
// Frame tick: showing makes a hidden object "ChartboostTicker" whose behaviour counts frames in
// Update, so nothing else has to call a tick. A level load destroys it with the scene; while an
// impression is still pending, the next isImpressionVisible call (BlockerPanel polls it every
// frame) or show makes a new one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		private readonly string m_name;

		private CBLocation(string name) { m_name = name; }

		public override string ToString() { return m_name; }
	}

	public static class Chartboost
	{
		public const int IMPRESSION_FRAMES = 3;

		/// Reward a completed rewarded video reports; the start sets it.
		public static int rewardAmount;

		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;

		private static readonly HashSet<CBLocation> s_interstitials = new HashSet<CBLocation>();
		private static readonly HashSet<CBLocation> s_videos = new HashSet<CBLocation>();
		private static CBLocation s_shownLocation;
		private static bool s_shownIsVideo;
		private static int s_framesLeft;
		private static ChartboostTicker s_ticker;

		public static void cacheInterstitial(CBLocation location)
		{
			s_interstitials.Add(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			Show(location, s_interstitials, false);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			s_videos.Add(location);
			didCacheRewardedVideo?.Invoke(location);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return s_videos.Contains(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Show(location, s_videos, true);
		}

		public static bool isImpressionVisible()
		{
			if (s_framesLeft > 0)
			{
				EnsureTicker();
			}
			return s_framesLeft > 0;
		}

		// One impression at a time, and only from the cache.
		private static void Show(CBLocation location, HashSet<CBLocation> cache, bool isVideo)
		{
			if (s_framesLeft > 0 || !cache.Remove(location))
			{
				return;
			}
			s_shownLocation = location;
			s_shownIsVideo = isVideo;
			s_framesLeft = IMPRESSION_FRAMES;
			EnsureTicker();
		}

		private static void EnsureTicker()
		{
			if (s_ticker == null)
			{
				s_ticker = new GameObject("ChartboostTicker").AddComponent<ChartboostTicker>();
			}
		}

		internal static void Tick()
		{
			if (s_framesLeft == 0 || --s_framesLeft > 0)
			{
				return;
			}
			if (s_shownIsVideo)
			{
				didCompleteRewardedVideo?.Invoke(s_shownLocation, rewardAmount);
				didDismissRewardedVideo?.Invoke(s_shownLocation);
			}
		}
	}

	// The hidden per-frame counter described at the top of this file.
	internal class ChartboostTicker : MonoBehaviour
	{
		void Update()
		{
			Chartboost.Tick();
		}
	}
}
