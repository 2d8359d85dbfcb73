/*
 * Loads the news list once the session locator event arrives and keeps the entries in a dictionary
 * keyed by news id. onCreate subscribes to the locator and wake events. onLocator builds the list
 * URL from the image host, project id and language, then runs the download coroutine on
 * EVRONIARoot.current. A successful download is split into tags, and each tag becomes a
 * VELDETONews entry that is told to download its own file. news() hands out a snapshot list of the
 * stored entries.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

using System;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Sockets;
using SELSALIO.Models;
using SELSALIO.Modules.Session;

namespace SELSALIO.Modules.News
{
	public class LGNews : LGObject
	{
		protected string             m_path;
		protected string             m_newsData;

		//================================================================
		//継承・実装

		//----------------------------------------------------------------
		// コール

		/// <summary>
		/// 作成時に呼ばれる
		/// </summary>
		protected override bool onCreate()
		{
			if (!base.onCreate())
				return false;
			
			RuntimePlatform platform = Application.platform;
			
			//重要インスタンスにイベントサインを取る
			switch(platform) {
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
				break;
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.IPhonePlayer:
			case RuntimePlatform.PS3:
			case RuntimePlatform.XBOX360:
			case RuntimePlatform.Android:
			case RuntimePlatform.WebGLPlayer:
				break;
			}
			eventSign("/event/session/locator", onLocator);
			eventSign("/event/session/wake", onWake);
			return true;
		}
		protected override void onDestroy()
		{
			base.onDestroy();
		}

		//============================================================================
		// uniそんの機能じゃなくてサンドボックス（？）で動かすようにした

		/// <summary>
		/// URLの取得が終わった時、NEWSのデータをリクエスト
		/// </summary>
		/// <param name="e"></param>
		protected void onLocator(LGEvent e)
		{
			// A failed locator leaves m_path and the current list untouched.
			if(e.isError())
			{
				return;
			}

			m_path = "https://" + LGSession.getUrlImg() + "/xml/news/" + LGApplication.app().projectId() + "/" + LGApplication.app().language() + ".xml";

			// Unityのクラスじゃないとダメ
			EVRONIARoot.current.StartCoroutine(GetNewsList(m_path));
		}
		
		private IEnumerator GetNewsList(string path) {
			UnityWebRequest www = UnityWebRequest.Get(path);
			yield return www.SendWebRequest();
			
			// Only a request without error text stores the body and parses it; on error the
			// previous list stays as it was.
			if (string.IsNullOrEmpty (www.error) || www.error.Length == 0)
			{
				m_newsData = www.downloadHandler.text;
				onGetNewsList();
			}
		}
		
		/// <summary>
		/// NEWSリストのリクエスト結果
		/// </summary>
		private void onGetNewsList()
		{
			// Clearing first lets a later locator event rebuild the list instead of adding to it.
			// Within one feed, two entries with the same id still make Dictionary.Add throw.
			m_news.Clear();
			
			// Splitting on '>' yields one tag per piece, and the '>' is appended back before
			// parsing. Pieces shorter than two characters, such as the empty string after the
			// final '>', are skipped.
			string[] y = m_newsData.Split('>');
			for (int j = 0; j < y.Length; j++) {
				if (y [j].Length >= 2) {
					string xml = y[j] + ">";
					LGData data = new LGData ("news");
					data.fromString (xml);

					VELDETONews news = new VELDETONews();
					news.m_id = data.attrInt("id");
					news.m_name = LGCommon.urlDecode(data.attrStr("name"));
					// Keeps only the text before the first space of the decoded time value.
					news.m_time = LGCommon.urlDecode(data.attrStr("time")).Split (' ') [0];
					// Each entry's own file is addressed by its numeric id under the project
					// folder, with no language segment.
					news.m_path = "https://" + LGSession.getUrlImg() + "/xml/news/" + LGApplication.app().projectId() + "/" + news.m_id + ".xml";
					m_news.Add(news.m_id, news);
					
					news.download();
				}
			}
		}

		/// <summary>
		/// 起動時に、ロケーター処理が行われた際の処理
		/// </summary>
		/// <param name="e"></param>
		protected void onWake(LGEvent e)
		{

		}
		
		/// <summary>
		/// Returns a new list on each call, so callers can change it without affecting m_news; the
		/// order follows the dictionary's enumeration.
		/// </summary>
		public List<VELDETONews> news()
		{
			List<VELDETONews> list = new List<VELDETONews> ();
			foreach (VELDETONews news in m_news.Values)
				list.Add (news);
			return list;
		}

		//================================================================
		// データ
		
		private Dictionary<int, VELDETONews> m_news = new Dictionary<int, VELDETONews>();
	}
}
