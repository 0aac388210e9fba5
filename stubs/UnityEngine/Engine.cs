// Stand-in for the Unity engine's services that the app calls (there is no Unity or device here).
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	// the host sets these, as the build and the player would
	public static class Application
	{
		public static string productName = string.Empty;
		public static string identifier = string.Empty;
		public static string persistentDataPath = Directory.CreateTempSubdirectory("persistent").FullName;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Writable here so hosts can switch devices; in Unity it is read-only.
		/// </summary>
		public static string deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
		public static string deviceModel = "stand-in device";
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout;
		/// <summary>
		/// Fixed here; Unity reports the real screen size.
		/// </summary>
		public static int width = 1080;
		public static int height = 1920;
	}

	public class Texture2D
	{
		readonly byte[] picture;

		internal Texture2D(byte[] picture) {
			this.picture = picture;
		}

		// the resource is a JPEG already: its bytes as they were read
		public byte[] EncodeToJPG() {
			return picture;
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Texture2D {
			var file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
			return file == null ? null : (T)new Texture2D(File.ReadAllBytes(file));
		}
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static T FromJson<T>(string json) {
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}

	public class Animator
	{
		public void SetTrigger(string name) {
			Debug.Log("Animator trigger " + name);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text
	{
		public string text = string.Empty;
	}
}
