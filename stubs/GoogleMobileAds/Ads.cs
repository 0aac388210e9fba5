// Stand-in for the Google Mobile Ads (AdMob) plug-in: there is no ad network here.
// LoadAd makes an ad loaded and logs it; Show logs a loaded ad, and the rewarded video then rewards.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Center }

	public static class MobileAds
	{
		public static void Initialize(string appId) {
			Debug.Log("MobileAds initialized: " + appId);
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize(0, 0);

		public AdSize(int width, int height) {}
	}

	public class Reward : EventArgs {}

	// the stand-in's own part that every ad shares
	public class Ad
	{
		protected string adUnitId;
		bool loaded;

		protected Ad(string adUnitId) {
			this.adUnitId = adUnitId;
		}

		/// <summary>
		/// Loaded at once here; the plug-in loads over the network and reports later.
		/// </summary>
		public void LoadAd(AdRequest request) {
			loaded = true;
			Debug.Log(this + " loaded");
		}

		public bool IsLoaded() {
			return loaded;
		}

		public void Show() {
			if(loaded) {
				Debug.Log(this + " shown");
				OnShown();
			}
		}

		protected virtual void OnShown() {}

		public override string ToString() {
			return GetType().Name + " " + adUnitId;
		}
	}

	public class BannerView : Ad
	{
		public BannerView(string adUnitId, AdSize size, AdPosition position) : base(adUnitId) {}
	}

	public class NativeExpressAdView : Ad
	{
		public NativeExpressAdView(string adUnitId, AdSize size, AdPosition position) : base(adUnitId) {}
	}

	public class InterstitialAd : Ad
	{
		public InterstitialAd(string adUnitId) : base(adUnitId) {}
	}

	public class RewardBasedVideoAd : Ad
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
		public event EventHandler<Reward> OnAdRewarded;

		RewardBasedVideoAd() : base(null) {}

		public void LoadAd(AdRequest request, string adUnitId) {
			this.adUnitId = adUnitId;
			LoadAd(request);
		}

		protected override void OnShown() {
			OnAdRewarded?.Invoke(this, new Reward());
		}
	}
}

// the plug-in's Unity Ads mediation adapter; the app only names its namespace
namespace GoogleMobileAds.Api.Mediation.UnityAds
{
	public static class UnityAds {}
}
