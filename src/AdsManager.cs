/*
 * A single persistent Unity component that decides when to show interstitial and rewarded video
 * ads and which source to use: AppLovin, Chartboost or an in-house cross-promotion ad. Awake sets
 * defaults and the static instance. Start registers listeners and preloads both networks, and
 * Update polls each network every five seconds until it reports a rewarded video ready. Counters
 * kept in PlayerPrefs gate interstitials, which are shown after a half-second coroutine delay.
 * Reward completions from either network run the stored OnFinish callback and re-cache videos.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine.SceneManagement;

public class AdsManager : MonoBehaviour
{
	public static AdsManager instance;
	/// <summary>
	/// Set by ShowRewardVideo and run by either network's completion handler; only one is held, so
	/// a later request replaces an earlier one.
	/// </summary>
	static Action OnFinish;

	/// <summary>
	/// Counts delayed interstitial attempts; even values make the cross-promotion ad eligible, so
	/// it is tried on every other attempt.
	/// </summary>
	static int toggleAd = 0;

	public int GameAdCount;
	public int MapAdCount;
	/// <summary>
	/// Decides which sources may show interstitials: 1 allows both networks, 2 Chartboost, 3
	/// AppLovin, 4 cross-promotion, and 0 disables cross-promotion.
	/// </summary>
	public int AdsCompanyConfig;
	/// <summary>
	/// The Time.time of the last readiness poll, A for AppLovin and B for Chartboost.
	/// </summary>
	float timeCounterA = 0;
	float timeCounterB = 0;
	/// <summary>
	/// Once a flag is true, Update stops polling that network.
	/// </summary>
	bool applovinVideoReady = false;
	bool chartboostVideoReady = false;

	void Awake()
	{
		AdsCompanyConfig = 1;
		GameAdCount = 2;
		MapAdCount = 5;
		toggleAd = 0;
		instance = this;
		// Keeps the singleton and its listeners alive across scene loads.
		DontDestroyOnLoad(gameObject);
		AppLovin.InitializeSdk();
	}

	void Start()
	{
		// Routes AppLovin events by object name to onAppLovinEventReceived.
		AppLovin.SetUnityAdListener(name);
		Chartboost.didCompleteRewardedVideo += OnVideoShowen;
		CacheInter();
		CasheReward();
	}

	void Update()
	{
		// For example, at time 12 with the last check at 6, the gap of 6 exceeds 5, so readiness
		// is rechecked and a load is requested if nothing is ready.
		if (!applovinVideoReady && Time.time - timeCounterA > 5f)
		{
			applovinVideoReady = AppLovin.IsIncentInterstitialReady();
			timeCounterA = Time.time;
			if (!applovinVideoReady)
			{
				AppLovin.LoadRewardedInterstitial();
			}
		}

		if (!chartboostVideoReady && Time.time - timeCounterB > 5f && Chartboost.isInitialized())
		{
			chartboostVideoReady = Chartboost.hasRewardedVideo(CBLocation.Default);
			timeCounterB = Time.time;
			if (!chartboostVideoReady)
			{
				Chartboost.cacheRewardedVideo(CBLocation.Default);
			}
		}
	}

	public static bool BoughtNoAds()
	{
		return PlayerPrefs.GetInt("noads") == 1;
	}

	public static void SetNoAds()
	{
		PlayerPrefs.SetInt("noads", 1);
	}

	public static void CheckShowGameOverAd()
	{
		// The counter is incremented before the instance check. With GameAdCount 2, counts 2, 4
		// and 6 show an ad and count 1 never does.
		int surfListLoadedCount = PlayerPrefs.GetInt("goc") + 1;
		PlayerPrefs.SetInt("goc", surfListLoadedCount);

		if (instance == null)
		{
			Debug.LogError("NO ADS MANAGER CheckShowGameOverAd()");
			return;
		}
			
		if (!BoughtNoAds() && surfListLoadedCount > 1 && surfListLoadedCount % instance.GameAdCount == 0) {
			ShowInterstetial();
		}
	}

	public static void CheckShowAdMap()
	{
		if (RateUsScript.instance != null && RateUsScript.instance.IsShowingRateUs) {
			return;
		}

		// This count is only read here. With MapAdCount 5, counts 5, 10 and 15 qualify.
		int surfListLoadedCount = PlayerPrefs.GetInt("msc");

		if (!BoughtNoAds() && surfListLoadedCount >= 5 && surfListLoadedCount % instance.MapAdCount == 0) {
			ShowInterstetial();
		}
	}

	void CacheInter()
	{
		Chartboost.cacheInterstitial(CBLocation.Default);
		AppLovin.PreloadInterstitial();
	}

	void CasheReward()
	{
		Chartboost.cacheRewardedVideo(CBLocation.Default);
		AppLovin.LoadRewardedInterstitial();
	}

	public static void ShowInterstetial()
	{
		// The coroutine dereferences CrossPromotion.instance, so nothing is scheduled without it.
		if (CrossPromotion.instance == null)
		{
			return;
		}

		instance.StartCoroutine(instance.DelayShowAdSceneChange());
	}

	IEnumerator DelayShowAdSceneChange()
	{
		yield return new WaitForSeconds(.5f);
		// With toggleAd at 0, cross-promotion is eligible; at 1, a network ad is shown.
		bool showCP = (toggleAd % 2 == 0) && CrossPromotion.instance.GetCP() != null && AdsCompanyConfig <= 4;
		toggleAd++;

		if (showCP && !DisableCP())
		{
			CrossPromotionAd.instance.Show(CrossPromotion.instance.GetCP());
		}
		else
		{
			ShowAdsNetworkAd();
		}
	}

	void ShowAdsNetworkAd()
	{
		// Re-caches interstitials two seconds later, invoked by method name.
		instance.Invoke("CacheInter", 2f);

		bool applovinEventPreloaded = AppLovin.HasPreloadedInterstitial();
		bool chartboostEventPreloaded = Chartboost.isInitialized() &&  Chartboost.hasInterstitial(CBLocation.Default);

		// Configs below 4 first prefer whichever network alone has an interstitial loaded. If
		// neither has one, a random network is picked. If both do, control falls through to the
		// per-config blocks.
		if (AdsCompanyConfig < 4)
		{
			if (!chartboostEventPreloaded && applovinEventPreloaded && CanShowApplovin())
			{
				AppLovin.ShowInterstitial();
				return;
			}
			else if (chartboostEventPreloaded && !applovinEventPreloaded && CanShowChartboost() && Chartboost.isInitialized())
			{
				Chartboost.showInterstitial(CBLocation.Default);
				return;
			}
			else if (!chartboostEventPreloaded && !applovinEventPreloaded)
			{
				// Random.Range with integers excludes the upper bound, so n is 0 or 1.
				int n = UnityEngine.Random.Range(0, 2);

				if (n == 0 && CanShowApplovin())
				{
					AppLovin.ShowInterstitial();
				}
				else if (CanShowChartboost() && Chartboost.isInitialized())
				{
					Chartboost.showInterstitial(CBLocation.Default);
				}
				return;
			}
		}

		if (instance.AdsCompanyConfig == 0 || AdsCompanyConfig == 1)
		{
			if (UnityEngine.Random.Range(0, 2) == 0 || !Chartboost.isInitialized())
			{
				AppLovin.ShowInterstitial();
			}
			else
			{
				Chartboost.showInterstitial(CBLocation.Default);
			}
		}

		if(AdsCompanyConfig == 2 && Chartboost.isInitialized())
		{
			Chartboost.showInterstitial(CBLocation.Default);
		}

		if(AdsCompanyConfig == 3) 
		{
			AppLovin.ShowInterstitial();
		}

		if(AdsCompanyConfig == 4) 
		{
			CPdata crossPromotionData = CrossPromotion.instance.GetCP();

			if (crossPromotionData != null)
			{
				CrossPromotionAd.instance.Show(crossPromotionData);
			}
		}
	}

	bool DisableCP()
	{
		return AdsCompanyConfig == 0;
	}

	bool CanShowChartboost()
	{
		return AdsCompanyConfig == 1 || AdsCompanyConfig == 2;
	}

	bool CanShowApplovin()
	{
		return AdsCompanyConfig == 1 || AdsCompanyConfig == 3;
	}

	public static void ShowRewardVideo(Action onFinish)
	{
		OnFinish = onFinish;
		// Uses the flags polled in Update rather than querying the SDKs directly.
		bool applovinEventPreloaded = instance.applovinVideoReady;
		bool chartboostEventPreloaded = instance.chartboostVideoReady;

		if (instance.AdsCompanyConfig < 4)
		{
			if (!chartboostEventPreloaded && applovinEventPreloaded)
			{
				AppLovin.ShowRewardedInterstitial();
				instance.applovinVideoReady = false;
				return;
			}
			else if (chartboostEventPreloaded && !applovinEventPreloaded && Chartboost.isInitialized())
			{
				Chartboost.showRewardedVideo(CBLocation.Default);
				return;
			}
			else if (!chartboostEventPreloaded && !applovinEventPreloaded)
			{
				if (UnityEngine.Random.Range(0, 2) == 0 || !Chartboost.isInitialized())
				{
					AppLovin.ShowRewardedInterstitial();
					instance.applovinVideoReady = false;
				}
				else
				{
					Chartboost.showRewardedVideo(CBLocation.Default);
				}
				return;
			}
		}

		// Flips a coin, falling back to AppLovin when Chartboost isn't initialized.
		if (instance.AdsCompanyConfig == 0 || instance.AdsCompanyConfig == 1 || instance.AdsCompanyConfig == 4)
		{
			if (UnityEngine.Random.Range(0, 2) == 0 || !Chartboost.isInitialized())
			{
				AppLovin.ShowRewardedInterstitial();
				instance.applovinVideoReady = false;
			}
			else
			{
				Chartboost.showRewardedVideo(CBLocation.Default);
			}
		}
		else if (instance.AdsCompanyConfig == 2 || instance.AdsCompanyConfig == 4)
		{
			Chartboost.showRewardedVideo(CBLocation.Default);
		}
		else if (instance.AdsCompanyConfig == 3 || instance.AdsCompanyConfig == 4)
		{
			instance.applovinVideoReady = false;
			AppLovin.ShowRewardedInterstitial();
		}
	}

	/// <summary>
	/// Chartboost's rewarded-video completion handler. It grants the reward, then re-caches videos
	/// after two seconds.
	/// </summary>
	void OnVideoShowen(CBLocation a, int i)
	{
		if (OnFinish != null)
		{
			OnFinish();
		}

		instance.Invoke("CasheReward", 2f);
	}

	void onAppLovinEventReceived(string ev)
	{
		// Only the reward-approval event grants the reward; other AppLovin events are ignored.
		if (ev.Contains("REWARDAPPROVEDINFO"))
		{
			if (OnFinish != null)
			{
				OnFinish();
			}

			instance.Invoke("CasheReward", 2f);
		}
	}
}
