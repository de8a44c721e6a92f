using System;
using System.Collections.Generic;
using System.Globalization;

namespace CALVENEX.JSON
{
	/// <summary>
	/// Typed reads from a deserialized JSON object. Values may be long, double, string, bool or a
	/// JToken; a missing key, a null dictionary or an unconvertible value gives the type's default
	/// (an empty string for strings).
	/// </summary>
	public static class DictionaryExtensions
	{
		private static object Find(Dictionary<string, object> dict, string key)
		{
			object value;
			if (dict != null && key != null && dict.TryGetValue(key, out value))
				return value;
			return null;
		}

		private static double ToDouble(object value)
		{
			try {
				return value == null ? 0d : Convert.ToDouble(value, CultureInfo.InvariantCulture);
			} catch {
				return 0d;
			}
		}

		public static long GetLongValue(this Dictionary<string, object> dict, string key)
		{
			object value = Find(dict, key);
			if (value is long)
				return (long)value;
			try {
				return value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
			} catch {
				// "12.5" or 12.5 beyond the checks above: take the whole part.
				double d = ToDouble(value);
				return d >= long.MinValue && d <= long.MaxValue ? (long)d : 0L;
			}
		}

		public static int GetIntValue(this Dictionary<string, object> dict, string key)
		{
			long value = dict.GetLongValue(key);
			return value >= int.MinValue && value <= int.MaxValue ? (int)value : 0;
		}

		public static float GetFloatValue(this Dictionary<string, object> dict, string key)
		{
			return (float)ToDouble(Find(dict, key));
		}

		public static string GetStringValue(this Dictionary<string, object> dict, string key)
		{
			object value = Find(dict, key);
			if (value == null)
				return string.Empty;
			return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
		}

		/// <summary>
		/// true, "true" (any case), or a non-zero number or numeric string count as true.
		/// </summary>
		public static bool GetBooleanValue(this Dictionary<string, object> dict, string key)
		{
			object value = Find(dict, key);
			if (value is bool)
				return (bool)value;
			string str = GetStringValue(dict, key).Trim();
			bool result;
			if (bool.TryParse(str, out result))
				return result;
			return ToDouble(value) != 0d;
		}
	}
}
