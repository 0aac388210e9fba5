// Stand-in for the app's server: HTTP on 127.0.0.1, users kept in memory by the device's "x",
// answering with the field names that MainModel reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public class AppServer : IDisposable
{
	class User
	{
		public string promoCode;
		public string wallet = string.Empty;
		public int refsCount;
		public float modifier = 1;
		public float balance;
	}

	readonly Dictionary<string, User> users = new Dictionary<string, User>();
	readonly HttpListener listener = new HttpListener();
	readonly string historyFile;
	public readonly string url;

	// historyFile: the JSON that GET history serves; none, no days
	public AppServer(string historyFile) {
		this.historyFile = historyFile;
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve() {
		while(listener.IsListening) {
			var context = await listener.GetContextAsync();
			var body = Encoding.UTF8.GetBytes(Answer(context.Request, context.Response));
			context.Response.OutputStream.Write(body);
			context.Response.Close();
		}
	}

	string Answer(HttpListenerRequest request, HttpListenerResponse response) {
		var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
		var x = form["x"] ?? string.Empty;
		users.TryGetValue(x, out var user);
		switch(request.HttpMethod + " " + request.Url.AbsolutePath) {
			case "POST /verify":
				return Result(user != null);
			case "POST /register":
				return Register(x, form["pc"], user);
			case "POST /login":
				return user == null ? Result(false) : Fields(user, true);
			case "POST /activity":
				if(user == null) {
					return Result(false);
				}
				user.balance += 0.0001f * user.modifier;
				return Fields(user, false);
			case "POST /wallet":
				if(user == null || string.IsNullOrEmpty(form["w"])) {
					return Result(false);
				}
				user.wallet = form["w"];
				return Result(true);
			case "GET /history":
				return File.Exists(historyFile) ? File.ReadAllText(historyFile) : "{\"Data\":[]}";
		}
		response.StatusCode = 404;
		return "not found";
	}

	string Register(string x, string invitation, User user) {
		User inviter = null;
		foreach(var other in users.Values) {
			if(other.promoCode == invitation) {
				inviter = other;
			}
		}
		if(user != null || invitation != null && inviter == null) {
			return Result(false);
		}
		users[x] = new User { promoCode = "P" + (users.Count + 1).ToString("D4") };
		if(inviter != null) {
			inviter.refsCount++;
			inviter.modifier = 1 + inviter.refsCount;
		}
		return Result(true);
	}

	static string Result(bool result) {
		return JsonSerializer.Serialize(new { result });
	}

	static string Fields(User user, bool login) {
		var fields = new Dictionary<string, object> {
			["result"] = true,
			["refs_\u0441ount"] = user.refsCount,
			["modifier"] = user.modifier,
			["balanse"] = user.balance,
		};
		if(login) {
			fields["promo_code"] = user.promoCode;
			fields["wallet"] = user.wallet;
		}
		return JsonSerializer.Serialize(fields);
	}

	public void Dispose() {
		listener.Stop();
	}
}
