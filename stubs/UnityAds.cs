// Stand-in for the Unity Ads plug-in. Its component sits on the prefab that AdManagerScript
// instantiates; the service starts when that copy comes alive. A video is printed, not played,
// and is always watched to the end.
using System;
using UnityEngine;

public class UnityAds : MonoBehaviour
{
	static Action campaignsAvailable;
	static Action<string, bool> videoCompleted;
	static bool ready;

	public static void setCampaignsAvailableDelegate(Action action) => campaignsAvailable = action;
	public static void setVideoCompletedDelegate(Action<string, bool> action) => videoCompleted = action;
	public static bool canShow() => ready;
	public static bool canShowAds() => ready;

	public static bool show(string zoneId)
	{
		if (!ready) return false;
		Console.WriteLine("[ad] video in zone " + zoneId + ", watched to the end");
		videoCompleted?.Invoke(zoneId, false);
		return true;
	}

	void Start()
	{
		ready = true;
		Console.WriteLine("[ad] Unity Ads ready");
		campaignsAvailable?.Invoke();
	}
}
