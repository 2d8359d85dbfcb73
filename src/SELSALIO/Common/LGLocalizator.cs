using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Common
{
	/// <summary>
	/// Language choice and string tables. The system language comes from the web page (if any)
	/// or the device, and the server may override it; language() is that one when the client
	/// supports it (the EVRONIARoot.LGTLanguage list), else the default. Tables are the resources
	/// "xml/lang_&lt;language&gt;", whose dotted attribute paths are the keys
	/// (&lt;lang&gt;&lt;enter titleLogonLast="..."/&gt;&lt;/lang&gt; holds "enter.titleLogonLast");
	/// a key in neither the current nor the default table gives the caller's fallback.
	/// </summary>
	public class LGLocalizator : LGObject
	{
		public const string eventInit = "/event/localizator/init";

		protected const string s_languageDefault = "en";
		protected const string s_tablePath = "xml/lang_";

		protected static string s_languageSystem = null;
		protected static bool s_init = false;
		protected static Dictionary<string, LGData> s_tables = new Dictionary<string, LGData>();

		// Unity SystemLanguage names to ISO 639-1 codes
		protected static readonly Dictionary<string, string> s_systemLanguages = new Dictionary<string, string>()
		{
			{ "Russian", "ru" }, { "English", "en" }, { "Spanish", "es" }, { "Ukrainian", "uk" },
			{ "Belarusian", "be" }, { "German", "de" }, { "French", "fr" }, { "Italian", "it" },
			{ "Portuguese", "pt" }, { "Turkish", "tr" }, { "Polish", "pl" }, { "Chinese", "zh" },
		};

		//-----------------------------------------------------------------
		// static api

		public static string languageDefault()
		{
			return s_languageDefault;
		}

		public static string languageSystem()
		{
			if (s_languageSystem == null)
				s_languageSystem = languageDetect();
			return s_languageSystem;
		}

		// The server's interface language replaces the detected one.
		public static void languageSystemSet(string language)
		{
			if (language == null || language.Length == 0)
				return;

			s_languageSystem = language.ToLowerInvariant();

			if (s_init)
				tableLoad(LGLocalizator.language());
		}

		public static string language()
		{
			string system = languageSystem();
			return isSupported(system) ? system : languageDefault();
		}

		public static bool isLanguage(string language)
		{
			return string.Equals(LGLocalizator.language(), language, StringComparison.OrdinalIgnoreCase);
		}

		public static string locale()
		{
			switch (language())
			{
				case "en": return "en_US";
			}
			return language() + "_" + language().ToUpperInvariant();
		}

		public static string text(string key, string def)
		{
			if (key == null)
				return def;

			string value = tableText(language(), key);
			if (value == null)
				value = tableText(languageDefault(), key);

			return value ?? def;
		}

		protected static bool isSupported(string language)
		{
			foreach (string name in Enum.GetNames(typeof(EVRONIARoot.LGTLanguage)))
			{
				if (string.Equals(name, "LGTLanguage" + language, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		protected static string languageDetect()
		{
			if (LGWebBridge.m_language != null && LGWebBridge.m_language.Length > 1)
				return LGWebBridge.m_language.Substring(0, 2).ToLowerInvariant();

			string code;
			if (s_systemLanguages.TryGetValue(Application.systemLanguage.ToString(), out code))
				return code;

			return s_languageDefault;
		}

		protected static string tableText(string language, string key)
		{
			LGData table;
			lock (s_tables)
			{
				if (!s_tables.TryGetValue(language, out table))
					return null;
			}

			if (table == null || !table.isAttr(key))
				return null;

			return table.attrStr(key);
		}

		// A missing table is remembered as null, so it is looked up once.
		protected static int tableLoad(string language)
		{
			LGData table = LGData.lgDataFromResource(s_tablePath + language);
			lock (s_tables)
			{
				s_tables[language] = table;
			}
			return table != null ? 1 : 0;
		}

		//-----------------------------------------------------------------
		// instance

		protected override bool onCreate()
		{
			if (!base.onCreate())
				return false;

			logMsg("language system '" + languageSystem() + "', used '" + language() + "', locale '" + locale() + "'");
			return true;
		}

		protected override void onDestroy()
		{
			lock (s_tables)
			{
				s_tables.Clear();
			}
			s_init = false;

			base.onDestroy();
		}

		// Loads the default and current tables. Missing tables are not an error: text() then
		// gives the callers' fallbacks.
		public bool init()
		{
			lock (s_tables)
			{
				s_tables.Clear();
			}

			int loaded = tableLoad(languageDefault());
			if (language() != languageDefault())
				loaded += tableLoad(language());

			s_init = true;

			logMsg("init ok, language '" + language() + "', tables loaded " + loaded);
			eventSend(eventInit, this, LGError.errorNone);
			return true;
		}
	}
}
