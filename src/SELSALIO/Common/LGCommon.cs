using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SELSALIO.Common
{
	/// <summary>
	/// Shared helpers: conversions, time, money and time texts, urls, random numbers, the
	/// protocol's xor encodings, the profile tables and the buffered log.
	/// </summary>
	public static class LGCommon
	{
		public enum ShashkiColor
		{
			WHITE = 1,
			BLACK = 2,
		}

		//-----------------------------------------------------------------
		// conversion

		/// <summary>
		/// Reads a leading integer like C's atol: spaces, a sign and digits; "12abc" is 12 and
		/// junk or null is 0. Values out of range are clamped.
		/// </summary>
		public static long stringToLong(string str)
		{
			if (str == null) { return 0; }
			int i = 0;
			while (i < str.Length && char.IsWhiteSpace(str[i])) { i++; }
			bool minus = false;
			if (i < str.Length && (str[i] == '-' || str[i] == '+')) { minus = str[i] == '-'; i++; }
			decimal v = 0;
			for (; i < str.Length && str[i] >= '0' && str[i] <= '9'; i++)
			{
				if (v <= long.MaxValue) { v = v * 10 + (str[i] - '0'); }
			}
			if (minus) { v = -v; }
			return v > long.MaxValue ? long.MaxValue : (v < long.MinValue ? long.MinValue : (long)v);
		}

		public static int stringToInt(this string str)
		{
			long v = stringToLong(str);
			return v > int.MaxValue ? int.MaxValue : (v < int.MinValue ? int.MinValue : (int)v);
		}

		/// <summary>
		/// Takes '.' or ',' as the decimal point; 0 for junk.
		/// </summary>
		public static double stringToDouble(string str)
		{
			double v;
			if (str == null || !double.TryParse(str.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) { return 0; }
			return v;
		}

		/// <summary>
		/// "true", "yes", "on" or a nonzero number.
		/// </summary>
		public static bool stringToBool(string str)
		{
			if (str == null) { return false; }
			string s = str.Trim().ToLowerInvariant();
			if (s == "true" || s == "yes" || s == "on") { return true; }
			return stringToDouble(s) != 0;
		}

		public static byte[] stringToBytes(string str)
		{
			return str == null ? null : Encoding.UTF8.GetBytes(str);
		}

		public static string bytesToString(byte[] data)
		{
			return data == null ? null : Encoding.UTF8.GetString(data);
		}

		/// <summary>
		/// The first len bytes (all of them when fewer).
		/// </summary>
		public static string bytesToString(byte[] data, int len)
		{
			return data == null ? null : Encoding.UTF8.GetString(data, 0, Math.Max(0, Math.Min(len, data.Length)));
		}

		public static string[] stringToArray(string str, string separator)
		{
			return str.Split(new string[] { separator }, StringSplitOptions.None);
		}

		public static string arrayToString(ArrayList list, string separator)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) { sb.Append(separator); }
				sb.Append(list[i]);
			}
			return sb.ToString();
		}

		public static List<int> arrayToListInt(string[] items)
		{
			List<int> list = new List<int>();
			foreach (string s in items) { list.Add(stringToInt(s)); }
			return list;
		}

		public static string listStringToString(List<string> list, string separator)
		{
			return string.Join(separator, list);
		}

		//-----------------------------------------------------------------
		// time

		private static readonly long s_startMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		private static readonly Stopwatch s_clock = Stopwatch.StartNew();
		private const string s_dateTimeFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// Milliseconds on a clock that never goes back: Unix time at start-up plus the time since.
		/// </summary>
		public static long now()
		{
			return s_startMs + s_clock.ElapsedMilliseconds;
		}

		/// <summary>
		/// Unix time in milliseconds.
		/// </summary>
		public static long nowUtc()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>
		/// Local time as the server writes dates: "yyyy-MM-dd HH:mm:ss".
		/// </summary>
		public static string nowDateTime()
		{
			return DateTime.Now.ToString(s_dateTimeFormat, CultureInfo.InvariantCulture);
		}

		public static string nowUtcDateTime()
		{
			return DateTime.UtcNow.ToString(s_dateTimeFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A server (UTC) "yyyy-MM-dd HH:mm:ss" in local time; text that is no such date comes back
		/// as it is.
		/// </summary>
		public static string localDateTime(string utc)
		{
			DateTime t;
			if (!DateTime.TryParseExact(utc, s_dateTimeFormat, CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out t))
			{
				return utc == null ? "" : utc;
			}
			return t.ToLocalTime().ToString(s_dateTimeFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A time limit in seconds: "5 min 30 sec", or "5:30" when clock is true; "-" for none.
		/// </summary>
		public static string timeFormatted(int seconds, bool clock = false)
		{
			if (seconds <= 0) { return "-"; }
			int min = seconds / 60;
			int sec = seconds % 60;
			if (clock) { return min.ToString() + ":" + sec.ToString("00"); }
			string text = "";
			if (min > 0) { text = min.ToString() + " " + LGLocalizator.text("time.min", "min"); }
			if (sec > 0) { text += (text.Length > 0 ? " " : "") + sec.ToString() + " " + LGLocalizator.text("time.sec", "sec"); }
			return text;
		}

		/// <summary>
		/// The name of month "1".."12" in the current culture; "" for any other id.
		/// </summary>
		public static string MonthById(string id)
		{
			int m = stringToInt(id);
			return (m < 1 || m > 12) ? "" : CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(m);
		}

		//-----------------------------------------------------------------
		// money: amounts come in cents except for moneyFormatted and moneyFormattedPokerShort

		// 1234567 -> "1 234 567"
		private static string grouped(long value)
		{
			string digits = Math.Abs((decimal)value).ToString(CultureInfo.InvariantCulture);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < digits.Length; i++)
			{
				if (i > 0 && (digits.Length - i) % 3 == 0) { sb.Append(' '); }
				sb.Append(digits[i]);
			}
			return (value < 0 ? "-" : "") + sb.ToString();
		}

		public static string moneyFormatted(long units)
		{
			return grouped(units);
		}

		/// <summary>
		/// Cents as units with the cents shown when there are any: 123450 -> "1 234.50".
		/// </summary>
		public static string moneyFormatted2(long cents)
		{
			long c = Math.Abs(cents % 100);
			string units = grouped(cents / 100);
			if (cents < 0 && cents / 100 == 0) { units = "-" + units; }
			return c == 0 ? units : units + "." + c.ToString("00");
		}

		/// <summary>
		/// Whole units of a cent amount (balances): 123450 -> "1 234".
		/// </summary>
		public static string moneyFormatted3(long cents)
		{
			return grouped(cents / 100);
		}

		/// <summary>
		/// A signed result in cents: "+1 234.50", "-20".
		/// </summary>
		public static string moneyFormatted4(long cents)
		{
			return (cents > 0 ? "+" : "") + moneyFormatted2(cents);
		}

		/// <summary>
		/// Chip labels: "9 999", then "12.5K", "3M", "1.2B".
		/// </summary>
		public static string moneyFormattedPokerShort(long units)
		{
			long a = Math.Abs(units);
			if (a < 10000) { return grouped(units); }
			double v = units;
			string suffix = "K";
			if (a >= 1000000000L) { v /= 1000000000.0; suffix = "B"; }
			else if (a >= 1000000L) { v /= 1000000.0; suffix = "M"; }
			else { v /= 1000.0; }
			return (Math.Truncate(v * 10) / 10).ToString("0.#", CultureInfo.InvariantCulture) + suffix;
		}

		public static string moneyFormattedPokerShort(int units)
		{
			return moneyFormattedPokerShort((long)units);
		}

		//-----------------------------------------------------------------
		// url

		/// <summary>
		/// Percent-encodes everything but letters, digits and "-_.~" (space is %20).
		/// </summary>
		public static string urlEncode(string str)
		{
			if (str == null) { return ""; }
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(str))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
				{
					sb.Append(c);
				}
				else
				{
					sb.Append('%').Append(((int)b).ToString("X2"));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Form encoding: space is '+'.
		/// </summary>
		public static string urlEncodeStd(string str)
		{
			return str == null ? "" : WebUtility.UrlEncode(str);
		}

		/// <summary>
		/// Decodes %XX sequences and '+' as a space.
		/// </summary>
		public static string urlDecode(string str)
		{
			return str == null ? "" : WebUtility.UrlDecode(str);
		}

		//-----------------------------------------------------------------
		// random

		private static readonly Random s_random = new Random();
		private const string s_rndChars = "abcdefghijklmnopqrstuvwxyz0123456789";

		/// <summary>
		/// A number from min up to but not including max.
		/// </summary>
		public static int getRnd(int min, int max)
		{
			lock (s_random) { return max <= min ? min : s_random.Next(min, max); }
		}

		public static string getRndWord(int length)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < length; i++) { sb.Append(s_rndChars[getRnd(0, s_rndChars.Length)]); }
			return sb.ToString();
		}

		/// <summary>
		/// Draws one of values with the given probabilities (cdf is filled as the running sums)
		/// and returns it as an int.
		/// </summary>
		public static int pmf(List<double> values, List<double> probabilities, List<double> cdf)
		{
			cdf.Clear();
			double sum = 0;
			foreach (double p in probabilities) { sum += p; cdf.Add(sum); }
			double r;
			lock (s_random) { r = s_random.NextDouble() * sum; }
			for (int i = 0; i < cdf.Count; i++)
			{
				if (r < cdf[i]) { return (int)values[i]; }
			}
			return (int)values[values.Count - 1];
		}

		//-----------------------------------------------------------------
		// protocol encodings
		//
		// xorEncode3(text, key, n) = base64( n, n random salt bytes, utf8(text)[i] ^ key[i % key] ^ salt[i % n] ).
		// balanceDecode reads a balance the server sent as xorEncode3(balance.ToString(), session key, n).

		public static string xorEncode3(string text, string key, int saltLength)
		{
			if (text == null) { return null; }
			int n = Math.Max(0, Math.Min(255, saltLength));
			byte[] salt = new byte[n];
			lock (s_random) { s_random.NextBytes(salt); }
			byte[] data = Encoding.UTF8.GetBytes(text);
			byte[] res = new byte[1 + n + data.Length];
			res[0] = (byte)n;
			Array.Copy(salt, 0, res, 1, n);
			xor(data, key, salt);
			Array.Copy(data, 0, res, 1 + n, data.Length);
			return Convert.ToBase64String(res);
		}

		/// <summary>
		/// Null when the text is not an xorEncode3 result.
		/// </summary>
		public static string xorDecode3(string text, string key)
		{
			if (string.IsNullOrEmpty(text)) { return null; }
			byte[] res;
			try { res = Convert.FromBase64String(text); }
			catch (FormatException) { return null; }
			if (res.Length == 0) { return null; }
			int n = res[0];
			if (res.Length < 1 + n) { return null; }
			byte[] salt = new byte[n];
			Array.Copy(res, 1, salt, 0, n);
			byte[] data = new byte[res.Length - 1 - n];
			Array.Copy(res, 1 + n, data, 0, data.Length);
			xor(data, key, salt);
			return Encoding.UTF8.GetString(data);
		}

		private static void xor(byte[] data, string key, byte[] salt)
		{
			byte[] k = Encoding.UTF8.GetBytes(key == null ? "" : key);
			for (int i = 0; i < data.Length; i++)
			{
				if (k.Length > 0) { data[i] ^= k[i % k.Length]; }
				if (salt.Length > 0) { data[i] ^= salt[i % salt.Length]; }
			}
		}

		/// <summary>
		/// 0 when the value cannot be decoded.
		/// </summary>
		public static long balanceDecode(string balance, string key)
		{
			return stringToLong(xorDecode3(balance, key));
		}

		public static bool checkEmail(string email)
		{
			return email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		//-----------------------------------------------------------------
		// profile tables: id (as the server sends it) -> display name

		public static readonly Dictionary<string, string> genders = new Dictionary<string, string>()
		{
			{ "1", "Male" }, { "2", "Female" }, { "3", "Not specified" },
		};

		public static readonly Dictionary<string, string> gendersWithUnknown = new Dictionary<string, string>()
		{
			{ "0", "Any" }, { "1", "Male" }, { "2", "Female" }, { "3", "Not specified" },
		};

		// ids follow EVRONIARoot.LGTLanguage
		public static readonly Dictionary<string, string> languages = new Dictionary<string, string>()
		{
			{ "0", "Not specified" }, { "1", "Русский" }, { "2", "English" }, { "3", "Español" },
		};

		public static readonly Dictionary<string, string> countries = new Dictionary<string, string>()
		{
			{ "0", "Not specified" }, { "1", "Russia" }, { "2", "Ukraine" }, { "3", "Belarus" },
			{ "4", "Kazakhstan" }, { "5", "Azerbaijan" }, { "6", "Armenia" }, { "7", "Georgia" },
			{ "8", "Moldova" }, { "9", "Uzbekistan" }, { "10", "Kyrgyzstan" }, { "11", "Tajikistan" },
			{ "12", "Turkmenistan" }, { "13", "Latvia" }, { "14", "Lithuania" }, { "15", "Estonia" },
			{ "16", "Germany" }, { "17", "Israel" }, { "18", "USA" }, { "19", "Canada" },
			{ "20", "United Kingdom" }, { "21", "France" }, { "22", "Italy" }, { "23", "Spain" },
			{ "24", "Poland" }, { "25", "Czechia" }, { "26", "Bulgaria" }, { "27", "Turkey" },
			{ "28", "Finland" }, { "29", "Other" },
		};

		// unknown ids give the table's "not specified" entry
		public static string countryById(int id)
		{
			string name;
			return countries.TryGetValue(id.ToString(), out name) ? name : countries["0"];
		}

		public static string languageById(int id)
		{
			string name;
			return languages.TryGetValue(id.ToString(), out name) ? name : languages["0"];
		}

		public static string genderById(int id)
		{
			string name;
			return genders.TryGetValue(id.ToString(), out name) ? name : genders["3"];
		}

		public static string genderWithUnknownById(string id)
		{
			string name;
			return (id != null && gendersWithUnknown.TryGetValue(id, out name)) ? name : gendersWithUnknown["0"];
		}

		//-----------------------------------------------------------------
		// log: lines are kept for logHistory and m_log, and go to the Unity log on logFlush
		// (called from the main thread), so log() is safe from any thread.

		public static bool m_logScreen = false;
		public static string m_log = "";

		private const int s_historyMax = 1000;
		private const int s_screenLines = 40;
		private static readonly List<string> s_history = new List<string>();
		private static readonly List<string> s_pending = new List<string>();

		public static void log(string tag, string msg)
		{
			string line = "[" + nowDateTime() + "] " + tag + ": " + msg;
			lock (s_history)
			{
				s_history.Add(line);
				if (s_history.Count > s_historyMax) { s_history.RemoveAt(0); }
				s_pending.Add(line);
			}
		}

		public static void logFlush()
		{
			string[] lines;
			lock (s_history)
			{
				if (s_pending.Count == 0) { return; }
				lines = s_pending.ToArray();
				s_pending.Clear();
				m_log = string.Join("\n", s_history.GetRange(Math.Max(0, s_history.Count - s_screenLines), Math.Min(s_screenLines, s_history.Count)));
			}
			foreach (string line in lines) { UnityEngine.Debug.Log(line); }
		}

		public static string logHistory()
		{
			return logHistory(s_historyMax, 0);
		}

		/// <summary>
		/// The last lines (at most count), cut to the last maxChars characters when maxChars > 0.
		/// </summary>
		public static string logHistory(int count, int maxChars)
		{
			string text;
			lock (s_history)
			{
				int n = Math.Max(0, Math.Min(count, s_history.Count));
				text = string.Join("\n", s_history.GetRange(s_history.Count - n, n));
			}
			return (maxChars > 0 && text.Length > maxChars) ? text.Substring(text.Length - maxChars) : text;
		}
	}
}
