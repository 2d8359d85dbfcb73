/*
 * A news item whose text is fetched over HTTP from m_path. When the download finishes, the
 * URL-decoded text goes into m_content and the bound cell, if any, is told to refresh.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Networking;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class VELDETONews : VELDETOObject
	{
		public string m_name;
		public string m_content;
		public string m_time;
		public string m_path;
		public EVRONIANewsCell m_cell;

		/// <summary>
		/// The coroutine runs on EVRONIARoot.current, so that object must exist and be active.
		/// </summary>
		public void download()
        {
			EVRONIARoot.current.StartCoroutine(GetNews(m_path));
		}
		private IEnumerator GetNews(string path)
		{
			UnityWebRequest www = UnityWebRequest.Get(path);

			yield return www.SendWebRequest();

			// On any error, m_content and the cell stay as they were and nothing is reported.
			if (www.error == null || www.error.Length == 0)
			{
				m_content = LGCommon.urlDecode(www.downloadHandler.text);
				if (m_cell != null)
					m_cell.update();
			}
		}
	}
}
