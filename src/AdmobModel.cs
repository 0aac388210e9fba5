using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evledex.MVC;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.UnityAds;

public class AdmobModel : ModelBase<AdmobData>
{
    [SerializeField] string app_ID = "APP_ID";
    [SerializeField] AdBanner banner;
    [SerializeField] AdUnit interstitial;
    [SerializeField] AdUnit rewarded;
    [SerializeField] AdUnit native;

    [System.Serializable]
    class AdUnit
    {
        [SerializeField] string androidID = "ANDROID_ID";
        [SerializeField] string iosID = "IOS_ID";
        public bool use;
        public string ID {
            get {
                return GetID();
            }
        }

        string GetID() {
            #if UNITY_EDITOR
            return "unused";
            #elif UNITY_ANDROID
            return androidID;
            #elif UNITY_IPHONE
            return iosID;
            #else
            return  "unexpected_platform";
            #endif
        }
    }

    [System.Serializable]
    class AdBanner : AdUnit
    {
        public AdPosition position;
    }

    public IViewEvent OnRewardedVideoFinished {
        get {
            return data.onRewardedVideoFinished;
        }
    }

    void RequestBanner() {
        data.banner = new BannerView(banner.ID, AdSize.SmartBanner, banner.position);
        AdRequest request = new AdRequest.Builder().Build();
        data.banner.LoadAd(request);
    }

    void RequestInterstitial() {
        data.interstitial = new InterstitialAd(interstitial.ID);
        AdRequest request = new AdRequest.Builder().Build();
        data.interstitial.LoadAd(request);
    }

    void RequestRewarded() {
        data.rewarded = RewardBasedVideoAd.Instance;
        AdRequest request = new AdRequest.Builder().Build();
        data.rewarded.LoadAd(request, rewarded.ID);
    }

    AdSize Get1200x1200Size() {
        int sizeX = Screen.width > 1200 ? 1200 : Screen.width;
        int sizeY = Screen.height > 1200 ? 1200 : Screen.height;
        return new AdSize(sizeX, sizeY);
    }

    void RequestNative() {
        data.native = new NativeExpressAdView(native.ID, Get1200x1200Size(), AdPosition.Center);
        AdRequest request = new AdRequest.Builder().Build();
        data.native.LoadAd(request);
    }

    protected override IEnumerator Init()
    {
        MobileAds.Initialize(app_ID);
        
        if(banner.use) {
            RequestBanner();
        }

        if(interstitial.use) {
            RequestInterstitial();
        }

        if(rewarded.use) {
            RequestRewarded();
            data.rewarded.OnAdRewarded += (sender, e)=> {
		        data.onRewardedVideoFinished.Call();
            };
        }

        if(native.use) {
            RequestNative();
        }

        yield break;
    }

    //UI methods
    
    public bool ShowInterstitial() {
        if(data.interstitial.IsLoaded()) {
            data.interstitial.Show();
            RequestInterstitial();
            return true;
        }
        return false;
    }

    public void ShowRewardedVideo() {
        if(data.rewarded.IsLoaded()) {
            data.rewarded.Show();
            RequestRewarded();
        }
    }

    public void ShowNativeAd() {
        data.native.Show();
    }
}
