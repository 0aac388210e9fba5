// The host's part: what Unity does when it plays the app's scene, with the server stand-in behind it.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays one scene against a fresh local AppServer and echoes the listened fields and events as
/// "&gt; " lines; its fields are public so the host and tests can drive and inspect it.
/// </summary>
public class AppScene : IDisposable
{
	public readonly AppServer server;
	public readonly Scene scene = new Scene();
	public readonly MainModel model;
	public readonly MainController controller;
	public readonly AdmobModel ads;
	public readonly Counter counter;
	public readonly Text countertext = new Text();
	public readonly Text counteranim = new Text();

	// modelFields: serialized fields of MainModel set after the scene's own
	public AppScene(string historyFile = null, params (string, object)[] modelFields) {
		// The server comes first, because its url, which holds a free port, is built into the
		// model's URLs below.
		server = new AppServer(historyFile);
		Application.productName = "Currency Miner";
		Application.identifier = "com.evledex.currencyminer";
		// Scene.Add sets the pairs in order, so caller modelFields placed after the defaults
		// overwrite them by name; for example, ("serverRegisterURL", other.url + "missing") sends
		// registration to another server.
		model = scene.Add<MainModel>(new (string, object)[] {
			("serverVerificationURL", server.url + "verify"),
			("serverRegisterURL", server.url + "register"),
			("serverLoginURL", server.url + "login"),
			("serverActivityURL", server.url + "activity"),
			("currencyHistoryURL", server.url + "history"),
			("serverWalletURL", server.url + "wallet"),
			("promoMessage", "promo_message"),
			("currencyID", "ETH"),
		}.Concat(modelFields).ToArray());
		controller = scene.Add<MainController>(("model", model), ("activityDuration", 1f));
		// Each "x.use" path sets use inside the field x, creating that object first if it is null.
		ads = scene.Add<AdmobModel>(("banner.use", true), ("interstitial.use", true), ("rewarded.use", true), ("native.use", true));
		counter = scene.Add<Counter>(("countertext", countertext), ("counteranim", counteranim), ("counteranimcontrol", new Animator()));

		// Every listener is attached before scene.Play, which runs Awake, OnEnable and Start at
		// once, so nothing raised from then on goes unprinted.
		controller.PromoCode.AddListener(v => Print("PromoCode = " + v));
		controller.PaymentInfo.AddListener(v => Print("PaymentInfo = " + v));
		controller.UsersInvited.AddListener(v => Print("UsersInvited = " + v));
		controller.CurrencyModifier.AddListener(v => Print("CurrencyModifier = " + v));
		controller.PaymentInfoSent.AddListener(v => Print("PaymentInfoSent = " + v));
		// The counter is updated before printing, so the line shows both texts as Counter left
		// them.
		controller.CurrencyEarned.AddListener(v => {
			counter.UpdateEarnings(v);
			Print("CurrencyEarned = " + v + "; counter: " + countertext.text + " " + counteranim.text);
		});
		foreach(var (name, e) in new[] {
			("OnInitialized", controller.OnInitialized), ("OnVerificationFailed", controller.OnVerificationFailed),
			("OnVerificationSuccess", controller.OnVerificationSuccess), ("OnRegisterFailed", controller.OnRegisterFailed),
			("OnRegisterSuccess", controller.OnRegisterSuccess), ("OnLoginFailed", controller.OnLoginFailed),
			("OnLoginSuccess", controller.OnLoginSuccess), ("OnUpdateActivityFailed", controller.OnUpdateActivityFailed),
			("OnUpdateActivitySuccess", controller.OnUpdateActivitySuccess), ("OnRewardedVideoFinished", ads.OnRewardedVideoFinished),
		}) {
			// Each lambda captures its own iteration's name, so every event prints its own label.
			e.AddListener(() => Print(name));
		}
		scene.Play();
	}

	static void Print(string line) {
		Console.WriteLine("> " + line);
	}

	// runs frames for that long, or until no coroutine runs
	public void Run(double seconds = 10, bool untilIdle = true) {
		var clock = Stopwatch.StartNew();
		// The do-while runs one frame even for 0 seconds; with untilIdle false it runs the whole
		// time so timed invokes fire, and the 10 ms sleep allows about a hundred frames a second
		// at most.
		do {
			scene.Frame();
			Thread.Sleep(10);
		} while(clock.Elapsed.TotalSeconds < seconds && (scene.Busy || !untilIdle));
	}

	public void Dispose() {
		server.Dispose();
	}
}
