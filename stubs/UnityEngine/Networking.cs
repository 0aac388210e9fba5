// Stand-in for Unity's web requests: real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class AsyncOperation
	{
		readonly Task task;

		internal AsyncOperation(Task task) {
			this.task = task;
		}

		public bool isDone => task.IsCompleted;
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public string text = string.Empty;
	}

	public class UnityWebRequest
	{
		static readonly HttpClient client = new HttpClient();
		readonly Func<Task<HttpResponseMessage>> send;

		public bool isNetworkError;
		public bool isHttpError;
		public readonly DownloadHandler downloadHandler = new DownloadHandler();

		UnityWebRequest(Func<Task<HttpResponseMessage>> send) {
			this.send = send;
		}

		public static UnityWebRequest Post(string uri, WWWForm form) {
			return new UnityWebRequest(() => client.PostAsync(uri, new FormUrlEncodedContent(form.fields)));
		}

		public static UnityWebRequest Get(string uri) {
			return new UnityWebRequest(() => client.GetAsync(uri));
		}

		public AsyncOperation Send() {
			return new AsyncOperation(Run());
		}

		async Task Run() {
			try {
				var response = await send();
				downloadHandler.text = await response.Content.ReadAsStringAsync();
				isHttpError = (int)response.StatusCode >= 400;
			} catch(Exception) {
				isNetworkError = true;
			}
		}
	}
}
