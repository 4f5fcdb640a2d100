/*
 * Acts as the app's persistent singleton for analytics, ads, the app shelf and in-app purchases,
 * routing each through the PSDK and Unibill services. Awake publishes the instance that the static
 * LogEvent and StartSGFCoroutine helpers need to run coroutines, and Start sets up the PSDK and
 * initialises Unibill. OnEnable and OnDisable attach and detach one matched set of handlers. Those
 * handlers drive the shared flags. An interstitial or rewarded video showing sets
 * _isInterstitialShown and hides the banner, and an interstitial also mutes audio. Closing clears
 * the flag and tries to bring the banner back.
 */
using System;
using System.Linq;
using UnityEngine;
using TabTale.Plugins.PSDK;
using Unibill;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class TTCommon : MonoBehaviour {
	private const double minAdDelay = 30;

    public const string kSessionStartKey = "sessionStart";
    public const string kInterstitialKey = "sceneTransitions";
    public const string kMoreAppsKey = "moreApps";

    /// <summary>
    /// Set by the most recent Awake; the static helpers start their coroutines on this object, so
    /// it must exist before they are called.
    /// </summary>
    public static TTCommon Instance;
	
	private DateTime lastAdDateTime;

    /// <summary>
    /// Becomes true on the first PSDK ready event and is not reset in this class.
    /// </summary>
    private bool _isPSDKInitialized = false;
    public bool IsPSDKInitialized { get { return _isPSDKInitialized; } }

    /// <summary>
    /// True while an interstitial or a rewarded video is on screen; ShowBannerAds returns early
    /// while it is set.
    /// </summary>
    private bool _isInterstitialShown = false;
    public bool IsInterstitialShown { get { return _isInterstitialShown; } }

    /// <summary>
    /// Set only after Show reports success, and cleared only when the service reports the banner
    /// active at hide time.
    /// </summary>
    private bool _isBannerShown = false;
    public bool IsBannerShown { get { return _isBannerShown; } }

	#region Analytics

	/// <summary>
	/// keyValuePairs alternates key and value, so {"Scene", "Menu"} becomes the single entry
	/// Scene=Menu. An odd count reads past the end and throws IndexOutOfRangeException, and a
	/// repeated key throws from Dictionary.Add. The event is queued rather than logged at once. It
	/// is dropped silently when Instance is null, because StartSGFCoroutine then returns null
	/// without running it.
	/// </summary>
	public static void LogEvent(string eventName, bool isTimed, params string[] keyValuePairs) {
		Dictionary<string,string> eventParams = new Dictionary<string,string>();

		for(int i = 0; i < keyValuePairs.Length; i+=2) {
			eventParams.Add(keyValuePairs[i], keyValuePairs[i+1]);
		}

		StartSGFCoroutine(LogEventRoutine(eventName, eventParams, isTimed));
	}
	
	static IEnumerator LogEventRoutine(string eventName, Dictionary<string, string> eventParams, bool isTimed) {
		// Polls once per frame until the analytics service exists, so events logged early are
		// delayed rather than lost.
		while (PSDKMgr.Instance.GetAnalyticsService() == null) {
			yield return null;
		}
		
		Debug.Log("<color=white>Logging event = " + eventName + "</color>");
		
		PSDKMgr.Instance.GetAnalyticsService().LogEvent(eventName, eventParams, isTimed);
	}
	
    /// <summary>
    /// Builds its parameters the same way as LogEvent, with the same even-count and unique-key
    /// rules, and ends the timed event once analytics is available.
    /// </summary>
    public static void EndLogEvent(string eventName, params string[] keyValuePairs) {
		Dictionary<string,string> eventParams = new Dictionary<string,string>();
		
		for(int i = 0; i < keyValuePairs.Length; i+=2) {
			eventParams.Add(keyValuePairs[i], keyValuePairs[i+1]);
		}
		
		StartSGFCoroutine(EndLogEventRoutine(eventName, eventParams));
	}

	static IEnumerator EndLogEventRoutine(string eventName, Dictionary<string, string> eventParams) {
		while (PSDKMgr.Instance.GetAnalyticsService() == null) {
			yield return null;
		}

		Debug.Log("<color=white>End logging event = " + eventName + "</color>");

		PSDKMgr.Instance.GetAnalyticsService().EndLogEvent(eventName, eventParams);
	}
    #endregion

    #region SGF Coroutines
    
	/// <summary>
	/// Wraps the routine in SGFCoroutine, runs the wrapper's Run enumerator on the persistent
	/// instance and stores the Unity handle on the wrapper. With no instance yet it starts nothing
	/// and returns null.
	/// </summary>
	public static SGFCoroutine StartSGFCoroutine(IEnumerator routine) {
        if (Instance != null) {
            SGFCoroutine newCoroutine = new SGFCoroutine(routine);
            newCoroutine.Coroutine = Instance.StartCoroutine(newCoroutine.Run());
            return newCoroutine;
        }
        return null;
    }

    /// <summary>
    /// This overload has no null check, so Instance must already have been set by Awake.
    /// </summary>
    public static SGFCoroutine<T> StartSGFCoroutine<T>(IEnumerator routine) {
        SGFCoroutine<T> newCoroutine = new SGFCoroutine<T>(routine);
        newCoroutine.Coroutine = Instance.StartCoroutine(newCoroutine.Run());
        return newCoroutine;
    }
    #endregion

    void Awake() {
		Instance = this;
		// The object survives scene loads, so coroutines started through the static helpers keep
		// running across scene changes.
		DontDestroyOnLoad(gameObject);
		if (GetComponent<AudioSource>() == null) {
			gameObject.AddComponent<AudioSource>();
		}
	}



    void Start() {			
		//Start analytics
		if (PSDKMgr.Instance.Setup()) {
			// Lifecycle parameters are applied only when Setup reports success.
			PSDKMgr.Instance.GetAppLifecycleManager().SetConfigParams(300, 3600, 10);
        }

        //UniBill - in app purchases, this just initializes the code but doesn't actually start a connection (that is done by the in app purchase script)
        Unibiller.Initialise();
    }
	
	void Update() {

	}
	
	void OnEnable() {		
		// Every subscription here has a matching removal in OnDisable; keep the two lists in step
		// so handlers are neither left on a disabled object nor added twice after re-enabling.
		PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady += PSDKReady;
		PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent += PSDKResumeEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onPlaySoundEvent += HandleAppShelfPlaySound;
		PsdkSingleton<PsdkEventSystem>.Instance.onStartAnimationEndedEvent += HandleAppShelfStartAnimationEnded;

		PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent += HandleShownEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent += HandleClosedEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onConfigurationLoadedEvent += HandleConfigurationLoaded;
		PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent += HandleLocationFailed;
		PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent += HandleLocationLoaded;
		

		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdWillShowEvent += HandleRewardedVideoAdWillShow;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += HandleRewardedVideoAdDidClose;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsNotReadyEvent += HandleRewardedVideoAdIsNotReady;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsReadyEvent += HandleRewardedVideoAdIsReady;


		PsdkSingleton<PsdkEventSystem>.Instance.onBannerShownEvent += HandleBannerShownEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onBannerFailedEvent += HandleBannerFailedEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onBannerConfigurationUpdateEvent += HandleBannerConfigurationUpdateEvent;
		
		//Unibiller events
		Unibiller.onPurchaseFailed += HandlePurchaseFailed;
		Unibiller.onPurchaseCompleteEvent += HandlePurchaseCompleteEvent;
		Unibiller.onTransactionsRestored += HandleTransactionsRestored;
		
	}
	
	void OnDisable() {		
		PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady -= PSDKReady;
		PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent -= PSDKResumeEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onPlaySoundEvent -= HandleAppShelfPlaySound;
		PsdkSingleton<PsdkEventSystem>.Instance.onStartAnimationEndedEvent -= HandleAppShelfStartAnimationEnded;
		
		PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent -= HandleShownEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onClosedEvent -= HandleClosedEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onConfigurationLoadedEvent -= HandleConfigurationLoaded;
		PsdkSingleton<PsdkEventSystem>.Instance.onLocationFailedEvent -= HandleLocationFailed;
		PsdkSingleton<PsdkEventSystem>.Instance.onLocationLoadedEvent -= HandleLocationLoaded;
		
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdWillShowEvent -= HandleRewardedVideoAdWillShow;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= HandleRewardedVideoAdDidClose;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsNotReadyEvent -= HandleRewardedVideoAdIsNotReady;
		PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdIsReadyEvent -= HandleRewardedVideoAdIsReady;
		
		PsdkSingleton<PsdkEventSystem>.Instance.onBannerShownEvent -= HandleBannerShownEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onBannerFailedEvent -= HandleBannerFailedEvent;
		PsdkSingleton<PsdkEventSystem>.Instance.onBannerConfigurationUpdateEvent -= HandleBannerConfigurationUpdateEvent;
		
		//Unibiller events
		Unibiller.onPurchaseFailed -= HandlePurchaseFailed;
		Unibiller.onPurchaseCompleteEvent -= HandlePurchaseCompleteEvent;
		Unibiller.onTransactionsRestored -= HandleTransactionsRestored;
	}
	
	public void DebugLog(string info) {
		if (Debug.isDebugBuild) {
			Debug.Log(info);
		}
	}
	
	public void SetupCameras() {
	}
	
	/// <summary>
	/// Does nothing if the service is missing or no ad is ready; the outcome arrives later through
	/// the rewarded ad handlers, not as a return value.
	/// </summary>
	public void ShowRewardedVideo() {
		IPsdkRewardedAds rwdAdsService = PSDKMgr.Instance.GetRewardedAdsService();
		
		//if we successfully got the services
		if (rwdAdsService != null) {
			
			if (rwdAdsService.IsAdReady()) {
				rwdAdsService.ShowAd();
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the location was ready and Show was called, in which case the banner
	/// is also hidden.
	/// </summary>
	public bool ShowInterstitial(string location = kInterstitialKey) {
		IPsdkLocationManagerService locationService = PSDKMgr.Instance.GetLocationManagerService();
		// The location is reported on every call, before readiness is checked, even when nothing
		// ends up shown.
		locationService.ReportLocation(location);
		
		if (locationService.IsLocationReady(location)) {
			locationService.Show(location);
			lastAdDateTime = DateTime.Now;
			
			HideBannerAds();
			return true;
		}
		
		return false;
	}
	
	public void ShowBannerAds() {
        // Any one of these conditions suppresses the banner; the close handlers clear
        // _isInterstitialShown before calling here so that the first check passes.
        if (_isInterstitialShown || Game.AreAdsDisabled() || !TutorialManager.HasFinishedTutorial() || FindObjectOfType<ScreenController>() == null) {
		    return;
        }
		
		//init ad service to be used
		IPsdkBanners adService = PSDKMgr.Instance.GetBannersService();
		

		// Show is attempted only when the banner is not already marked shown, and the flag flips
		// only when Show returns true.
		if (!_isBannerShown) {
			  if (adService != null && adService.Show()) {
				  _isBannerShown = true;
			  }
		}
        // Offsets are refreshed on every call, even when the banner state did not change.
        foreach(BannerHeightOffset instance in BannerHeightOffset.multitonList) {
		    instance.UpdatePosition();
		}
	}
	
	/// <summary>
	/// When the service is missing or reports the banner inactive, _isBannerShown stays true, so
	/// ShowBannerAds skips Show until the flag is cleared.
	/// </summary>
	public void HideBannerAds() {
		//if the banner wasn't shown
		if (_isBannerShown == false) {
			return;
		}
		
		//init ad service to be used
		IPsdkBanners adService = PSDKMgr.Instance.GetBannersService();
		
		//if the banner is being shown
		if (_isBannerShown) {
			//if banner service obtained successfully
			if (adService != null && adService.IsActive()) { 
				PSDKMgr.Instance.GetBannersService().Hide();
				_isBannerShown = false;
			}
		}

        foreach (BannerHeightOffset instance in BannerHeightOffset.multitonList) {
            instance.UpdatePosition();
        }
	}
	
	//show app shelves from PSDK
	public void ShowAppShelf(string location = kMoreAppsKey) {
        // Logged before the readiness check, so the click is recorded even when no shelf can be
        // shown.
        LogEvent("More_Apps", false
            , "Clicked_From_Scene", ScreenController.GetScreenController().lastSceneName);

        IPsdkLocationManagerService locationService = PSDKMgr.Instance.GetLocationManagerService();
		locationService.ReportLocation(location);
		
		if (locationService.IsLocationReady(location)) {
            locationService.Show(location);
			HideBannerAds();
		}
	}
	
	//close app shelf from PSDK
	public void CloseAppShelf() {
	}
	
	
	/////////////////////////////////
	// PSDK Event Handling						//
	/////////////////////////////////
	
	//PSDK is ready
	private void PSDKReady() {

        // Repeated ready events are ignored, so AppIsReady is called from here once per instance;
        // PSDKResumeEvent calls it again on each resume.
        if (!_isPSDKInitialized) {
			DebugLog ("PSDK is Ready");

			_isPSDKInitialized = true;
			
			PSDKMgr.Instance.AppIsReady();
		}
	}
	
	private void PSDKResumeEvent(AppLifeCycleResumeState rs) {
		DebugLog ("PSDK resumed with state: " + rs);
		
		PSDKMgr.Instance.AppIsReady();
	}
	
	//interstitial shown
	private void HandleShownEvent(string location, long attributes) {
		DebugLog("Handle Shown Event");
		_isInterstitialShown = true;

		HideBannerAds();
		
		// Mutes all game audio while the interstitial is up; HandleClosedEvent sets the volume to
		// 1, whatever it was before.
		AudioListener.volume = 0;
	}
	
	//interstitial closed
	private void HandleClosedEvent(string location, long attributes) {
		DebugLog("Handle Closed Event");
		// Cleared before ShowBannerAds, which returns early while the flag is set.
		_isInterstitialShown = false;

        ShowBannerAds();

		AudioListener.volume = 1;
	}
	
	private void HandleConfigurationLoaded() {
		DebugLog("Handle Configuration Loaded");
	}
	
	private void HandleLocationFailed(string location, string psdkError) {
		DebugLog("Handle Location Failed.  Location: " + location + " psdkError: " + psdkError);
		
		// A failed session-start location falls back to showing the banner.
		if (location == kSessionStartKey) {
			ShowBannerAds();
		}
	}

    private void HandleLocationLoaded(string location, long attributes) {
        DebugLog("Handle Location Loaded.  Location: " + location);

        // The session-start interstitial is shown as soon as its location loads, and
        // ShowInterstitial then hides the banner.
        if (location == kSessionStartKey) {
            ShowInterstitial(kSessionStartKey);
        }
    }	
	
	private void HandleRewardedVideoAdIsReady() {
		DebugLog("Handle Rewarded Video Ad Is Ready");
	}
	
	private void HandleRewardedVideoAdIsNotReady() {
		DebugLog("Handle Rewarded Video Ad Is Not Ready");
	}
	
	private void HandleRewardedVideoAdWillShow() {
		DebugLog("Handle Rewarded Video Ad Will Show");
		// Reuses the interstitial flag so the banner stays suppressed during the rewarded video;
		// audio is not muted here.
		_isInterstitialShown = true;
		HideBannerAds();
	}
	
	private void HandleRewardedVideoAdDidClose(bool rewarded) {
		DebugLog("Handle Rewarded Video Ad Did Close");
		// Cleared whether or not the reward was granted; rewarded is not read.
		_isInterstitialShown = false;
				
				
	 	ShowBannerAds();
	}
	
	private void HandleBannerConfigurationUpdateEvent() {
		DebugLog("Handle Banner Configuration Update Event.");
	}
	
	private void HandleBannerFailedEvent() {
		DebugLog("Handle Banner Failed Event.");
	}

	private void HandleBannerShownEvent() {
		DebugLog("Handle Banner Shown Event");
	}

	void HandleAppShelfPlaySound(AudioClip ac) {
		DebugLog("Handle App Shelf Play Sound");
		
		// Uses the single AudioSource, replacing any clip it was playing.
		GetComponent<AudioSource>().clip = ac;
		GetComponent<AudioSource>().Play();
	}


	void HandleAppShelfStartAnimationEnded() {
		DebugLog("Handle App Shelf Start Animation Ended");

		//stop playing sound if anything is currently playing
		GetComponent<AudioSource>().Stop();
	}
	
	void HandlePurchaseFailed(PurchaseFailedEvent purchaseFailedEvent) {		
		DebugLog("Handle Purchase Failed");
		// An item still available to purchase gets the generic reason; otherwise the product ID is
		// reported as invalid.
		LogEvent("Failed_Purchase", false, "Failed_Reason", purchaseFailedEvent.PurchasedItem.AvailableToPurchase ? "Uknown" : "Invalid Product ID");
	}

    void HandlePurchaseCompleteEvent(PurchaseEvent purchaseEvent) {
		DebugLog("Handle Purchase Complete Event");
		
		PurchasableItem item = purchaseEvent.PurchasedItem;
		
        // Reporting is skipped without logging when the item or the AppsFlyer service is missing.
        if (item != null) {
            IPsdkAppsFlyer service = PSDKMgr.Instance.GetAppsFlyerService();
            if (service != null) {
				try {
					var price = item.localizedPriceString;
					// Only digits and the decimal point are kept from the localized price, so "$1.99"
					// and "1,99 €" become "1.99" before it goes to AppsFlyer along with the ISO
					// currency code. The last mark is the decimal point when one or two digits
					// follow it; any other mark groups digits, as in "¥1,200". Any exception here
					// is logged and swallowed so that a bad price string cannot break purchase
					// handling.
					var str = new string(price.Where(itemc => Char.IsDigit(itemc) || itemc == '.' || itemc == ',').ToArray());
					int mark = str.LastIndexOfAny(new char[] { '.', ',' });
					// Example: "1.234,5" has its last mark at index 5, so decimals is 7 - 1 - 5 =
					// 1, and after the marks are removed "12345" becomes "1234.5". With no mark,
					// decimals is 0 and the digits pass through unchanged.
					int decimals = mark < 0 ? 0 : str.Length - 1 - mark;
					str = str.Replace(",", "").Replace(".", "");
					if (decimals > 0 && decimals <= 2) {
						str = str.Insert(str.Length - decimals, ".");
					}
					service.ReportPurchase(str, item.isoCurrencySymbol);
					DebugLog("AppsFlyer::ReportPurchase \u00AD " + str + " " + item.isoCurrencySymbol);
				}
				catch (Exception e) {
					Debug.LogException(e);
				}
            }
        }
    }
	
	void HandleTransactionsRestored(bool restored) {
		DebugLog("Handle Transactions Restored");
	}
}
