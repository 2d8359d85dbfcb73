using System;
using UnityEngine;

using SELSALIO.Modules.Prefab;

namespace SELSALIO.Config
{
	/// <summary>
	/// Game catalogue and per-target settings. Ids 6, 7 and 39 are the ones the game code tests
	/// (VELDETONardi, VELDETOShashki); 16 and 80, which LGAdapterStandard.setShouldChangeOrder
	/// singles out, name no handle in the client and stay free. Handles outside the table map to 0.
	/// </summary>
	public static class LGConfig
	{
		// kind: s standard, o offline, c casino, x external, t slot; flags: d draw, r surrender
		static readonly (string handle, int id, string target, char kind, string flags)[] s_games =
		{
			("durak2_podkidnoy",          1, "durak",    's', ""),
			("durak2_perevodnoy",         2, "durak",    's', ""),
			("durak2_dozavala",           3, "durak",    's', ""),
			("durak2_teams",              4, "durak",    's', ""),
			("durak2_teams_p",            5, "durak",    's', ""),
			("nardik",                    6, "nardi",    's', "r"),
			("nardid",                    7, "nardi",    's', "r"),
			("bura",                      8, "bura",     's', ""),
			("debertz",                   9, "debertz",  's', ""),
			("devatka",                  10, "devatka",  's', ""),
			("joker",                    11, "joker",    's', ""),
			("preference",               12, "pref",     's', ""),
			("thousand",                 13, "tysacha",  's', ""),
			("domino_classical",         14, "domino",   's', ""),
			("domino_kozel",             15, "domino",   's', ""),
			("domino_osel",              17, "domino",   's', ""),
			("shahmati",                 18, "shahmati", 's', "dr"),
			("shashki",                  19, "shashki",  's', "dr"),
			("poddavki",                 20, "shashki",  's', "dr"),
			("ugolki",                   39, "shashki",  's', "dr"),
			("pokers_texas",             21, "poker",    'c', ""),
			("roulette_europe",          22, "club",     'c', ""),
			("blackjack_sixdeck",        23, "club",     'c', ""),
			("pool_8",                   24, "pool",     's', ""),
			("pool_9",                   25, "pool",     's', ""),
			("snooker",                  26, "snooker",  's', ""),
			("piramida_amer",            27, "pyramid",  's', ""),
			("yahtzee",                  28, "yahtzee",  'x', ""),
			("durak2_offline",           29, "durak",    'o', ""),
			("durak2_perevodnoy_offline",30, "durak",    'o', ""),
			("durak2_dozavala_offline",  31, "durak",    'o', ""),
			("durak2_teams_offline",     32, "durak",    'o', ""),
			("durak2_teams_p_offline",   33, "durak",    'o', ""),
			("bura_offline",             34, "bura",     'o', ""),
			("slots_m3goldbag",          40, "slots",    't', ""),
			("slots_m3goldbag2",         41, "slots",    't', ""),
			("slots_m3dragon",           42, "slots",    't', ""),
			("slots_m3aladdin",          43, "slots",    't', ""),
			("slots_alaska",             44, "slots",    't', ""),
			("slots_argonauts",          45, "slots",    't', ""),
			("slots_aztecs",             46, "slots",    't', ""),
			("slots_dinosaurus",         47, "slots",    't', ""),
			("slots_dragons",            48, "slots",    't', ""),
			("slots_fivelines",          49, "slots",    't', ""),
			("slots_fruitmachine",       50, "slots",    't', ""),
			("slots_fruitomania",        51, "slots",    't', ""),
			("slots_mroute",             52, "slots",    't', ""),
			("slots_poker",              53, "slots",    't', ""),
			("slots_rusbath",            54, "slots",    't', ""),
			("slots_stripbar",           55, "slots",    't', ""),
			("slots_treasuryfind",       56, "slots",    't', ""),
			("slots_treasuryisland",     57, "slots",    't', ""),
			("slots_paradise",           58, "slots",    't', ""),
			("slots_kingocean",          59, "slots",    't', ""),
			("slots_sphinx",             60, "slots",    't', ""),
			("slots_wd",                 61, "slots",    't', ""),
			("slots_snowqueen",          62, "slots",    't', ""),
			("slots_gnomes",             63, "slots",    't', ""),
			("slots_maya",               64, "slots",    't', ""),
			("slots_mystery",            65, "slots",    't', ""),
			("slots_gusar",              66, "slots",    't', ""),
			("slots_piracyattack",       67, "slots",    't', ""),
			("slots_pirates",            68, "slots",    't', ""),
			("slots_m3modern",           69, "slots",    't', ""),
			("slots_m3xmas",             70, "slots",    't', ""),
			("slots_m3elixir",           71, "slots",    't', ""),
			("slots_cleo",               72, "slots",    't', ""),
			("slots_m3forest",           73, "slots",    't', ""),
		};

		// One row per build target; the application type is SELSALIO.Modules.LGApplication<Target>.
		static readonly (string target, string projectId, string version)[] s_targets =
		{
			("bura", "1", "1.0"), ("club", "2", "1.0"), ("debertz", "3", "1.0"), ("devatka", "4", "1.0"),
			("domino", "5", "1.0"), ("durak", "6", "1.0"), ("joker", "7", "1.0"), ("nardi", "8", "1.0"),
			("poker", "9", "1.0"), ("pool", "10", "1.0"), ("pref", "11", "1.0"), ("pyramid", "12", "1.0"),
			("shahmati", "13", "1.0"), ("shashki", "14", "1.0"), ("slots", "15", "1.0"), ("snooker", "16", "1.0"),
			("test", "17", "1.0"), ("tysacha", "18", "1.0"), ("yahtzee", "19", "1.0"),
		};

		// Reference resolution (x, y) and CanvasScaler match (z): the short side is kept, at the
		// 1024x576 minimum EVRONIARoot.start asks of every device type.
		static readonly Vector3 s_land = new Vector3(1024, 576, 1);
		static readonly Vector3 s_port = new Vector3(576, 1024, 0);

		static int gameIndex(string handle)
		{
			return handle == null ? -1 : Array.FindIndex(s_games, g => g.handle == handle);
		}

		static int gameIndex(int id)
		{
			return Array.FindIndex(s_games, g => g.id == id);
		}

		static int targetIndex(string target)
		{
			return target == null ? -1 : Array.FindIndex(s_targets, t => t.target == target);
		}

		static bool isKind(string handle, char kind)
		{
			int i = gameIndex(handle);
			return i >= 0 && s_games[i].kind == kind;
		}

		//============================================
		// games

		public static int gameId(string handle)
		{
			int i = gameIndex(handle);
			return i < 0 ? 0 : s_games[i].id;
		}

		public static string handle(int id)
		{
			int i = gameIndex(id);
			return i < 0 ? null : s_games[i].handle;
		}

		/// <summary>
		/// A game is included when the loaded asset pack carries its description.
		/// </summary>
		public static bool isIncludedGame(string handle)
		{
			return handle != null && PeltaTiatorage.getInstance() != null && PeltaTiatorage.isIncludedGame(handle);
		}

		/// <summary>
		/// The client has the game; with a target, that target must also support it.
		/// </summary>
		public static bool isImplementedGame(string handle, string target = null)
		{
			int id = gameId(handle);
			return id > 0 && (target == null || isGameSupportedByTarget(id, target));
		}

		/// <summary>
		/// Club and test builds carry every game; a game build carries its own family.
		/// </summary>
		public static bool isGameSupportedByTarget(int id, string target)
		{
			int i = gameIndex(id);
			return i >= 0 && (target == "club" || target == "test" || s_games[i].target == target);
		}

		public static string targetBySupportedGame(int id)
		{
			int i = gameIndex(id);
			return i < 0 ? null : s_games[i].target;
		}

		public static bool isOfflineGame(string handle)    { return isKind(handle, 'o'); }
		public static bool isCasinoGame(string handle)     { return isKind(handle, 'c'); }
		public static bool isExternalGame(string handle)   { return isKind(handle, 'x'); }
		public static bool isSlotGame(string handle)       { return isKind(handle, 't'); }

		/// <summary>
		/// Tunnel games open straight into a table, without a room: slots and offline games.
		/// </summary>
		public static bool isTunnelGame(string handle)
		{
			return isSlotGame(handle) || isOfflineGame(handle);
		}

		public static bool isDrawAvailableGame(string handle)
		{
			int i = gameIndex(handle);
			return i >= 0 && s_games[i].flags.IndexOf('d') >= 0;
		}

		public static bool isSurrenderAvailableGame(string handle)
		{
			int i = gameIndex(handle);
			return i >= 0 && s_games[i].flags.IndexOf('r') >= 0;
		}

		//============================================
		// targets

		/// <summary>
		/// Type name for LGApplication.appCreate, which qualifies it with the assembly name.
		/// </summary>
		public static string application(string target)
		{
			if (targetIndex(target) < 0) return null;
			return "SELSALIO.Modules.LGApplication" + char.ToUpperInvariant(target[0]) + target.Substring(1);
		}

		public static string versionByTarget(string target)
		{
			int i = targetIndex(target);
			return i < 0 ? "" : s_targets[i].version;
		}

		public static string projectNameByTarget(string target)
		{
			return targetIndex(target) < 0 ? "" : target;
		}

		public static string projectIdByTarget(string target)
		{
			int i = targetIndex(target);
			return i < 0 ? "" : s_targets[i].projectId;
		}

		/// <summary>
		/// Sprite name in the "projects" set, numbered like the game icons.
		/// </summary>
		public static string projectIconByProjectId(int pid)
		{
			return "ui_project_icon_" + pid;
		}

		public static Vector3 padLandByTarget(string target)   { return s_land; }
		public static Vector3 padPortByTarget(string target)   { return s_port; }
		public static Vector3 phoneLandByTarget(string target) { return s_land; }
		public static Vector3 phonePortByTarget(string target) { return s_port; }
		public static Vector3 pcLandByTarget(string target)    { return s_land; }
		public static Vector3 pcPortByTarget(string target)    { return s_port; }
	}
}
