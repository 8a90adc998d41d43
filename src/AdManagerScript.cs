/*
 * Manages ads and a few store links: Chartboost interstitials and More Apps, a bottom AdMob banner
 * and UnityAds videos. Nearly all state is static, and the static methods use `instance`, which
 * Start sets, so they expect a live component. OnEnable initializes the SDKs and subscribes
 * callbacks once, guarded by static flags. OnDisable tears down Chartboost and the banner and
 * clears those flags. Update tracks time since the last video and per-frame touch input.
 * ShowAdMaybe decides whether to show an ad, and `waitingObject` receives SendMessage notices when
 * More Apps or a video ends.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using Chartboost;

public class AdManagerScript : MonoBehaviour {

	/// <summary>
	/// Ads shown, capped at 5 wherever it is incremented; ShowAdMaybe turns it into `rtp`, which
	/// lowers the odds of the next ad.
	/// </summary>
	static int adsShown = 0;
	static bool initialized = false;
	
	static bool admobStarted = false;
	static BannerView bannerView;

	static bool blockStupidTouches = false;
	static bool anyTouchInput = false;
	
	public bool androidIsAmazon = false;
	public bool usingTouchAnywhere;
	
	public string androidBannerID;
	public string androidChartboostID;
	public string androidChartboostKey;
	public string androidRateURL = "market://details?id=com.alsatix.HappyPooJump.android.free";
	
	public string amazonChartboostID;
	public string amazonChartboostKey;
	public string amazonRateURL = "amzn://apps/android?p=com.alsatix.HappyPooJump.android.free";
	
	public string iosBannerID = "YOUR_IOS_ADMOB_BANNER_ID";
	public string iosChartboostID;
	public string iosChartboostKey;
	
	public static bool loaded = false;
	
	public string androidZoneID = "defaultVideoAndPictureZone";
	public string iosZoneID = "defaultVideoAndPictureZone";
	
	public Transform unityAdsPrefab;

	static bool videoAdsInitialized = false;
	public static bool videosAvailable = false;	
	/// <summary>
	/// One receiver shared by the More Apps and video callbacks, cleared after it is notified.
	/// </summary>
	static GameObject waitingObject = null;
	
	/// <summary>
	/// Seconds since the last video, advanced in Update and reset only when a video shows.
	/// </summary>
	static float timeSinceAd = 0.0f;

	float bannerHeight = 50f;

	static AdManagerScript instance;
    static int requestCount = 0;
	// Use this for initialization
	void Start () {
		
		// The static `loaded` flag keeps the video prefab from being instantiated again when this
		// component starts a second time; the prefab is never created on Amazon builds.
		if (!loaded && unityAdsPrefab != null && !androidIsAmazon) {

			Object.Instantiate(unityAdsPrefab);
		    Debug.Log("Start unity");
		
		}
		loaded = true;

		instance = this;
		
		// `Screen.width / 320` is integer division before the float multiply, so a 720-pixel-wide
		// screen gives 2 * 50 = 100, and widths under 320 give 0.
		bannerHeight = Screen.width / 320;
		bannerHeight *= 50;
	}
	
	
	public static bool ChartboostAdShowing() {
		
		return CBBinding.isImpressionVisible();

	}
	public static void CacheInterstitial(string location) {
		
		if (!CBBinding.hasCachedInterstitial (location)) {
			
			CBBinding.cacheInterstitial(location);
		}

	}
	
	/// <summary>
	/// Returns 0 for no ad, 1 for an interstitial and 2 for a video. `requestCount` rises on every
	/// call and resets only when an ad shows, so a refused request raises the odds for the next
	/// one.
	/// </summary>
	public static int ShowAdMaybe(string location) {
	
		requestCount++;
	
		
		// This branch runs while no ad has shown yet. `adsShown` is 0 here, so `rtp` is 0 and
		// `tryVideo` ends false.
		if (requestCount > 1 && adsShown == 0) {	
			
			
			int rtp = adsShown * 16;
			
			
			if (rtp > 80) rtp = 80;

			
			// Each second since the last video adds about 1/960 to the video chance, e.g. 120 s
			// gives 600/960.
			bool tryVideo = Random.Range(0,960) < 480 + (int)timeSinceAd;
			
			if (adsShown == 0 || timeSinceAd < 180) tryVideo = false;

			
			// With `requestCount` 3 and `adsShown` 2, `rtp` is 32 and Range(0,96) < 36 succeeds 36
			// times in 96; at 0 ads, six requests give 72 ≥ 64, which always passes.
			if (Random.Range(0,64 + rtp) < (requestCount * 12)) {
				
				if (tryVideo && ShowVideo()) {
				
					requestCount = 0;
					if (adsShown < 5) adsShown++;
					timeSinceAd = 0;
					return 2;
				
				} else if (ShowOrCacheInterstitial(location)) {
		
					requestCount = 0;
					if (adsShown < 5) adsShown++;
					
					return 1;
				
				} else {
				
					// If no interstitial was cached, a video is tried once 150 s have passed.
					if (timeSinceAd > 150 && ShowVideo()) {
						
						requestCount = 0;
						if (adsShown < 5) adsShown++;
						timeSinceAd = 0;
						return 2;
				
				
					}
				}
			}
			
		} else if (requestCount > 2) {
		
      
			// After the first ad, a third request is needed before the same draw is made.
			int rtp = adsShown * 16;

			
			if (rtp > 80) rtp = 80;

			
			bool tryVideo = Random.Range(0,960) < 480 + (int)timeSinceAd;
			
			if (adsShown == 0 || timeSinceAd < 180) tryVideo = false;

		
			if (Random.Range(0,64 + rtp) < (requestCount * 12)) {
				
				if (tryVideo && ShowVideo()) {
				
					requestCount = 0;
					if (adsShown < 5) adsShown++;
					
					timeSinceAd = 0;
					return 2;
				
				} else if (ShowOrCacheInterstitial(location)) {
		
					requestCount = 0;
					if (adsShown < 5) adsShown++;
					
					return 1;
				
				} else {
				
					if (timeSinceAd > 150 && ShowVideo()) {
						
						requestCount = 0;
						if (adsShown < 5) adsShown++;
						timeSinceAd = 0;
						return 2;
				
				
					}
				}
			}
		}
	
		return 0;
	}
	
	
	/// <summary>
	/// Shows a cached interstitial, or starts caching one and returns false, so the next call for
	/// this location can succeed.
	/// </summary>
	public static bool ShowOrCacheInterstitial(string location) {

		if (CBBinding.hasCachedInterstitial (location)) {
			
			CBBinding.showInterstitial(location);
			return true;
			
		}

		else CacheInterstitial(location);
		return false;

	}
	
	public static void CacheMoreApps() {
		
		CBBinding.cacheMoreApps();
		
	}
	
	/// <summary>
	/// `notify` gets AdResume when More Apps closes, is dismissed or fails to load.
	/// </summary>
	public static void ShowMoreApps(GameObject notify) {
		
		waitingObject = notify;
		CBBinding.showMoreApps();
		
	}
	
	public static bool AnyTouchInput() {
		
		    return anyTouchInput;
	
	}
	
	public static bool IsAmazon() {
		
		return instance.androidIsAmazon;
				
	}
	
	public static void RatePrompt() {
		
		if (instance.androidIsAmazon) {
		    Application.OpenURL(instance.amazonRateURL);
		} else {
			
			Application.OpenURL(instance.androidRateURL);
		}
	}
	
	public static void LikeOnFB() {
		
		Application.OpenURL("http://m.facebook.com/alsatix?v=feed");

		
	
	}
	
	void OnEnable () {

		// The static flag makes Chartboost init and event subscription happen once until OnDisable
		// clears it, so handlers are not added twice.
		if (!initialized) {
			
			if (androidIsAmazon) {
		    
				CBBinding.init(amazonChartboostID,amazonChartboostKey);
		
			} else {
				
				CBBinding.init(androidChartboostID,androidChartboostKey);
		
			}

		
			initialized = true;
			
		    CBManager.didFailToLoadInterstitialEvent += failedInterstitial;
		    CBManager.didFailToLoadMoreAppsEvent += failedMoreApps;
			CBManager.didShowInterstitialEvent += showingInterstitial;

			
		    CBManager.didCloseMoreAppsEvent += closeMoreApps;
		    CBManager.didDismissMoreAppsEvent += closeMoreApps;
		}
	
		// Runs on every enable so that an interstitial and More Apps are ready before ShowAdMaybe
		// asks.
		CacheInterstitial("game_over");

		CacheMoreApps();
		
		if (!admobStarted) {
			
				string appID = androidBannerID;

		
			// Only `androidBannerID` is used here, whatever the platform.
			bannerView = new BannerView(appID, AdSize.SmartBanner, AdPosition.Bottom);			

		    AdRequest ar = new AdRequest.Builder().AddTestDevice(AdRequest.TestDeviceSimulator).AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
		    
		
			bannerView.LoadAd(ar);
		
		
			// The handler is added after LoadAd is called.
			bannerView.AdLoaded += HandleAdLoaded;
			
			
			Debug.Log("Add Handler");
			admobStarted = true;
			
			}
			
			// Not reset in OnDisable, so the UnityAds delegates are set once per run.
			if (!videoAdsInitialized && !androidIsAmazon) {
				

				UnityAds.setCampaignsAvailableDelegate(VideosAreAvailable);

				UnityAds.setVideoCompletedDelegate(VideoCompleted);


				videoAdsInitialized = true;
			}
	}
	
	public static bool ShowVideo() {
		
		
		// Returns false when the video SDK was never set up or cannot show; the latter also clears
		// `videosAvailable`.
		if (videoAdsInitialized) {
			
			
		if (UnityAds.canShow() && UnityAds.canShowAds()) {
				
				
			return UnityAds.show(instance.androidZoneID);
			} else {
				
				videosAvailable = false;
			}
			
		}
		return false;
			
	}
	
	public static void SetVideoCompletionDelegate(GameObject completionDelegate) {
		
		
		waitingObject = completionDelegate;
	
	}
	
	/// <summary>
	/// Sends DoVideoReward for a finished video or CancelVideoReward for a skipped one, then
	/// forgets the receiver.
	/// </summary>
	void VideoCompleted (string rewardItem, bool skipped) {
		
		if (skipped == false) {
		
		if (waitingObject != null)
		  waitingObject.SendMessage("DoVideoReward");
    
		} else {
			
			
			if (waitingObject != null)
			  waitingObject.SendMessage("CancelVideoReward");

		}
		
			waitingObject = null;
		
	}
	
	void VideosAreAvailable() {
		
		videosAvailable = true;
		Debug.Log("Videos availalble");
	}
	
	void failedInterstitial(string location, CBManager.CBImpressionError error) {
  	
		Debug.Log("Error: " + location + " - " + error.ToString());
	}
	
	void closeMoreApps() {
		
		Debug.Log("Close More Apps");
		// Handles both close and dismiss, so the waiting object resumes whichever way More Apps
		// ends.
		if (waitingObject != null) {
			
			waitingObject.SendMessage("AdResume");
			waitingObject = null;
		}
		
	}
	
	void failedMoreApps(CBManager.CBImpressionError error) {
		
		Debug.Log("More Apps error: " + error.ToString());
		if (waitingObject != null) {
			
			waitingObject.SendMessage("AdResume");
			waitingObject = null;
		}
		
	}
	
	void showingInterstitial(string location) {
		
		Debug.Log("showing interstitial: " + location);
	}
	
	void HandleAdLoaded(object sender, System.EventArgs args) {

        if (usingTouchAnywhere) {
			
			// Once a banner has loaded, Update ignores touches that begin inside its strip.
			blockStupidTouches = true;
		
		}
		
    }
	
	void OnApplicationPause(bool paused) {
		
		//Called when the application is paused and resumed
		CBBinding.pause(paused);
		
		if (admobStarted && bannerView != null) {
			
			
			// Hides the banner while paused and shows it again on resume.
			if (paused) {
				
				bannerView.Hide();
				
			} else {
				
				bannerView.Show();
				
			}
		}
		
		// On resume, availability is marked again if UnityAds can show.
		if (paused == false && videoAdsInitialized && UnityAds.canShow() && UnityAds.canShowAds()) {
			
			videosAvailable = true;
			
		}
		
	}
	
	void OnDisable () {
		
		CBManager.didFailToLoadInterstitialEvent -= failedInterstitial;
		CBManager.didFailToLoadMoreAppsEvent -= failedMoreApps;
		CBManager.didShowInterstitialEvent -= showingInterstitial;
		CBManager.didCloseMoreAppsEvent -= closeMoreApps;
		CBManager.didDismissMoreAppsEvent -= closeMoreApps;
		
		CBBinding.destroy();
		initialized = false;
		
		bannerView.AdLoaded -= HandleAdLoaded;
	
	
		// Destroyed rather than hidden, so the next OnEnable builds and loads a new banner.
		bannerView.Destroy();
		
		
		bannerView = null;
		
		admobStarted = false;
		blockStupidTouches = false;
		
		Debug.Log("Remove Handler");

	}
		
	// Update is called once per frame
	public void Update () {
		
		
		
		// Reset every frame, so AnyTouchInput reports only touches begun in this frame.
		anyTouchInput = false;
		
		timeSinceAd += Time.deltaTime;
		
		
		if(Input.GetKeyUp(KeyCode.Escape)) {
      bool quitNow = false;
			
			// When a Chartboost ad is visible, Back goes to Chartboost and the app does not quit.
			if(CBBinding.isImpressionVisible()) {
				
			if(CBBinding.onBackPressed()) {
				
				Debug.Log("hey, this is working now!");
				
			} else {
				
				Debug.Log("oops, guess not");
		}
			
			quitNow = true;
			}
			
		  if (!quitNow) 
			    Application.Quit();
		
	}
		
		for (int i = 0; i < Input.touchCount ; ++i) {
        
            switch(Input.touches[i].phase) {
    
		    case TouchPhase.Began:
                // With blocking on, a touch must begin above `bannerHeight` pixels from the
                // bottom, and it is never counted while a Chartboost ad shows.
                if (!blockStupidTouches || (blockStupidTouches && Input.touches[i].position.y > bannerHeight))
				if (!ChartboostAdShowing())
                    anyTouchInput = true;

                break;
		    case TouchPhase.Moved: 
               
                break;

            case TouchPhase.Ended:
			case TouchPhase.Canceled: 
                break;
            }
        }
		
	}

}
