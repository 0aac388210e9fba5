// Stand-in for the localization plug-in: texts come from Resources/Localization.txt, one "key=text" a line.
using System;
using System.IO;
using System.Linq;

namespace Localization.Static
{
	public static class LocalizationManager
	{
		public static string GetText(string key) {
			var line = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt")).FirstOrDefault(l => l.StartsWith(key + "="));
			return line == null ? key : line.Substring(key.Length + 1);
		}
	}
}
