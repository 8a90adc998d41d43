// Stand-in for the Chartboost plug-in: caching ends at once, showing makes the ad the visible
// impression and prints it; nothing is fetched.
using System;
using System.Collections.Generic;

namespace Chartboost
{
	public class CBManager
	{
		public enum CBImpressionError { NoAdFound }
		public static Action<string, CBImpressionError> didFailToLoadInterstitialEvent;
		public static Action<CBImpressionError> didFailToLoadMoreAppsEvent;
		public static Action<string> didShowInterstitialEvent;
		public static Action didCloseMoreAppsEvent;
		public static Action didDismissMoreAppsEvent;
	}

	public static class CBBinding
	{
		const string MoreApps = "More Apps";
		static HashSet<string> cachedInterstitials = new();
		static bool moreAppsCached;
		// The impression on the screen, or null; for the start's `show`.
		public static string visible;

		static void Ad(string line) => Console.WriteLine("[ad] Chartboost " + line);

		public static void init(string appId, string appSignature) => Ad("started for app " + appId);
		public static void cacheInterstitial(string location) { cachedInterstitials.Add(location); Ad("interstitial cached: " + location); }
		public static bool hasCachedInterstitial(string location) => cachedInterstitials.Contains(location);
		public static void showInterstitial(string location)
		{
			if (!cachedInterstitials.Remove(location))
			{
				Ad("no interstitial cached: " + location);
				CBManager.didFailToLoadInterstitialEvent?.Invoke(location, CBManager.CBImpressionError.NoAdFound);
				return;
			}
			Ad("shows " + (visible = "interstitial " + location));
			CBManager.didShowInterstitialEvent?.Invoke(location);
		}
		public static void cacheMoreApps() { moreAppsCached = true; Ad("More Apps cached"); }
		public static void showMoreApps()
		{
			if (!moreAppsCached)
			{
				Ad("More Apps failed to load");
				CBManager.didFailToLoadMoreAppsEvent?.Invoke(CBManager.CBImpressionError.NoAdFound);
				return;
			}
			Ad("shows " + (visible = MoreApps));
		}
		public static bool isImpressionVisible() => visible != null;
		public static bool onBackPressed()
		{
			if (visible == null) return false;
			string closed = visible;
			visible = null;
			Ad("closes " + closed);
			if (closed == MoreApps) CBManager.didDismissMoreAppsEvent?.Invoke();
			return true;
		}
		public static void pause(bool paused) => Ad(paused ? "paused" : "resumed");
		public static void destroy()
		{
			cachedInterstitials.Clear();
			moreAppsCached = false;
			visible = null;
			Ad("destroyed");
		}
	}
}
