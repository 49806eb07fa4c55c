// Stand-in for the phone's preferences store (Xamarin.Essentials.Preferences): keeps the values in memory for the process.
using System.Collections.Concurrent;

namespace Xamarin.Essentials
{
	public static class Preferences
	{
		static readonly ConcurrentDictionary<string, object> store = new ConcurrentDictionary<string, object>();

		public static string Get(string key, string defaultValue) => store.TryGetValue(key, out var value) ? (string)value : defaultValue;

		public static void Set(string key, string value) => store[key] = value;

		public static void Set(string key, bool value) => store[key] = value;
	}
}
