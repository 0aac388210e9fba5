/*
 * xUnit tests that drive AppScene against its local server: most build a scene, call controller,
 * model or ads methods, and run frames. They then check controller field values and the "> " lines
 * that AppScene prints. The constructor redirects Console.Out into a StringWriter, and Dispose
 * restores it and stops the server, so output is searched by text or counted with Count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evledex.MVC;
using UnityEngine;
using Xunit;

// the scenes share the engine's statics and the console
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	AppScene app;

	public AppTests() {
		// xUnit makes a new instance for every test, so each capture holds only that test's
		// output.
		Console.SetOut(output);
	}

	public void Dispose() {
		Console.SetOut(console);
		// app stays null in tests that never build a scene.
		app?.Dispose();
	}

	string Output => output.ToString();

	int Count(string text) {
		// Splitting on the text gives one more piece than it has matches: "> X and > X" splits on
		// "> X" into three pieces, which counts as 2.
		return Output.Split(text).Length - 1;
	}

	/// <summary>
	/// Running until idle lets the start-up verification finish before the test acts.
	/// </summary>
	void Start(string historyFile = null, params (string, object)[] modelFields) {
		app = new AppScene(historyFile, modelFields);
		app.Run();
	}

	void Register(string device, string promoCode = null) {
		// The device identifier is switched first, so each call registers as a different device.
		SystemInfo.deviceUniqueIdentifier = device;
		if(promoCode == null) {
			app.controller.RegisterSimple();
		} else {
			app.controller.SetInvitationPromoCode(promoCode);
			app.controller.RegisterWithPromoCode();
		}
		app.Run();
	}

	[Fact]
	public void FieldsAndEventsTellTheirListeners() {
		var field = new ModelIntField(string.Empty);
		var values = new List<int>();
		field.AddListener(values.Add);
		field.SetValue(3);
		// Init re-sends the stored 3, so the listener receives it twice.
		field.Init();
		Assert.Equal(new[] { 3, 3 }, values);

		var e = new ModelEvent();
		var calls = 0;
		Action listener = () => calls++;
		e.AddListener(listener);
		e.Call();
		e.RemoveListener(listener);
		// After removal this Call reaches no listener, so calls stays 1.
		e.Call();
		Assert.Equal(1, calls);
	}

	[Fact]
	public void TheStartShowsTheCommandsForAWaitWithoutSeconds() {
		Console.SetIn(new StringReader("wait soon\nquit\n"));
		// Runs the top-level program with no arguments: "wait soon" fails to parse and reaches the
		// default branch, then "quit" ends the loop.
		typeof(AppScene).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
		Assert.Contains("\ncommands: ", Output);
	}

	[Fact]
	public void StartUpWritesThePromoPictureThenVerifiesAnUnknownDevice() {
		var promo = Path.Combine(Application.persistentDataPath, "promo.jpg");
		// The file is deleted first so its presence afterwards proves this start wrote it.
		File.Delete(promo);
		app = new AppScene();
		// Checked before any frame runs, so OnInitialized has to come from a later frame.
		Assert.DoesNotContain("OnInitialized", Output);
		app.Run();
		Assert.True(File.Exists(promo));
		Assert.Contains("> OnInitialized\n> OnVerificationFailed\n", Output);
	}

	[Fact]
	public void RegisterSimpleLogsIn() {
		Start();
		SystemInfo.deviceUniqueIdentifier = "A";
		app.controller.Login();
		app.Run(1, false);
		// Count rather than Contains checks that the early login failed exactly once.
		Assert.Equal(1, Count("> OnLoginFailed"));
		Register("A");
		Assert.Contains("> OnRegisterSuccess\n", Output);
		Assert.EndsWith("> OnLoginSuccess\n", Output);
		Assert.NotEmpty(app.controller.PromoCode.Value);
		Assert.Equal(0, app.controller.UsersInvited.Value);
		Assert.Equal(0f, app.controller.CurrencyEarned.Value);
		Assert.Equal(1f, app.controller.CurrencyModifier.Value);
		Assert.Equal(string.Empty, app.controller.PaymentInfo.Value);
		Assert.Equal(1, app.controller.PaymentInfoSent.Value);
	}

	[Fact]
	public void APromoCodeRewardsItsOwnerAndAnUnknownOneIsRefused() {
		Start();
		Register("A");
		var code = app.controller.PromoCode.Value;
		// The second device joins with the first one's code, which counts one referral for the
		// first.
		Register("B", code);
		Assert.Equal(2, Count("> OnRegisterSuccess"));
		// No user holds "NOPE", so this registration is refused.
		Register("C", "NOPE");
		Assert.EndsWith("> OnRegisterFailed\n", Output);

		SystemInfo.deviceUniqueIdentifier = "A";
		app.model.VerifyUser();
		app.Run();
		Assert.Contains("> OnVerificationSuccess\n", Output);
		Assert.EndsWith("> OnLoginSuccess\n", Output);
		Assert.Equal(code, app.controller.PromoCode.Value);
		// The server sets the modifier to 1 plus the referrals, so one invited user gives 1 + 1 =
		// 2.
		Assert.Equal(1, app.controller.UsersInvited.Value);
		Assert.Equal(2f, app.controller.CurrencyModifier.Value);
	}

	[Fact]
	public void AnHttpErrorFailsTheRegistration() {
		// The second server supplies only a url; its unknown "missing" path answers 404, which
		// counts as an HTTP error.
		using var other = new AppServer(null);
		Start(null, ("serverRegisterURL", other.url + "missing"));
		Register("A");
		Assert.EndsWith("> OnRegisterFailed\n", Output);
	}

	[Fact]
	public void EarningReportsActivityUntilStopped() {
		Start();
		Register("A");
		app.controller.Earn(true);
		// A fixed 1.5 s lets the timed activity reports fire, and the following Run finishes the
		// requests still open.
		app.Run(1.5, false);
		app.Run();
		Assert.True(Count("> OnUpdateActivitySuccess") >= 2);
		var earned = app.controller.CurrencyEarned.Value;
		// With modifier 1, every successful report adds 0.0001, compared here to six decimal
		// places.
		Assert.Equal(0.0001f * Count("> OnUpdateActivitySuccess"), earned, 6);

		app.controller.Earn(false);
		app.Run(1.5, false);
		// Another 1.5 s after stopping must leave the earnings unchanged.
		Assert.Equal(earned, app.controller.CurrencyEarned.Value);
	}

	[Fact]
	public void TheCounterAnimatesOnlyAChange() {
		Start();
		Register("A");
		app.controller.Earn(true);
		app.Run();
		app.controller.Earn(false);
		app.controller.Login();
		app.Run();
		// Running only until idle counts one activity of 0.0001; the Login then reports the same
		// balance, so a single Up trigger shows that the repeat was not animated.
		Assert.Equal("0.00010000", app.countertext.text);
		Assert.Equal("+0.00010000", app.counteranim.text);
		Assert.Equal(1, Count("Animator trigger Up"));
	}

	[Fact]
	public void AWalletIsSentAndAnEmptyOneRefused() {
		Start();
		Register("A");
		app.controller.SetPaymentInfo("W-1");
		// Setting the wallet alone does not mark it as sent.
		Assert.Equal(0, app.controller.PaymentInfoSent.Value);
		app.controller.SendPaymentInfo();
		app.Run();
		Assert.Equal(1, app.controller.PaymentInfoSent.Value);

		app.controller.SetPaymentInfo(string.Empty);
		app.controller.SendPaymentInfo();
		app.Run();
		// The server refuses an empty wallet, so PaymentInfoSent drops to 0 while the stored
		// wallet is kept, as the login below shows.
		Assert.Equal(0, app.controller.PaymentInfoSent.Value);
		app.controller.Login();
		app.Run();
		Assert.Equal("W-1", app.controller.PaymentInfo.Value);
	}

	[Fact]
	public void TheHistoryHoldsTheServedDays() {
		var history = Path.GetTempFileName();
		// Two days, served unchanged by GET history, whose closes must come back in the same
		// order.
		File.WriteAllText(history, "{\"Data\":[{\"time\":1,\"close\":0.5},{\"time\":2,\"close\":0.75}]}");
		Start(history);
		Assert.Equal(new[] { 0.5f, 0.75f }, app.controller.GetHistoryData().Select(day => day.close));
	}

	[Fact]
	public void SharingSendsThePromoMessageCodeAndStoreLink() {
		Start();
		Register("A");
		app.controller.SendPromo();
		// The Android bridge logs the intent together with the calls made on it, so the whole
		// shared text can be matched in one piece.
		Assert.Contains("currentActivity.startActivity(android.content.Intent { setAction(ACTION_SEND); setType(text/plain); putExtra(EXTRA_TEXT, Earn coins with me! Join with my promo code: "
			+ app.controller.PromoCode.Value + "\nhttps://play.google.com/store/apps/details?id=" + Application.identifier + ") })", Output);
	}

	[Fact]
	public void AdsShowAndTheRewardedVideoRewards() {
		// No frames are run here: the ads work straight after construction.
		app = new AppScene();
		var rewarded = false;
		app.ads.OnRewardedVideoFinished.AddListener(() => rewarded = true);
		Assert.True(app.ads.ShowInterstitial());
		app.ads.ShowRewardedVideo();
		app.ads.ShowNativeAd();
		Assert.True(rewarded);
		Assert.Contains("BannerView ANDROID_ID loaded\n", Output);
		// The expected order shows the interstitial being loaded again right after it was shown.
		Assert.Contains("InterstitialAd ANDROID_ID shown\nInterstitialAd ANDROID_ID loaded\n", Output);
		Assert.Contains("NativeExpressAdView ANDROID_ID shown\n", Output);
	}
}
