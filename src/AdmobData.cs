/*
 * Holds one object for each ad kind and a parameterless rewarded-video event, all as plain public
 * fields.
 */
using Evledex.MVC;
using GoogleMobileAds.Api;

public class AdmobData
{
	public BannerView banner;
	public InterstitialAd interstitial;
	public RewardBasedVideoAd rewarded;
	public NativeExpressAdView native;
	public ModelEvent onRewardedVideoFinished = new ModelEvent();
}
