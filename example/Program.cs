// The start: plays the app's scene and reads commands, one a line, each pressing one button.
using System;
using UnityEngine;

// The optional first argument is the history JSON file; using disposes the scene, and with it the
// server, when the loop ends.
using var app = new AppScene(args.Length > 0 ? args[0] : null);
Console.WriteLine("device " + SystemInfo.deviceUniqueIdentifier);
// Frames run until the start coroutines end, so the first verification is done before input is
// read.
app.Run();
string line;
while((line = Console.ReadLine()) != null && line != "quit") {
	// A limit of two parts keeps the rest of the line as one argument: "wallet my card" gives "my
	// card", and a bare command gives an empty one.
	var words = line.Split(' ', 2);
	var arg = words.Length > 1 ? words[1] : string.Empty;
	switch(words[0]) {
		case "promo": app.controller.SetInvitationPromoCode(arg); break;
		case "register": app.controller.RegisterWithPromoCode(); break;
		case "register-simple": app.controller.RegisterSimple(); break;
		case "login": app.controller.Login(); break;
		case "earn": app.controller.Earn(arg == "on"); break;
		case "wallet": app.controller.SetPaymentInfo(arg); break;
		case "send-wallet": app.controller.SendPaymentInfo(); break;
		case "share": app.controller.SendPromo(); break;
		case "interstitial": Console.WriteLine("ShowInterstitial: " + app.ads.ShowInterstitial()); break;
		case "rewarded": app.ads.ShowRewardedVideo(); break;
		case "native": app.ads.ShowNativeAd(); break;
		case "device": SystemInfo.deviceUniqueIdentifier = arg; break;
		// A wait without a number falls through to default and prints the list.
		case "wait" when double.TryParse(arg, out var seconds): app.Run(seconds, false); break;
		case "history":
			foreach(var day in app.controller.GetHistoryData()) {
				Console.WriteLine("day " + day.time + ": close " + day.close);
			}
			break;
		default: Console.WriteLine("commands: promo CODE, register, register-simple, login, earn on|off, wallet TEXT, send-wallet, history, share, interstitial, rewarded, native, device ID, wait SECONDS, quit"); break;
	}
	// Frames run until idle after every line, including unknown ones, so answers arrive before the
	// next command.
	app.Run();
}
