// Stand-in for the Google Mobile Ads plug-in: an ad service, not rebuilt. No ad is fetched or drawn.
// Each request is answered on the next frame (Host.Post): banners, the interstitial and the rewarded
// video load; a video that is shown is watched to its end, which gives the reward and closes it. A
// full-screen ad covers the app as on the phone: the app is paused while it shows and resumed after.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { BANNER, SMART_BANNER }
public enum GoogleGender { MALE }
public enum GADInAppResolution { BACK }

public class GoogleMobileAdBanner
{
	public event Action<GoogleMobileAdBanner> OnLoadedAction = delegate { };
	public event Action<GoogleMobileAdBanner> OnFailedLoadingAction = delegate { };
	public readonly TextAnchor anchor;
	public int width, height, x, y;
	public bool IsLoaded { get; private set; }
	public bool IsOnScreen { get; private set; }

	internal GoogleMobileAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		this.anchor = anchor;
		Host.Post(() =>
		{
			width = size == GADBannerSize.SMART_BANNER ? Screen.width : 320;
			height = 50;
			IsLoaded = true;
			OnLoadedAction(this);
		});
	}

	public void SetBannerPosition(int x, int y) { this.x = x; this.y = y; }
	public void Show() { if (IsLoaded) IsOnScreen = true; }
	public void Hide() { IsOnScreen = false; }
}

public static class GoogleMobileAd
{
	public static event Action OnInterstitialLoaded = delegate { };
	public static event Action OnInterstitialOpened = delegate { };
	public static event Action OnInterstitialClosed = delegate { };
	public static event Action<int> OnInterstitialFailedLoading = delegate { };
	public static event Action<int> OnRewardedVideoAdFailedToLoad = delegate { };
	public static event Action OnRewardedVideoLoaded = delegate { };
	public static event Action OnRewardedVideoAdClosed = delegate { };
	public static event Action<string> OnAdInAppRequest = delegate { };
	public static event Action<string, int> OnRewarded = delegate { };

	public static bool IsInited { get; private set; }
	public static readonly List<GoogleMobileAdBanner> banners = new List<GoogleMobileAdBanner>();
	public static bool IsInterstitialReady { get; private set; }
	public static bool IsInterstitialOnScreen { get; private set; }
	public static bool IsRewardedVideoReady { get; private set; }
	public static int rewardedVideosWatched { get; private set; }

	static GoogleMobileAd() { Host.OnReset += Clear; }
	static void Clear()
	{
		OnInterstitialLoaded = OnInterstitialOpened = OnInterstitialClosed = OnRewardedVideoLoaded = OnRewardedVideoAdClosed = delegate { };
		OnInterstitialFailedLoading = OnRewardedVideoAdFailedToLoad = delegate { };
		OnAdInAppRequest = delegate { };
		OnRewarded = delegate { };
		IsInited = IsInterstitialReady = IsInterstitialOnScreen = IsRewardedVideoReady = false;
		rewardedVideosWatched = 0;
		banners.Clear();
	}

	public static void Init() { IsInited = true; }
	// Targeting is the ad server's business: nothing here uses it.
	public static void SetGender(GoogleGender value) { }
	public static void AddKeyword(string keyword) { }
	public static void TagForChildDirectedTreatment(bool value) { }

	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		var banner = new GoogleMobileAdBanner(anchor, size);
		banners.Add(banner);
		return banner;
	}

	public static void LoadInterstitialAd()
	{
		Host.Post(() =>
		{
			IsInterstitialReady = true;
			OnInterstitialLoaded();
		});
	}

	/// <summary>Opens on the next frame and is closed by the player the frame after.</summary>
	public static void ShowInterstitialAd()
	{
		if (!IsInterstitialReady) return;
		IsInterstitialReady = false;
		Host.ApplicationPause(true);
		Host.Post(() =>
		{
			IsInterstitialOnScreen = true;
			OnInterstitialOpened();
			Host.Post(() =>
			{
				IsInterstitialOnScreen = false;
				OnInterstitialClosed();
				Host.ApplicationPause(false);
			});
		});
	}

	public static void LoadRewardedVideo()
	{
		Host.Post(() =>
		{
			IsRewardedVideoReady = true;
			OnRewardedVideoLoaded();
		});
	}

	public static void ShowRewardedVideo()
	{
		if (!IsRewardedVideoReady) return;
		IsRewardedVideoReady = false;
		Host.ApplicationPause(true);
		Host.Post(() =>
		{
			rewardedVideosWatched++;
			OnRewarded("revive", 1);
			OnRewardedVideoAdClosed();
			Host.ApplicationPause(false);
		});
	}

	public static void RecordInAppResolution(GADInAppResolution resolution) { }
}
