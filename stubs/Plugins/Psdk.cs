// Stand-in for the TabTale PSDK (ad and analytics services): setup succeeds and the PSDK becomes
// ready; each analytics event prints one line; a rewarded ad is ready and, shown, closes rewarded a
// moment later, then the next one is ready; interstitial locations are ready, shown, then closed;
// the banner shows and hides with a fixed height. No ad is fetched or shown: each banner show and
// hide and each interstitial shown prints one line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
	public enum AppLifeCycleResumeState
	{
		ResumeRestart,
		ResumeSessionStart,
		ResumeBackground
	}

	public interface IPsdkAnalytics
	{
		void LogEvent(string eventName, IDictionary<string, string> eventParams, bool timed);
		void EndLogEvent(string eventName, IDictionary<string, string> eventParams);
	}

	public interface IPsdkBanners
	{
		float GetAdHeight();
		bool Show();
		void Hide();
		bool IsActive();
	}

	public interface IPsdkRewardedAds
	{
		bool IsAdReady();
		bool ShowAd();
	}

	public interface IPsdkLocationManagerService
	{
		void ReportLocation(string location);
		bool IsLocationReady(string location);
		long Show(string location);
	}

	public interface IPsdkAppsFlyer
	{
		void ReportPurchase(string price, string currency);
	}

	public class PsdkSingleton<T> where T : new()
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
				}
				return instance;
			}
		}
	}

	public class PsdkEventSystem
	{
		public static PsdkEventSystem Instance
		{
			get { return PsdkSingleton<PsdkEventSystem>.Instance; }
		}

		public Action onPsdkReady;
		public Action<AppLifeCycleResumeState> onResumeEvent;
		public Action<AudioClip> onPlaySoundEvent;
		public Action onStartAnimationEndedEvent;
		public Action<string, long> onShownEvent;
		public Action<string, long> onClosedEvent;
		public Action onConfigurationLoadedEvent;
		public Action<string, string> onLocationFailedEvent;
		public Action<string, long> onLocationLoadedEvent;
		public Action onRewardedAdWillShowEvent;
		public Action<bool> onRewardedAdDidClosedWithResultEvent;
		public Action onRewardedAdIsNotReadyEvent;
		public Action onRewardedAdIsReadyEvent;
		public Action onBannerShownEvent;
		public Action onBannerFailedEvent;
		public Action onBannerConfigurationUpdateEvent;
	}

	public class AppLifecycleManager
	{
		public void SetConfigParams(int sessionTime, int restartTime, int backgroundTime)
		{
		}
	}

	public class PSDKMgr : IPsdkAnalytics, IPsdkBanners, IPsdkRewardedAds, IPsdkLocationManagerService, IPsdkAppsFlyer
	{
		static PSDKMgr instance = new PSDKMgr();
		bool ready;
		bool bannerActive;
		AppLifecycleManager lifecycle = new AppLifecycleManager();

		public static PSDKMgr Instance
		{
			get { return instance; }
		}

		public bool Setup()
		{
			ready = true;
			Action handler = PsdkEventSystem.Instance.onPsdkReady;
			if (handler != null)
			{
				handler();
			}
			return true;
		}

		public void AppIsReady()
		{
		}

		public AppLifecycleManager GetAppLifecycleManager()
		{
			return lifecycle;
		}

		public IPsdkAnalytics GetAnalyticsService()
		{
			return ready ? this : null;
		}

		public IPsdkBanners GetBannersService()
		{
			return ready ? this : null;
		}

		public IPsdkRewardedAds GetRewardedAdsService()
		{
			return this;
		}

		public IPsdkLocationManagerService GetLocationManagerService()
		{
			return this;
		}

		public IPsdkAppsFlyer GetAppsFlyerService()
		{
			return ready ? this : null;
		}

		public void LogEvent(string eventName, IDictionary<string, string> eventParams, bool timed)
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in eventParams)
			{
				pairs.Add(pair.Key + "=" + pair.Value);
			}
			Host.log("analytics: " + eventName + " {" + string.Join(", ", pairs) + "}");
		}

		public void EndLogEvent(string eventName, IDictionary<string, string> eventParams)
		{
			LogEvent(eventName + " end", eventParams, false);
		}

		public float GetAdHeight()
		{
			return 50f;
		}

		public bool Show()
		{
			bannerActive = true;
			Host.log("ads: banner shown");
			return true;
		}

		public void Hide()
		{
			bannerActive = false;
			Host.log("ads: banner hidden");
		}

		public bool IsActive()
		{
			return bannerActive;
		}

		public bool IsAdReady()
		{
			return true;
		}

		public bool ShowAd()
		{
			PsdkEventSystem events = PsdkEventSystem.Instance;
			if (events.onRewardedAdWillShowEvent != null)
			{
				events.onRewardedAdWillShowEvent();
			}
			Host.After(1f, delegate()
			{
				if (events.onRewardedAdDidClosedWithResultEvent != null)
				{
					events.onRewardedAdDidClosedWithResultEvent(true);
				}
				if (events.onRewardedAdIsReadyEvent != null)
				{
					events.onRewardedAdIsReadyEvent();
				}
			});
			return true;
		}

		public void ReportLocation(string location)
		{
		}

		public bool IsLocationReady(string location)
		{
			return true;
		}

		public long Show(string location)
		{
			Host.log("ads: interstitial " + location + " shown");
			PsdkEventSystem events = PsdkEventSystem.Instance;
			if (events.onShownEvent != null)
			{
				events.onShownEvent(location, 0);
			}
			Host.After(1f, delegate()
			{
				if (events.onClosedEvent != null)
				{
					events.onClosedEvent(location, 0);
				}
			});
			return 0;
		}

		public void ReportPurchase(string price, string currency)
		{
		}
	}
}
