/*
 * Keeps game descriptions, scene and modal prefabs and sprite collections in storages that each
 * expose one static instance, and lets an LGModule asset pack fill and query them. The default
 * pack's awake creates the name maps and registers its own storages as the global instances; load
 * builds each storage's dictionaries; config records which names each asset type offers; and
 * unpackAsset or unpackAllAssets copy entries from a pack's storages into the global ones. The
 * device-specific prefab and sprite classes choose an asset from the application's device,
 * orientation or screen shape, while LGSpecific chooses among prefabs by tokens in their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Asset;

namespace SELSALIO.Modules.Prefab
{
	#region GAME DESCRIPTION

    public class LGGame : LGGameDescription
    {
		#region METHODS

		public string m_gameAdapterName;
		public string m_aiAdapterName;
		/// <summary>
		/// Static and written by both factory methods, so it holds whichever type was resolved
		/// last.
		/// </summary>
		public static Type g_type;

		/// <summary>
		/// Builds "m_aiAdapterName, &lt;this assembly's full name&gt;" so Type.GetType searches the
		/// assembly that defines LGGame. If the type is not found, CreateInstance receives null and
		/// throws. The "as" cast returns null for a type that does not derive from LGAGame.
		/// </summary>
		public SELSALIO.Game.LGAGame getNewAiAdapter()
		{
			String assemblyQualifiedName = 
				typeof(Prefab.LGGame).Assembly.FullName;

			if (assemblyQualifiedName == null)
			{
				return null;
			}

			g_type = Type.GetType(m_aiAdapterName + ", "+ assemblyQualifiedName);

			return Activator.CreateInstance(g_type) as SELSALIO.Game.LGAGame;
		}
		/// <summary>
		/// Resolves and instantiates the type in the same way as getNewAiAdapter, using
		/// m_gameAdapterName.
		/// </summary>
		public SELSALIO.Game.LGAGame getNewGameAdapter()
		{
			String assemblyQualifiedName = 
				typeof(Prefab.LGGame).Assembly.FullName;

			if (assemblyQualifiedName == null)
			{
				return null;
			}

			g_type = Type.GetType(m_gameAdapterName + ", "+ assemblyQualifiedName);

			return Activator.CreateInstance(g_type) as SELSALIO.Game.LGAGame;
		}

		#endregion
    }

	public abstract class LGGameDescription : MonoBehaviour
	{
		#region HEADER

		/// <summary>
		/// Lowercased, this is the key the game storage uses for the description.
		/// </summary>
		public string gameName;
		public bool isOffline;
		public bool isCasinoGame;
		public bool isSlotGame;
		public string serverVersion;
		public string clientVersion;
		public EVRONIAObject GameWindow;
		public EVRONIAObject GameView;	
		public EVRONIAObject GameConventionView;
		public EVRONIAObject GameQuickConventionView;

		#endregion
	}

	#endregion

	#region GAME STORAGE

    /// <summary>
    /// Maps lowercased game names to their descriptions, with one static instance that the default
    /// module pack registers.
    /// </summary>
    public class PeltaTiatorage : MonoBehaviour
	{
		#region METHODS

		/// <summary>
		/// Replaces any earlier map. Two descriptions whose names are equal once lowercased make
		/// Add throw.
		/// </summary>
		public void create()
		{ 
			m_games = new Dictionary<string, LGGameDescription>();
			foreach (var go in games)
			{
				m_games.Add(go.gameName.ToLower(), go);
			} 
		}
		public static void setInstance(PeltaTiatorage instance)
		{
			m_instance = instance;
		}
		public static PeltaTiatorage getInstance()
		{
			return m_instance;
		}
		/// <summary>
		/// Keys are lowercase and the lookup is case-sensitive, so callers must pass lowercase
		/// names. setInstance and create must run first.
		/// </summary>
		public static bool isIncludedGame(string name)
		{
			return getInstance().m_games.ContainsKey(name);
		}
		/// <summary>
		/// Returns null instead of throwing when the name is missing, with the same lowercase rule
		/// as isIncludedGame.
		/// </summary>
		public static LGGameDescription getGameDescription(string name)
		{
			if (!getInstance().m_games.ContainsKey(name))
			{
				return null;
			}

			return getInstance().m_games[name];
		}

		#endregion

		#region HEADER

		public Dictionary<string, LGGameDescription> m_games;
		protected static PeltaTiatorage m_instance;
		[SerializeField]
		protected LGGameDescription[] games;

		#endregion
	}

	#endregion

	
	#region MODULE

	public class LGModule : LGAssetPack
	{
		#region METHODS

		public bool hasAvailableScene(string name)
		{
			return m_availableScenes.ContainsKey(name);
		}
		public bool hasAvailableGame(string name)
		{
			// Matches either an asset value or a normalised key: "Poker_Five" becomes
			// "lgpokerfivedescription".
			return (m_availableGames.ContainsValue(name) || m_availableGames.ContainsKey("lg" + name.ToLower().Replace ("_","") + "description"));
		}
		public bool hasAvailableModal(string name)
		{
			return m_availableModals.ContainsKey(name);
		}
		public bool hasAvailableModule(string name)
		{
			return m_availableModules.ContainsKey(name);
		}
		public bool hasAvailableSprite(string name)
		{
			return m_availableSprites.ContainsKey(name);
		}

		/// <summary>
		/// Must run before any unpack call, because both read the dictionaries built here. A pack
		/// that is not the default also instantiates a copy of each listed module's GameObject and
		/// indexes the copy under the lowercased name, for later use by unpackAsset with type
		/// "Module".
		/// </summary>
		public override void load()
		{
			m_gameStorage.create();
			m_prefabStorage.create();
			m_spriteStorage.create();

			// todos los modulos deben crear su data
			m_modules = new Dictionary<string,LGModule>();
			if (modules != null)
			{
				foreach(LGModule module in modules)
				{
					module.create();
					if (!m_isDefaultPack)
					{
						var obj = Instantiate(module.gameObject);
						m_modules.Add(module.gameObject.name.ToLower(),obj.GetComponent<LGModule>());
					}
				}
			}
		}

		/// <summary>
		/// For each attribute whose value is "Sprite", "Game", "Scene", "Modal" or "Module", the
		/// matching map gets an entry from the attribute name to the node's name(). Other values
		/// are ignored, and a repeated name throws. Only game keys are lowercased. For example, a
		/// node "packA" with an attribute MainMenu="Scene" adds m_availableScenes["MainMenu"] =
		/// "packA". The maps exist only after awake has run on the default pack.
		/// </summary>
		public override void config(LGData data)
		{
			for (int iNode = 0; iNode < data.nodeCount(); iNode++)
			{
				LGData nodeData = data.node(iNode);

				for (int iAttrib = 0; iAttrib < nodeData.attrCount(); iAttrib++)
				{
					string attrib = nodeData.attr(iAttrib);
					string value = nodeData.attrStr(attrib);
					if (value == "Sprite")
					{
						m_availableSprites.Add(attrib,nodeData.name());
					}
					if (value == "Game")
					{
						m_availableGames.Add(attrib.ToLower(),nodeData.name());
					}
					if (value == "Scene")
					{
						m_availableScenes.Add(attrib,nodeData.name());
					}
					if (value == "Modal")
					{
						m_availableModals.Add(attrib,nodeData.name());
					}
					if (value == "Module")
					{
						m_availableModules.Add(attrib,nodeData.name());
					}
				} 
			}
		}

		/// <summary>
		/// The type is compared case-insensitively and the name is passed through unchanged. An
		/// unknown type gives false.
		/// </summary>
		public override bool hasAvailableAsset(string name,string type)
		{ 
			if (type.ToLower() == "sprite") 
			{
				return hasAvailableSprite(name);
			}
			if (type.ToLower() == "game") 
			{
				return hasAvailableGame(name);
			}
			if (type.ToLower() == "scene") 
			{
				return hasAvailableScene(name);
			}
			if (type.ToLower() == "modal") 
			{
				return hasAvailableModal(name);
			}
			if (type.ToLower() == "module") 
			{
				return hasAvailableModule(name);
			}
			return false;
		}

		/// <summary>
		/// Uses the same dispatch as hasAvailableAsset, but the dictionary indexers throw on a
		/// missing name, so callers check availability first. An unknown type returns an empty
		/// string.
		/// </summary>
		public override string assetName(string name,string type)
		{  
			if (type.ToLower() == "sprite")
			{
				return m_availableSprites[name];
			}
			if (type.ToLower() == "game")
			{
				// A name that is already an asset value is returned unchanged; otherwise the name
				// itself, else its key normalised as hasAvailableGame builds it, must exist or the
				// indexer throws.
				if (m_availableGames.ContainsValue(name))
				{
					return name;
				}
				if (m_availableGames.ContainsKey(name))
				{
					return m_availableGames[name];
				}
				return m_availableGames["lg" + name.ToLower().Replace ("_","") + "description"];
			}
			if (type.ToLower() == "scene")
			{
				return m_availableScenes[name];
			}
			if (type.ToLower() == "modal")
			{
				return m_availableModals[name];
			}
			if (type.ToLower() == "module")
			{
				return m_availableModules[name];
			}
			return "";
		}
		/// <summary>
		/// Only the default pack creates the name maps and makes its storages, and itself, the
		/// global instances.
		/// </summary>
		public override void awake()
		{
			if (m_isDefaultPack)
			{
				m_availableGames = new Dictionary<string, string>();
				m_availableScenes = new Dictionary<string, string>();
				m_availableModals = new Dictionary<string, string>();
				m_availableSprites = new Dictionary<string, string>();
				m_availableModules = new Dictionary<string, string>();

				EVRONIAPrefabStorage.setInstance(m_prefabStorage);
				EVRONIASpriteStorage.setInstance(m_spriteStorage);
				PeltaTiatorage.setInstance(m_gameStorage);
				LGAssetPack.g_defaultPack = this;
			}
		}
		/// <summary>
		/// Here the type is matched case-sensitively ("Scene", not "scene"), unlike
		/// hasAvailableAsset. Scenes and modals go into the global storage under the object's
		/// lowercased name, and Add throws if that name is already present.
		/// </summary>
		public override void unpackAsset(string asset,string type)
		{
			if (type == "Scene")
			{
				EVRONIAObject scene = m_prefabStorage.m_scenes[asset.ToLower()];
				EVRONIAPrefabStorage.getInstance().m_scenes.Add(scene.name.ToLower(),scene);
				return;
			}
			if (type == "Modal")
			{
				EVRONIAObject modal = m_prefabStorage.m_modals[asset.ToLower()];
				EVRONIAPrefabStorage.getInstance().m_modals.Add(modal.name.ToLower(),modal);
				return;
			}
			// Adds every description whose GameObject name equals the asset name exactly; the
			// asset name is not lowercased here.
			if (type == "Game")
			{
				foreach (LGGameDescription game in m_gameStorage.m_games.Values)
				{
					if (game.gameObject.name == asset)
					{
						PeltaTiatorage.getInstance().m_games.Add(game.gameName.ToLower(),game);
					}
				}
				return;
			}
			// Needs the copies that load stores on a pack that is not the default, and a scene
			// object named "Modules" to parent them under.
			if (type == "Module")
			{
				LGModule module = m_modules[asset.ToLower()];
				GameObject modules = GameObject.Find("Modules");
				module.transform.SetParent(modules.transform);
				module.create();
				return;
			}
			// The asset name is not used: every collection of this pack that is not yet in the
			// global storage is added as a fresh map, and existing collections are kept.
			if (type == "Sprite")
			{
				EVRONIASpriteStorage spriteStorage = EVRONIASpriteStorage.getInstance();
				foreach (EVRONIASpriteCollection collection in m_spriteStorage.m_collections)
				{
					if (!spriteStorage.m_sprites.ContainsKey(collection.m_name.ToLower()))
					{
						Dictionary<string,Sprite> sprites = new Dictionary<string, Sprite>();
						foreach (Sprite s in collection.m_sprites)
						{
							sprites.Add(s.name.ToLower(),s);
						}
						spriteStorage.m_sprites.Add(collection.m_name.ToLower(),sprites);
					}
				}
				return;
			}
		}
		/// <summary>
		/// The three special scenes are replaced only when this pack sets them. Scenes, modals and
		/// games are added and throw on duplicates, while same-named sprite collections replace the
		/// global ones, which unpackAsset with type "Sprite" does not do.
		/// </summary>
		public override void unpackAllAssets()
		{
			if (m_prefabStorage.sceneAppLoad != null)
			{
				EVRONIAPrefabStorage.getInstance().sceneAppLoad = m_prefabStorage.sceneAppLoad;
			}
			if (m_prefabStorage.sceneNotFound != null)
			{
				EVRONIAPrefabStorage.getInstance().sceneNotFound = m_prefabStorage.sceneNotFound;
			}
			if (m_prefabStorage.sceneDownloading != null)
			{
				EVRONIAPrefabStorage.getInstance().sceneDownloading = m_prefabStorage.sceneDownloading;
			}
			foreach (EVRONIAObject scene in m_prefabStorage.m_scenes.Values)
			{
				EVRONIAPrefabStorage.getInstance().m_scenes.Add(scene.name.ToLower(),scene);
			}
			foreach (EVRONIAObject modal in m_prefabStorage.m_modals.Values)
			{
				EVRONIAPrefabStorage.getInstance().m_modals.Add(modal.name.ToLower(),modal);
			}
			foreach (LGGameDescription game in m_gameStorage.m_games.Values)
			{
				PeltaTiatorage.getInstance().m_games.Add(game.gameName.ToLower(),game);
			}
			foreach (string collection in m_spriteStorage.m_sprites.Keys)
			{
				if (EVRONIASpriteStorage.getInstance().m_sprites.ContainsKey(collection))
				{
					EVRONIASpriteStorage.getInstance().m_sprites.Remove(collection);
				}
				EVRONIASpriteStorage.getInstance().m_sprites.Add(collection,m_spriteStorage.m_sprites[collection]);
			}
		}

		#endregion

		#region HEADER

		public EVRONIAPrefabStorage m_prefabStorage;
		public PeltaTiatorage m_gameStorage;
		public EVRONIASpriteStorage m_spriteStorage; 
		public LGModule[] modules;
		/// <summary>
		/// Holds the instantiated module copies, keyed by lowercased GameObject name, and is filled
		/// only on a pack that is not the default.
		/// </summary>
		public Dictionary<string,LGModule> m_modules;
	
		/// <summary>
		/// Each map goes from an asset name to the name of the config node that declared it.
		/// </summary>
		private Dictionary<string,string> m_availableGames;
		private Dictionary<string,string> m_availableScenes;
		private Dictionary<string,string> m_availableModals;
		private Dictionary<string,string> m_availableSprites;
		private Dictionary<string,string> m_availableModules;

		#endregion
	}
	#endregion

	#region PREFABS

	/// <summary>
	/// Base case: always returns defaultPrefab, and subclasses replace the choice using the
	/// application's device flags.
	/// </summary>
	[System.Serializable]
	public class DeviceSpecificPrefabBase : EVRONIAObject
	{
		public GameObject defaultPrefab;

		protected override GameObject getPrefab()
		{
			return defaultPrefab;
		}
	}
	/// <summary>
	/// A pad gets tabPrefab, and anything else gets defaultPrefab.
	/// </summary>
	[System.Serializable]
	public class DeviceSpecificPrefabPT : DeviceSpecificPrefabBase
	{
		public GameObject tabPrefab;

		protected override GameObject getPrefab()
		{
			if (SELSALIO.Common.LGApplication.app().isPad())
			{
				return tabPrefab;
			}
			
			return defaultPrefab;
		}
	}
	/// <summary>
	/// A long pad gets tabLongPrefab, any other pad gets tabPrefab, and anything that is not a pad
	/// gets defaultPrefab.
	/// </summary>
	[System.Serializable]
		public class DeviceSpecificPrefabPTwl : DeviceSpecificPrefabPT
	{
		public GameObject tabLongPrefab;

		protected override GameObject getPrefab()
		{
			if (SELSALIO.Common.LGApplication.app().isPad())
			{
				if (SELSALIO.Common.LGApplication.app().isLong())
				{
					return tabLongPrefab;
				}
				else
				{
					return tabPrefab;
				}
			}
			
			return defaultPrefab;
		}
	}
	/// <summary>
	/// A long non-pad gets phoneLongPrefab, other non-pads get defaultPrefab, and every pad gets
	/// tabPrefab.
	/// </summary>
	[System.Serializable]
		public class DeviceSpecificPrefabPwlT : DeviceSpecificPrefabPT
	{
		public GameObject phoneLongPrefab;

		protected override GameObject getPrefab()
		{

			if (!SELSALIO.Common.LGApplication.app().isPad())
			{
				if (SELSALIO.Common.LGApplication.app().isLong())
				{
					return phoneLongPrefab;
				}
				else
				{
					return defaultPrefab;
				}
			}
			else
			{
				return tabPrefab;
			}
		}
	}
	/// <summary>
	/// Covers all four combinations of pad and long, and uses no fallback.
	/// </summary>
	[System.Serializable]
		public class DeviceSpecificPrefabPwlTwl : DeviceSpecificPrefabPwlT
	{
		public GameObject tabLongPrefab;

		protected override GameObject getPrefab()
		{

			if (!SELSALIO.Common.LGApplication.app().isPad())
			{
				if (SELSALIO.Common.LGApplication.app().isLong())
				{
					return phoneLongPrefab;
				}
				else
				{
					return defaultPrefab;
				}
			}
			else
			{
				if (SELSALIO.Common.LGApplication.app().isLong())
				{
					return tabLongPrefab;
				}
				else
				{
					return tabPrefab;
				}
			}
		}
	}
	
	/// <summary>
	/// Phone is checked first, then pad, then PC. A matching flag returns its field even when that
	/// field is unset, so defaultPrefab is used only when no flag matches.
	/// </summary>
	[System.Serializable]
	public class LGDeviceSpecific : DeviceSpecificPrefabBase
	{
		public GameObject m_phonePrefab;
		public GameObject m_tabPrefab;
		public GameObject m_pcPrefab;
		
		protected override GameObject getPrefab()
		{
			if (SELSALIO.Common.LGApplication.app().isPhone())
			{
				return m_phonePrefab;
			}
			if (SELSALIO.Common.LGApplication.app().isPad())
			{
				return m_tabPrefab;
			}
			if (SELSALIO.Common.LGApplication.app().isPc())
			{
				return m_pcPrefab;
			} 

			return defaultPrefab;
		}
	}
	/// <summary>
	/// Portrait takes priority over landscape, and defaultPrefab is used only when neither flag is
	/// set.
	/// </summary>
	[System.Serializable]
	public class LGOrientationSpecific : DeviceSpecificPrefabBase
	{
		public GameObject m_portraitPrefab;
		public GameObject m_landscapePrefab;
		
		protected override GameObject getPrefab()
		{
			if (SELSALIO.Common.LGApplication.app().isPortrait())
			{
				return m_portraitPrefab;
			}
			if (SELSALIO.Common.LGApplication.app().isLandscape())
			{
				return m_landscapePrefab;
			}

			return defaultPrefab;
		}
	}
	[System.Serializable]
	public class LGOsSpecific : DeviceSpecificPrefabBase
	{
		public GameObject m_androidPrefab;
		public GameObject m_iosPrefab;
		public GameObject m_wpPrefab;
		public GameObject m_pcPrefab;
		
		/// <summary>
		/// Returns m_pcPrefab whenever it is assigned, whatever the platform, and defaultPrefab
		/// otherwise.
		/// </summary>
		protected override GameObject getPrefab()
		{
			if (m_pcPrefab != null)
			{
				return m_pcPrefab;
			}

			return defaultPrefab;
		}
	} 

	[System.Serializable]
	public class LGSpecific : EVRONIAObject
	{
		#region METHODS

		/// <summary>
		/// With one prefab, it is returned unchanged. Otherwise each prefab gets a full name made
		/// from this object's name plus tokens, and the items are sorted by ascending weight. A
		/// search item built from this object's own name, with every token taken from the current
		/// device, is then matched, and the last equal item wins, so among equal names the most
		/// explicit prefab is chosen. For example, with base "Button" on a landscape phone,
		/// "ButtonPhone" (weight 1) and "ButtonPhoneLand" (weight 2) both match, and
		/// ButtonPhoneLand is returned. If nothing matches, the result is null.
		/// </summary>
		protected override GameObject getPrefab() 
		{
			if (m_prefabs.Length == 1)
			{
				return m_prefabs[0];
			}

			GameObject prefab = null;
			List<LGSpecificItem> items = new List<LGSpecificItem>();
			for (int i = 0; i < m_prefabs.Length; i++)
			{
				LGSpecificItem item = new LGSpecificItem();
				item.m_prefab = m_prefabs[i];
				item.m_fullName = gameObject.name;
	
				// calculateFullName must run before calculateWeight, because it sets the m_name
				// that the weight counts from.
				item.calculateFullName();

				item.calculateWeight();
				items.Add(item);
			}

			bool modified;
			do
			{
				modified = false;
				for (int i = 0; i < items.Count - 1; i++)
				{
					if(items[i].m_weight > items[i + 1].m_weight)
					{
						LGSpecificItem item = items[i];
						items.RemoveAt(i); 
						items.Insert(i + 1,item);
						modified = true;
					}
				}
			}
			while (modified);
			
			for (int i = 0; i < items.Count - 1; i++)
			{
				if(items[i].m_weight > items[i + 1].m_weight)
				{
					LGSpecificItem item = items[i];
					items.RemoveAt(i); 
					items.Insert(i + 1,item);
					modified = true;
				}
			}

			LGSpecificItem search = new LGSpecificItem();
			search.m_prefab = gameObject;
			search.m_fullName = gameObject.name;
			search.calculateFullName();

			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].m_fullName == search.m_fullName)
				{
					prefab = items[i].m_prefab;
				}
			}

			return prefab;
		}

		#endregion

		#region HEADER

		public GameObject[] m_prefabs;

		#endregion
	}

	public class LGSpecificItem
	{
		#region METHODS 

		/// <summary>
		/// Contains is case-sensitive and the first test that matches wins, so a name holding both
		/// "Phone" and "Tab" counts as a phone. An empty result means the name does not specify
		/// this category.
		/// </summary>
		public string deviceSpecifier()
		{
			if (m_name.Contains("Phone"))
			{
				return "phone";
			}
			if (m_name.Contains("Tab") || m_name.Contains("Pad"))
			{
				return "pad";
			}
			if (m_name.Contains("PC"))
			{
				return "pc";
			}

			return "";
		}
		public string screenSpecifier()
		{
			if (m_name.Contains("Ord"))
			{
				return "ord";
			}
			if (m_name.Contains("Long"))
			{
				return "long";
			}
			if (m_name.Contains("Wide"))
			{
				return "wide";
			}

			return "";
		}
		public string orientationSpecifier()
		{
			if (m_name.Contains("Land"))
			{
				return "land";
			}
			if (m_name.Contains("Port"))
			{
				return "port";
			}

			return "";
		}
		/// <summary>
		/// Tokens match anywhere in the name, so "And" also matches inside longer words such as
		/// "Android".
		/// </summary>
		public string platformSpecifier()
		{
			if (m_name.Contains("And"))
			{
				return "and";
			}
			if (m_name.Contains("Ios"))
			{
				return "ios";
			}
			if (m_name.Contains("Win"))
			{
				return "win";
			}
			if (m_name.Contains("Mac"))
			{
				return "mac";
			}
			if (m_name.Contains("Lnx"))
			{
				return "lnx";
			}
			if(m_name.Contains("Web"))
			{
				return "web";
			}
			
			return "";
		}

		/// <summary>
		/// Uses the same token spellings as the name parsers, so a filled-in value compares equal
		/// to an explicit one.
		/// </summary>
		public string currentDeviceSpecifier()
		{
			if (SELSALIO.Common.LGApplication.app().isPhone())
			{
				return "phone";
			}
			if (SELSALIO.Common.LGApplication.app().isPad())
			{
				return "pad";
			}
			if (SELSALIO.Common.LGApplication.app().isPc())
			{
				return "pc"; 
			}

			return "";
		}
		public string currentScreenSpecifier()
		{
			if (SELSALIO.Common.LGApplication.app().isOrdinary())
			{
				return "ord";
			}
			if (SELSALIO.Common.LGApplication.app().isLong())
			{
				return "long";
			}
			if (SELSALIO.Common.LGApplication.app().isWide())
			{
				return "wide";
			}
			
			return "";
		}
		public string currentOrientationSpecifier()
		{
			if (SELSALIO.Common.LGApplication.app().isLandscape())
			{
				return "land";
			}
			if (SELSALIO.Common.LGApplication.app().isPortrait())
			{
				return "port";
			}
			
			return "";
		}
		/// <summary>
		/// Desktop players and editors, Android, iOS and WebGL are recognised; on any other
		/// platform this returns an empty string.
		/// </summary>
		public string currentPlatformSpecifier()
		{
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				return "win";
			}
			if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				return "mac";
			}
			if (Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.LinuxEditor)
			{
				return "lnx";
			}
			if (Application.platform == RuntimePlatform.Android)
			{
				return "and";
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return "ios";
			}
			if (Application.platform == RuntimePlatform.WebGLPlayer)
			{
				return "web";
			}
			return "";
		}

		/// <summary>
		/// The weight counts the categories the name states explicitly, from 0 to 4.
		/// </summary>
		public void calculateWeight()
		{
			m_weight = 0;
			if (deviceSpecifier().Length > 0)
			{
				m_weight++;
			}
			if (orientationSpecifier().Length > 0)
			{
				m_weight++;
			}
			if (screenSpecifier().Length > 0)
			{
				m_weight++;
			}
			if (platformSpecifier().Length > 0)
			{
				m_weight++;
			}
		}
		/// <summary>
		/// m_name is the prefab name from the last character of the base name onward: base "Button"
		/// with prefab "ButtonPhone" gives "nPhone". m_fullName must be non-empty and at most one
		/// longer than the prefab name, or Substring throws. Tokens are appended in the order
		/// device, orientation, screen, platform, and each missing one is taken from the running
		/// device.
		/// </summary>
		public void calculateFullName()
		{
			m_name = m_prefab.name.Substring(m_fullName.Length - 1);
			if (deviceSpecifier().Length > 0)
			{
				m_fullName += deviceSpecifier();
			}
			else
			{
				m_fullName += currentDeviceSpecifier();
			}
			if (orientationSpecifier().Length > 0)
			{
				m_fullName += orientationSpecifier();
			}
			else
			{
				m_fullName += currentOrientationSpecifier();
			}
			if (screenSpecifier().Length > 0)
			{
				m_fullName += screenSpecifier();
			}
			else
			{
				m_fullName += currentScreenSpecifier();
			}
			if (platformSpecifier().Length > 0)
			{
				m_fullName += platformSpecifier();
			}
			else
			{
				m_fullName += currentPlatformSpecifier();
			}
		}

		#endregion
		#region HEADER

		public string m_name;
		public string m_fullName;
		public GameObject m_prefab;
		public int m_weight;

		#endregion
	}
	 
	#endregion

	#region PREFAB STORAGE

	/// <summary>
	/// Indexes the scene and modal prefabs set in the inspector by lowercased object name.
	/// Duplicate names throw. One static instance is shared, and the default pack registers it.
	/// </summary>
	public class EVRONIAPrefabStorage : MonoBehaviour
	{
		#region METHODS

		public void create()
		{
			m_scenes = new Dictionary<string, EVRONIAObject>();
			m_modals = new Dictionary<string, EVRONIAObject>();
			foreach (var scene in scenes)
			{
				m_scenes.Add(scene.name.ToLower(),scene);	
			}
			foreach (var modal in modals)
			{
				m_modals.Add(modal.name.ToLower(),modal);	
			}
		}
		
		public static void setInstance(EVRONIAPrefabStorage instance)
		{
			m_instance = instance;
		}

		public static EVRONIAPrefabStorage getInstance()
		{
			return m_instance;
		}

		#endregion

		#region HEADER

		/// <summary>
		/// These are copied into the global instance by unpackAllAssets only when set.
		/// </summary>
		public EVRONIAObject sceneAppLoad;
		public EVRONIAObject sceneNotFound;
		public EVRONIAObject sceneDownloading;
		[SerializeField]
		protected EVRONIAObject[] scenes;
		[SerializeField]
		protected EVRONIAObject[] modals;

        public Dictionary<string,EVRONIAObject> m_scenes;
        public Dictionary<string,EVRONIAObject> m_modals;
		protected static EVRONIAPrefabStorage m_instance;

		#endregion
	}

	#endregion

	#region SPRITE

	[System.Serializable]
	public class DeviceSpecificSpriteBase : MonoBehaviour
	{
		#region METHODS

		public virtual Sprite getSprite()
		{
			return defaultSprite;
		}

		#endregion

		#region HEADER

		public Sprite defaultSprite;

		#endregion
	}
	/// <summary>
	/// A pad gets tabSprite, and anything else gets defaultSprite.
	/// </summary>
	[System.Serializable]
	public class DeviceSpecificSpritePT : DeviceSpecificSpriteBase 
	{
		#region METHODS

		public override Sprite getSprite()
		{
			if (SELSALIO.Common.LGApplication.app().isPad())
			{
				return tabSprite;
			}
			
			return defaultSprite;
		}
		#endregion

		#region HEADER

		public Sprite tabSprite;

		#endregion
	}
	public class EVRONIASpriteCollection : MonoBehaviour
	{
		#region HEADER

		public Sprite[] m_sprites;
		/// <summary>
		/// Lowercased, this becomes the collection's key in the sprite storage.
		/// </summary>
		public string m_name;
		public string m_tags;

		#endregion
	}
    public class EVRONIASpriteStorage : MonoBehaviour
	{
		#region METHODS

		/// <summary>
		/// Builds a two-level map from lowercased collection name to lowercased sprite name. A
		/// repeated name at either level throws.
		/// </summary>
		public void create()
		{
            m_sprites = new Dictionary<string,Dictionary<string,Sprite>>();
            foreach (var collection in m_collections)
			{  
				Dictionary<string,Sprite> sprites = new Dictionary<string, Sprite>();
				foreach (var sprite in collection.m_sprites)
				{
                    sprites.Add(sprite.name.ToLower(),sprite);
				}
                m_sprites.Add(collection.m_name.ToLower(),sprites);
			}
		}
        public static void setInstance(EVRONIASpriteStorage instance)
		{
			m_instance = instance;
		}
		public static EVRONIASpriteStorage getInstance()
		{
			return m_instance;
		}
		
		/// <summary>
		/// Both names are lowercased, so lookup ignores case: getSprite("Icons","Coin") reads
		/// m_sprites["icons"]["coin"]. It returns null before create has run or when either name is
		/// missing.
		/// </summary>
		public Sprite getSprite(string collection,string name)
		{
            if (m_sprites == null)
            {
                return null;
            }
            if (!m_sprites.ContainsKey(collection.ToLower()))
            {
                return null;
            }
            if (!m_sprites[collection.ToLower()].ContainsKey(name.ToLower()))
            {
                return null;
            }
            return m_sprites[collection.ToLower()][name.ToLower()];
		}
		
		#endregion

		#region HEADER 

		public EVRONIASpriteCollection[] m_collections;
        public Dictionary<string,Dictionary<string,Sprite>> m_sprites;
		protected static EVRONIASpriteStorage m_instance;

		#endregion
	}

	#endregion
}
