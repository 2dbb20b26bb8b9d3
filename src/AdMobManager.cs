using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdMobManager : MonoBehaviour {
    private bool m_bRewardComplate;
    private bool m_bBannerViewHandle;
    private bool m_bBannerViewHandle2;
    private bool m_bHide;
    private bool m_bHide2;
    private BannerView bannerView;
    private BannerView bannerView2;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    private AdRequest adRequest;
    private int m_iRequestBannerCount;
    private int m_iRequestBannerCount2;

    private void OnDestroy() {
        DestroyBanner1();
        DestroyBanner2();
    }

    private void Awake() {
        DontDestroyOnLoad(this);
    }

    private void Start() {

#if UNITY_ANDROID
        string strGradeKey = "YOUR_ADMOB_APP_ID";
#elif UNITY_IPHONE
            string strGradeKey = "YOUR_ADMOB_APP_ID";
#else
            string strGradeKey = "unexpected_platform";
#endif
        MobileAds.SetiOSAppPauseOnBackground(true);

        MobileAds.Initialize(strGradeKey);

        {
            rewardBasedVideo = RewardBasedVideoAd.Instance;

            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            RequestRewardBasedVideo();
        }
    }

    public void Init() {}

    private void Update() {
        if (m_bRewardComplate) {
            m_bRewardComplate = false;
            var clsOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            clsOptionControl.pUI.MovieSuccess(COptionControl.e_SelectVideoAds.admob);
        }
    }

    public void RequestBanner(bool bHide = false) {
        if (m_iRequestBannerCount >= 5) return;

#if UNITY_ANDROID
        string strGradeID = "YOUR_ADMOB_BANNER_ID";
#elif UNITY_IPHONE
                string strGradeID = "YOUR_ADMOB_BANNER_ID";
#else
                string strGradeID = "unexpected_platform";
#endif

        if (bannerView == null) {
            bannerView = new BannerView(strGradeID, AdSize.Banner, AdPosition.Bottom);

            bannerView.OnAdLoaded += HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            bannerView.OnAdOpening += HandleOnAdOpened;
            bannerView.OnAdClosed += HandleOnAdClosed;
            bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        }

        bannerView.LoadAd(createAdRequest());
        ++m_iRequestBannerCount;
        m_bHide = bHide;
    }

    public void RequestBanner2(bool bHide = false) {
#if UNITY_ANDROID
        string strGradeID = "YOUR_ADMOB_BANNER_ID";
#elif UNITY_IPHONE
                string strGradeID = "YOUR_ADMOB_BANNER_ID";
#else
                string strGradeID = "unexpected_platform";
#endif

        if (bannerView2 == null) {
            bannerView2 = new BannerView(strGradeID, AdSize.MediumRectangle, AdPosition.Bottom);

            bannerView2.OnAdLoaded += HandleOnAdLoaded2;
            bannerView2.OnAdFailedToLoad += HandleOnAdFailedToLoad2;
            bannerView2.OnAdOpening += HandleOnAdOpened2;
            bannerView2.OnAdClosed += HandleOnAdClosed2;
            bannerView2.OnAdLeavingApplication += HandleOnAdLeavingApplication2;
        }

        bannerView2.LoadAd(createAdRequest());
        m_bHide2 = bHide;
    }

    public void ShowBanner1() {
        if (bannerView != null && m_bBannerViewHandle) {
            bannerView.Show();
        }
    }

    public void ShowBanner2() {
        if (bannerView2 != null && m_bBannerViewHandle2) {
            bannerView2.Show();
        }
    }

    public void DestroyBanner1() {
        if (bannerView != null && m_bBannerViewHandle) {
            bannerView.Destroy();
            bannerView = null;
            m_bBannerViewHandle = false;
        }
    }

    public void DestroyBanner2() {
        if (bannerView2 != null && m_bBannerViewHandle2) {
            bannerView2.Destroy();
            bannerView2 = null;
            m_bBannerViewHandle2 = false;
        }
    }

    public void DestroyInterstitial() {
        if (interstitial != null) interstitial.Destroy();
    }

    public void HideBanner1() {
        if (bannerView != null && m_bBannerViewHandle) bannerView.Hide();
    }

    public void HideBanner2() {
        if (bannerView2 != null && m_bBannerViewHandle2) bannerView2.Hide();
    }

    public void HideInterstitial() {
        if (interstitial != null) {
            interstitial.Destroy();
            interstitial = null;

            RequestInterstitial();
        }
    }

    public void RequestInterstitial() {
#if UNITY_ANDROID
        string strGradeID = "YOUR_ADMOB_INTERSTITIAL_ID";
#elif UNITY_IPHONE
                string strGradeID = "YOUR_ADMOB_INTERSTITIAL_ID";
#else
                string strGradeID = "unexpected_platform";
#endif

        interstitial = new InterstitialAd(strGradeID);

        interstitial.OnAdLoaded += InterstitialAdHandleOnAdLoaded;
        interstitial.OnAdFailedToLoad += InterstitialAdHandleOnAdFailedToLoad;
        interstitial.OnAdOpening += InterstitialAdHandleOnAdOpened;
        interstitial.OnAdClosed += InterstitialAdHandleOnAdClosed;
        interstitial.OnAdLeavingApplication += InterstitialAdHandleOnAdLeavingApplication;

        interstitial.LoadAd(createAdRequest());
    }

    private AdRequest createAdRequest() {
        if (adRequest == null) {
            adRequest = new AdRequest.Builder()
                .AddKeyword("game")
                .AddKeyword("action")
                .AddKeyword("demong")
                .AddKeyword("hunter")
                .AddKeyword("dungeonbreakers")
                .AddKeyword("idle")
                .AddKeyword("dungeon")
                .AddKeyword("breakers")
                .SetGender(Gender.Unknown)
                .TagForChildDirectedTreatment(false)
                .AddExtra("color_bg", "9B30FF").Build();
        }

        return adRequest;
    }

    public void ShowInterstitial() {
        if (interstitial != null && interstitial.IsLoaded()) interstitial.Show();
    }

    public void HandleOnAdLoaded(object sender, EventArgs args) {
        m_bBannerViewHandle = true;

        if (m_bHide) {
            bannerView.Hide();
        }
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
        RequestBanner(true);
    }

    public void HandleOnAdOpened(object sender, EventArgs args) {}

    public void HandleOnAdClosed(object sender, EventArgs args) {}

    public void HandleOnAdLeavingApplication(object sender, EventArgs args) {}

    public void HandleOnAdLoaded2(object sender, EventArgs args) {
        m_bBannerViewHandle2 = true;
        m_iRequestBannerCount2 = 0;

        if (m_bHide2) {
            bannerView2.Hide();
        }
    }

    public void HandleOnAdFailedToLoad2(object sender, AdFailedToLoadEventArgs args) {
        if (m_iRequestBannerCount2 >= 5) return;
        ++m_iRequestBannerCount2;
        RequestBanner2(true);
    }

    public void HandleOnAdOpened2(object sender, EventArgs args) {}

    public void HandleOnAdClosed2(object sender, EventArgs args) {}

    public void HandleOnAdLeavingApplication2(object sender, EventArgs args) {}

    public void InterstitialAdHandleOnAdLoaded(object sender, EventArgs args) {}

    public void InterstitialAdHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {}

    public void InterstitialAdHandleOnAdOpened(object sender, EventArgs args) {}

    public void InterstitialAdHandleOnAdClosed(object sender, EventArgs args) {}

    public void InterstitialAdHandleOnAdLeavingApplication(object sender, EventArgs args) {}

    private void RequestRewardBasedVideo() {
        #if UNITY_ANDROID
            string strGradeID = "YOUR_ADMOB_REWARDED_ID";
        #elif UNITY_IPHONE
                string strGradeID = "YOUR_ADMOB_REWARDED_ID";
        #else
                string strGradeID = "unexpected_platform";
        #endif

        rewardBasedVideo.LoadAd(createAdRequest(), strGradeID);
    }

    public bool IsReadyVideo() {
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded()) {
            return true;
        }

        return false;
    }

    public void UserOptToWatchAd() {
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded()) {
            rewardBasedVideo.Show();
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args) {}

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) {}

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args) {
        COptionControl clsOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        clsOptionControl.pUI.EH_btn_popup_empty();
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args) {
        COptionControl clsOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        clsOptionControl.pUI.EH_btn_popup_empty();
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
        COptionControl clsOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        clsOptionControl.pUI.EH_btn_popup_empty();

        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args) {
        string strType = args.Type;
        double dAmount = args.Amount;

        m_bRewardComplate = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) {}
}
