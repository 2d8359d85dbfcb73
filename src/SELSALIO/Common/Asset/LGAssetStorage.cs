using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

namespace SELSALIO.Common.Asset
{
	public class LGAssetStorage
		: LGObjectUpdate
	{
		public class LGAssetDownload
			: LGObject
		{
			public string m_type;
			public string m_url; // url to find bundle
			public string m_name;
			public UnityWebRequestAsyncOperation m_request;
			public string m_progress;
		}
		//------------------------------------------------------------------------
		public const string eventInitTry = "event/assetstorage/init/try";
		public const string eventInit = "event/assetstorage/init";
		public const string eventLoad = "event/assetstorage/load";
		public const string eventSize = "event/assetstorage/size";
		public const string eventProgress = "event/assetstorage/progress";

		protected string m_progress = null;
		protected bool m_dlc; // if this is a DLC or true to support IAP enable objects
		public UnityWebRequestAsyncOperation m_request = null; // for loading 
		//******************************************
		protected string m_bundlesUrl;
		protected string m_bundlesXMLUrl;
		public LGData  m_bundles;
		protected string m_bundlesOS; // platform folder of the bundles, set by bundleVersion
		//******************************************

		private Dictionary<string, object> m_assets;
		private LGData m_assetDictionary;
		private List<string> m_downloadQueue;
		//-------------------------------------------------------------------------
		public LGAssetStorage()
		{
			m_assets = null;
			m_assetDictionary = null;
			m_downloadQueue = null;
		}
		//-------------------------------------------------------------------------
		public bool isDlc() { return m_dlc; }
		//-------------------------------------------------------------------------
		public string progress() { return m_progress; }
		//-------------------------------------------------------------------------
		protected override bool onStart()
		{	//assets
			LGApplication.root().GetComponentInChildren<LGAssetPack>().awake();
			m_assets = new Dictionary<string, object>();
			m_downloadQueue = new List<string>();
			LGAssetPack.defaultPack().create();
			return (true);
		}
		//-------------------------------------------------------------------------
		// load asset table and if present check for assets assignment 
		// and then if present download assets
		public bool init()
		{
			logMsg("LGAssetStorage init try...");
			eventSend(eventInitTry, this, 0);
			if (isDlc())
			{
				logMsg("fromWebResource...");
				if (LGData.lgData().fromWebResource("xml/assets.xml", onLoadAssets) == true)
				{
					return true;
				}
			}
			else
			{
				logMsg("fromResource...");
				LGData data = LGData.lgDataFromResource("xml/assets");
				if (data != null)
				{
					loadData(data);
					//if url is present lets try to load it
					if (m_bundlesUrl != null && m_bundlesXMLUrl != null)
					{
						loadBundles();
						return true;
					}
					logMsg("LGAssetStorage init ok, no bundle-urls found");
					eventSend(eventInit, this, 0);
					//it is still ok
					return true;
				}
				else
				{
					logMsg("init failed but it's ok");
					eventSend(eventInit, this, 0);
					//it is still ok
					return true;
				}
			}
			logMsg("init failed");
			eventSend(eventInit, this, 1);
			return false;
		}
		//-------------------------------------------------------------------------
		protected void onLoadAssets(LGEvent e)
		{
			LGData data = null;
			if (e.isOk() == true)
			{
				data = e.m_data as LGData;
				if (data != null)
				{
					loadData(data);
					if (m_bundlesUrl != null && m_bundlesXMLUrl != null)
					{
						loadBundles();
						return;
					}
					logMsg("LGAssetStorage init ok, no bundle-urls found");
				}
				else
				{
					e.m_error = 1;
					logMsg("init failed");
				}
			}
			else
			{
				logMsg("init failed");
			}
			//all is ok if its loaded
			eventSend(eventInit, this, e.m_error);
		}
		//-------------------------------------------------------------------------
		private void loadData(LGData data)
		{
			m_assetDictionary = data;
			LGAssetPack.defaultPack().config(m_assetDictionary);

			//if urls are present lets try to load bundles
			if (data.isAttr("bundles_url") == true)
			{
				m_bundlesUrl = data.attrStr("bundles_url");
			}

			//it is important to have it
			if (data.isAttr("bundles_xml_url") == true)
			{
				m_bundlesXMLUrl = data.attrStr("bundles_xml_url");
			}
			logMsg("data loaded");
		}
		//--------------------------------------------------------------------------------
		protected void loadBundles()
		{
			//for chache control we add unique number
			if (LGApplication.app().session().httpSend(m_bundlesXMLUrl + "?" + LGCommon.getRndWord(8), onLoadBundles) == false)
			{
				eventSend(eventInit, this, 1);
				return;
			}
		}
		//--------------------------------------------------------------------------------
		protected void onLoadBundles(LGEvent e)
		{
			LGData data = null;
			if (e.isError() == false)
			{
				data = (e.m_data as LGHttpData).responseData();
				if (data != null)
				{
					m_bundles = data;
					//all is ok if its loaded
					logMsg("LGAssetStorage init ok, bundles xml loaded");
				}
				else
				{
					e.m_error = 1;
					logMsg("load bundles.xml failed");
				}
			}
			else
			{
				logMsg("load bundles is not ok");
			}
			//all is ok if its loaded
			eventSend(eventInit, this, e.m_error);
		}
		//-------------------------------------------------------------------------
		public virtual bool hasAvailableAsset(string name, string type)
		{
			return LGAssetPack.defaultPack().hasAvailableAsset(name, type);
		}
		//-------------------------------------------------------------------------
		public object getAsset(string name)
		{
			if (m_assets.ContainsKey(name) == true)
			{
				return (m_assets[name]);
			}
			return (null);
		}
		//-------------------------------------------------------------------------
		public Texture2D getImage(string name)
		{
			return (getAsset(name) as Texture2D);
		}
		//-------------------------------------------------------------------------
		public GameObject getPrefab(string name)
		{
			return (getAsset(name) as GameObject);
		}
		//-------------------------------------------------------------------------
		public GameObject getGameObject(string name)
		{
			return (GameObject.Instantiate(getPrefab(name)));
		}
		//-------------------------------------------------------------------------
		public bool hasCachedScene(string scene)
		{
			string name = LGAssetPack.defaultPack().assetName(scene, "scene");
			return cachedModule(name);
		}

		public void getSizeScene(string scene)
		{
			string name = LGAssetPack.defaultPack().assetName(scene, "scene");
			LGApplication.root().StartCoroutine(GetSizeOfModule(name));
		}

		public void downloadScene(string scene)
		{
			string name = LGAssetPack.defaultPack().assetName(scene, "scene");
			if (m_assetDictionary.isNode(name) == false)
			{
				return;
			}
			LGData data = m_assetDictionary.node(name);

			List<string> assetNames = new List<string>();
			List<string> assetTypes = new List<string>();
			for (int i = 0; i < data.attrCount(); i++)
			{
				assetNames.Add(data.attr(i));
				string _type = data.attrStr(data.attr(i));
				assetTypes.Add(_type);
			}

			LGApplication.root().StartCoroutine(DownloadAndCacheModule(name, assetNames, assetTypes));
		}

		public bool hasCachedModule(string scene)
		{
			string name = LGAssetPack.defaultPack().assetName(scene, "module");
			return cachedModule(name);
		}

		public void getSizeModule(string scene)
		{
			string name = LGAssetPack.defaultPack().assetName(scene, "module");
			LGApplication.root().StartCoroutine(GetSizeOfModule(name));
		}
		public void downloadModule(string scene)
		{
			string name = LGAssetPack.defaultPack().assetName(scene, "module");
			if (m_assetDictionary.isNode(name) == false)
			{
				return;
			}
			LGData data = m_assetDictionary.node(name);

			List<string> assetNames = new List<string>();
			List<string> assetTypes = new List<string>();
			for (int i = 0; i < data.attrCount(); i++)
			{
				assetNames.Add(data.attr(i));
				string _type = data.attrStr(data.attr(i));
				assetTypes.Add(_type);
			}

			LGApplication.root().StartCoroutine(DownloadAndCacheModule(name, assetNames, assetTypes));
		}

		public bool hasCachedSpritePack(string bundle)
		{
			return cachedModule(bundle);
		}

		public void getSizeSpritePack(string bundle)
		{
			LGApplication.root().StartCoroutine(GetSizeOfModule(bundle));
		}

		public void downloadSpritePack(string bundle)
		{
			List<string> assetNames = new List<string>();
			List<string> assetTypes = new List<string>();
			assetNames.Add(bundle);
			assetTypes.Add("Sprite");
			LGApplication.root().StartCoroutine(DownloadAndCacheModule(bundle, assetNames, assetTypes));
		}

		public void downloadGame(string name)
		{
			string gameName = LGAssetPack.defaultPack().assetName(name, "game");

			if (m_assetDictionary.isNode(gameName) == false)
			{
				return;
			}
			LGData data = m_assetDictionary.node(gameName);

			if (data.isNode("dependencies") == true)
			{
				LGData deps = data.node("dependencies");
				for (int i = 0; i < deps.attrCount(); i++)
				{
					string depended = deps.attr(i);
					if (m_assets.ContainsKey(LGAssetPack.defaultPack().assetName(depended, "module") + "Module") == false)
					{
						// while we are downloading one module we need to queue other downloads
						// push scene loader to queue
						m_downloadQueue.Add(name);
						// load module here
						downloadModule(depended);
						return;
					}
				}
			}

			List<string> assetNames = new List<string>();
			List<string> assetTypes = new List<string>();
			for (int i = 0; i < data.attrCount(); i++)
			{
				assetNames.Add(data.attr(i));
				string _type = data.attrStr(data.attr(i));
				assetTypes.Add(_type);
			}

			LGApplication.root().StartCoroutine(DownloadAndCacheModule(gameName, assetNames, assetTypes));
		}

		public bool hasCachedGame(string name)
		{
			string scene = LGAssetPack.defaultPack().assetName(name, "game");
			return cachedModule(scene);
		}

		public void getSizeGame(string name)
		{
			string scene = LGAssetPack.defaultPack().assetName(name, "game");
			LGApplication.root().StartCoroutine(GetSizeOfModule(scene));
		}

		public void downloadAssetBundle(string bundle)
		{
			if (m_assetDictionary.isNode(bundle) == false)
			{
				return;
			}
			LGData data = m_assetDictionary.node(bundle);

			List<string> assetNames = new List<string>();
			List<string> assetTypes = new List<string>();
			for (int i = 0; i < data.attrCount(); i++)
			{
				assetNames.Add(data.attr(i));
				string _type = data.attrStr(data.attr(i));
				assetTypes.Add(_type);
			}

			LGApplication.root().StartCoroutine(DownloadAndCacheAsset(bundle, assetNames, assetTypes));
		}

		private int bundleVersion(string BundleName)
		{
			int version_number = 0;
			string OS = "";
			#if UNITY_STANDALONE_OSX
				OS = "osx";
			#endif
			#if UNITY_STANDALONE_LINUX
				OS = "linux";
			#endif
			#if UNITY_STANDALONE_WIN
				OS = "win";
			#endif
			#if UNITY_WEBGL
				OS = "webgl";
			#endif
			#if UNITY_IOS
				OS = "ios";
			#endif
			#if UNITY_ANDROID
				OS = "android";
			#endif
			m_bundlesOS = OS;
			if (m_bundles == null)
			{
				//no bundles define
				return 0;
			}
			LGData bundle = m_bundles.node(OS);
			string app_version = LGApplication.app().version();	
			double app_version_num = LGCommon.stringToDouble(app_version);
			double app_version_diff= app_version_num;
		
			for (int i = 0; i < bundle.nodeCount(); i++)
			{
				LGData node = bundle.node(i);
				double data_version_num = node.attrDouble("v");
				if (app_version_num > data_version_num)
				{
					if (app_version_num - data_version_num < app_version_diff)
					{
						app_version_diff = app_version_num - data_version_num;
						if (node.isAttr(BundleName) == true)
						{
							version_number = node.attrInt(BundleName);
						}
					}
				}

				if (node.attrStr("v") == app_version)
				{
					if (node.isAttr(BundleName) == true)
					{
						version_number = node.attrInt(BundleName);
						break;
					}
				}
			}

			return version_number;
		}

		IEnumerator DownloadAndCacheAsset(string BundleURL, List<string> AssetName, List<string> AssetType)
		{
			m_progress = "0";
			// Wait for the Caching system to be ready
			while (!Caching.ready)
				yield return null;

			int VERSION = bundleVersion(BundleURL);
			string url;
			if (m_bundlesUrl != null)
			{
				url = m_bundlesUrl;
			}
			else
			{
				url = Application.absoluteURL.Substring(0, Mathf.Max(0, Application.absoluteURL.LastIndexOf("/")));
			}
			string uri = url + "/" + m_bundlesOS + "/" + BundleURL + "_" + VERSION;
			logMsg("DownloadAndCacheAsset path=" + uri + "  version=" + VERSION);
			UnityWebRequest uwr = UnityWebRequestAssetBundle.GetAssetBundle(uri, (uint)VERSION, 0);
			m_request = uwr.SendWebRequest();
			yield return m_request;

			if (uwr.result == UnityWebRequest.Result.ProtocolError || uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.DataProcessingError)
			{
				eventSend(eventLoad, uwr.error, 1);
				yield break;
			}

			AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(uwr);
			foreach (string asset in AssetName)
			{
				m_assets[asset] = bundle.LoadAsset(asset);
			}
			bundle.Unload(false);
			eventSend(eventLoad, BundleURL, 0);
		}

		IEnumerator DownloadAndCacheModule(string BundleURL, List<string> AssetName, List<string> AssetType)
		{
			m_progress = "0";
			// Wait for the Caching system to be ready
			while (!Caching.ready)
				yield return null;

			int VERSION = bundleVersion(BundleURL);
			string url;
			if (m_bundlesUrl != null)
			{
				url = m_bundlesUrl;
			}
			else
			{
				url = Application.absoluteURL.Substring(0, Mathf.Max(0, Application.absoluteURL.LastIndexOf("/")));
			}
			string uri = url + "/" + m_bundlesOS + "/" + BundleURL + "_" + VERSION;
			logMsg("DownloadAndCacheModule path=" + uri + " version=" + VERSION);
			UnityWebRequest uwr = UnityWebRequestAssetBundle.GetAssetBundle(uri, (uint)VERSION, 0);
			m_request = uwr.SendWebRequest();
			yield return m_request;

			if (uwr.result == UnityWebRequest.Result.ProtocolError || uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.DataProcessingError)
			{
				eventSend(eventLoad, uwr.error, 1);
				yield break;
			}

			AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(uwr);
			m_request = null;
			{
				GameObject moduleObj = bundle.LoadAsset(BundleURL + "Module") as GameObject;
				// this object is SELSALIO.Common.Asset.LGAssetPack based class.
				LGAssetPack pack = moduleObj.GetComponent<LGAssetPack>();
				// first activate pack config there
				pack.load();
				m_assets[moduleObj.name] = pack;
				for (int i = 0; i < AssetName.Count; i++)
				{
					string name = AssetName[i];
					string type = AssetType[i];
					// make sure that asset atom data is correct
					pack.unpackAsset(name, type);
				}
			}
			// Send event with delay because it has to start Module Config to make available the fonts
			if (m_downloadQueue.Count == 0)
			{
				eventDelay(eventLoad, BundleURL, 0);

			}
			else
			{
				// call download task
				string next = m_downloadQueue[0];
				m_downloadQueue.Remove(next);
				downloadGame(next);
			}

			// Unload the AssetBundles compressed contents to conserve memory     
			bundle.Unload(false);
		}

		IEnumerator GetSizeOfModule(string BundleURL)
		{
			int VERSION = bundleVersion(BundleURL);
			string url;
			if (m_bundlesUrl != null)
			{
				url = m_bundlesUrl;
			}
			else
			{
				url = Application.absoluteURL.Substring(0, Mathf.Max(0, Application.absoluteURL.LastIndexOf("/")));
			}
			string uri = url + "/" + m_bundlesOS + "/" + BundleURL + "_" + VERSION;
			UnityWebRequest www = UnityWebRequest.Head(uri);
			yield return www.SendWebRequest();

			if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.DataProcessingError)
			{
				eventDelay(eventSize, "", 0);
			}
			else
			{
				string s_sizeByte = www.GetResponseHeader("Content-Length");
				eventDelay(eventSize, s_sizeByte, 0);
			}
		}


		public bool cachedModule(string BundleURL)
		{
			int VERSION = bundleVersion(BundleURL);
			string url;
			if (m_bundlesUrl != null)
			{
				url = m_bundlesUrl;
			}
			else
			{
				url = Application.absoluteURL.Substring(0, Mathf.Max(0, Application.absoluteURL.LastIndexOf("/")));
			}
			string uri = url + "/" + m_bundlesOS + "/" + BundleURL + "_" + VERSION;

			List<Hash128> list = new List<Hash128>();
			Caching.GetCachedVersions(uri, list);
			if (list.Count > 0)
			{
				return true;
			}

			list = new List<Hash128>();
			Caching.GetCachedVersions(BundleURL, list);
			if (list.Count > 0)
			{
				return true;
			}

			Caching.GetCachedVersions(BundleURL + "_" + VERSION, list);
			if (list.Count > 0)
			{
				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------------
		protected override void onUpdate(long now)
		{
			if ((m_request) == null)
			{
				return;
			}
			string s = m_progress;
			m_progress = (int)(m_request.progress * 100.0f) + "";
			if (m_progress.Substring(0, 1) != s.Substring(0, 1) || s == "0")
			{
				logMsg("download " + m_progress + "%", "green");
			}
		}
		public void text(string text)
		{
#if UNITY_WEBGL && !UNITY_EDITOR
		Application.ExternalCall("url", text);
#endif
			Application.OpenURL(text);
		}
	}
}
