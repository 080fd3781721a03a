using UnityEngine;

public class AdMobManager : MonoBehaviour {

	public GameObject m_CIBanner;
    GoogleMobileAdBanner banner1;
    GoogleMobileAdBanner banner2;

    public static bool showAdmob = false;

    private static AdMobManager _Instance = null;

    private bool _BannerShow;
    private bool _InitLoding;
    
    public static bool video_load = false;


    public static bool VIDEO_LOAD {
        set
        {
            video_load = value;
            _Instance.UpdateVideoButton(value);
        }
        get
        {
            return video_load;
        }
    }

    public GameObject[] VIDEO_BUTTON;

    public void UpdateVideoButton(bool active)
    {
        for (int i = 0; i < VIDEO_BUTTON.Length; ++i)
        {
            VIDEO_BUTTON[i].SetActive(active);
        }
    }
    void Awake()
    {
        _Instance = this;
    }
    public static AdMobManager Inst()
    {
        return _Instance;
    }
    public void BannerShow()
    {
        if (banner1 != null)
        {
            int x = (Screen.width - banner1.width) / 2;
            banner1.SetBannerPosition(x, 50);
            banner1.Show();
            _BannerShow = true;
        }
    }

    public void RouletteBannerShow()
    {
        if (banner1 != null)
        {
            int x = (Screen.width - banner1.width) / 2;
            int y = Screen.height - banner1.height;
            banner1.SetBannerPosition(x, y-60);
            banner1.Show();
            _BannerShow = true;
        }
    }

    public bool BannerHide()
    {
        _BannerShow = false;
        if (banner1 == null || banner1.IsLoaded == false) return false;
        banner1.Hide();
        return true;
    }

    //배너 요청
    void RequestBanner()
    {
    }

    //Video 광고를 불러온다.
    void LoadRewardedVideoAd()
    {
        GoogleMobileAd.LoadRewardedVideo();
    }

    //비디오를 보여준다
    public static void ShowRewardedVideoAd()
    {
        GoogleMobileAd.ShowRewardedVideo();
        Debug.Log("ShowRewardedVideoAd");
        VIDEO_LOAD = false;
        showAdmob = true;
    }



    // 핸들러
    void HandleOnRewardedVideoAdClosed()
    {
        Debug.Log("HandleOnRewardedVideoAdClosed");
        LoadRewardedVideoAd();
    }

	void OnRewardedVideoAdFailedToLoad(int failed)
	{
        Debug.Log("OnRewardedVideoAdFailedToLoad :" + failed);
    }

	void OnRewardedVideoAdLeftApplication()
	{
        Debug.Log("OnRewardedVideoAdLeftApplication");
    }

    void OnRewardedVideoAdOpened()
    {
        Debug.Log("OnRewardedVideoAdOpened");
    }

    void OnRewardedVideoStarted()
    {
        Debug.Log("OnRewardedVideoStarted");
    }

    public static void HandleOnRewardedVideoLoaded()
    {
        Debug.Log("HandleOnRewardedVideoLoaded");
        VIDEO_LOAD = true;
    }
    void OnRewardedVideoAdFailedToLoadListner(int errorCode)
    {
        OnRewardedVideoAdFailedToLoad(errorCode);
    }

    void OnInterstitialFailedLoadingListner(int errorCode)
    {
        Debug.Log("OnRewardedVideoAdFailedToLoad :" + errorCode);
    }

    void OnBannerLoadedAction(GoogleMobileAdBanner banner)
    {
        m_CIBanner.SetActive(false);
        banner.OnLoadedAction -= OnBannerLoadedAction;
        banner.Show();
    }

    bool IsInterstisialsAdReady = false;

    /// <summary>
    /// 전면광고를 보여준다.
    /// </summary>
    public static void ShowInterstitial()
    {
        GoogleMobileAd.ShowInterstitialAd();
        showAdmob = true;
    }
    public void ShowFullBannser()
    {
    }
    private void OnInterstisialsClosed()
    {
        GoogleMobileAd.LoadInterstitialAd();
    }

    void OnBannerLoadedFalseAction2(GoogleMobileAdBanner banner)
    {
        banner.OnFailedLoadingAction -= OnBannerLoadedFalseAction2;
        Debug.Log("OnBannerLoadedFalseAction :");

    }

    void OnBannerLoadedAction2(GoogleMobileAdBanner banner)
    {
        banner.OnLoadedAction -= OnBannerLoadedAction2;
        banner.Hide();
        Debug.Log("OnBannerLoadedAction :" + banner);
    }

    /// <summary>
    /// 배너 보여주기
    /// </summary>
    /// <param name="show"></param>
    public void LowerCenterBanner(bool show)
    {
        if (banner2 == null) return;

        if (show)
        {            
            banner2.Show();
        }
        else
        {            
            banner2.Hide();
        }
    }
    // Use this for initialization
    void Start () {
        VIDEO_LOAD = false;
#if UNITY_ANDROID || UNITY_EDITOR
        GoogleMobileAd.Init();
        GoogleMobileAd.SetGender(GoogleGender.MALE);
        GoogleMobileAd.AddKeyword( "game");
        GoogleMobileAd.TagForChildDirectedTreatment(false);

        GoogleMobileAd.OnInterstitialLoaded += OnInterstisialsLoaded;
        GoogleMobileAd.OnInterstitialOpened += OnInterstisialsOpen;
        GoogleMobileAd.OnInterstitialClosed += OnInterstisialsClosed;
        GoogleMobileAd.OnInterstitialFailedLoading += OnInterstitialFailedLoadingListner;

        GoogleMobileAd.OnRewardedVideoAdFailedToLoad += OnRewardedVideoAdFailedToLoadListner;
        GoogleMobileAd.OnRewardedVideoLoaded += HandleOnRewardedVideoLoaded;
        GoogleMobileAd.OnRewardedVideoAdClosed += HandleOnRewardedVideoAdClosed;
        
        GoogleMobileAd.OnAdInAppRequest += OnInAppRequest;
        GoogleMobileAd.OnRewarded += OnRewardedListner;

        banner1 = GoogleMobileAd.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER );
        banner1.OnLoadedAction += OnBannerLoadedAction;

        banner2 = GoogleMobileAd.CreateAdBanner(TextAnchor.MiddleCenter, GADBannerSize.BANNER);
        banner2.OnLoadedAction += OnBannerLoadedAction2;
        banner2.OnFailedLoadingAction += OnBannerLoadedFalseAction2;

        GoogleMobileAd.LoadInterstitialAd();
        LoadRewardedVideoAd();
#endif
    }

    // The ad events are static: a destroyed manager lets go of them, so a scene loaded again
    // does not answer each ad twice.
    void OnDestroy()
    {
        GoogleMobileAd.OnInterstitialLoaded -= OnInterstisialsLoaded;
        GoogleMobileAd.OnInterstitialOpened -= OnInterstisialsOpen;
        GoogleMobileAd.OnInterstitialClosed -= OnInterstisialsClosed;
        GoogleMobileAd.OnInterstitialFailedLoading -= OnInterstitialFailedLoadingListner;
        GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= OnRewardedVideoAdFailedToLoadListner;
        GoogleMobileAd.OnRewardedVideoLoaded -= HandleOnRewardedVideoLoaded;
        GoogleMobileAd.OnRewardedVideoAdClosed -= HandleOnRewardedVideoAdClosed;
        GoogleMobileAd.OnAdInAppRequest -= OnInAppRequest;
        GoogleMobileAd.OnRewarded -= OnRewardedListner;
    }

    void OnRewardedListner(string itemId, int count)
    {
        IsInterstisialsAdReady = false;
        Debug.Log("itemId " + itemId + " count" + count);
        SceneManager.Inst().RevivePlay();        
    }

    void OnInterstisialsLoaded()
    {
        IsInterstisialsAdReady = true;
    }
    void OnInterstisialsOpen()
    {
        IsInterstisialsAdReady = false;
    }
    void OnInAppRequest(string productId)
    {
        GoogleMobileAd.RecordInAppResolution(GADInAppResolution.BACK);
    }
}
