// Stand-in for the Google Mobile Ads plug-in: a banner that fetches nothing and prints what the
// phone would show. Its AdLoaded event comes on the next frame, as the plug-in's callbacks do.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize { public static AdSize SmartBanner = new(); }

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) => this;
			public AdRequest Build() => new();
		}
	}

	public class BannerView
	{
		// What the phone shows of the banner, for the start's `show`.
		public static string state = "none";
		public event EventHandler<EventArgs> AdLoaded;
		AdPosition position;
		bool destroyed;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.position = position;
			Ad("banner " + adUnitId + " made", "not loaded");
		}
		public void LoadAd(AdRequest request)
		{
			Ad("banner loading", "loading");
			Engine.NextFrame(() =>
			{
				if (destroyed) return;
				Ad("banner loaded, shown at the " + position, "shown at the " + position);
				AdLoaded?.Invoke(this, EventArgs.Empty);
			});
		}
		public void Show() => Ad("banner shown", "shown at the " + position);
		public void Hide() => Ad("banner hidden", "hidden");
		public void Destroy() { destroyed = true; Ad("banner destroyed", "none"); }

		static void Ad(string line, string now)
		{
			state = now;
			Console.WriteLine("[ad] " + line);
		}
	}
}
