/*
 * Text version of LGFile: it uses the same path prefix and folder checks, but load reads the whole
 * file into m_contentStr with File.ReadAllText and save writes m_contentStr back. LGFileData
 * builds on it for parsed data.
 */
using System.IO;
using System;

using UnityEngine;
using System.Collections.Generic;

namespace SELSALIO.Common.File
{
	public class LGFileString : LGFile
	{
		protected string m_contentStr;

		public override bool load(string path)
		{
			path = Application.persistentDataPath + "/" + path;
			m_path = path;

			// Cleared first, so a failed load returns false and leaves no stale text.
			m_contentStr = null;

			if (m_path.Contains("/"))
			{
				int pos = m_path.LastIndexOf('/');
				string dirs = m_path.Remove(pos);

				if (Directory.Exists(dirs) == false)
				{
					return false;
				}
			}

			if (System.IO.File.Exists(m_path))
			{
				m_contentStr = System.IO.File.ReadAllText(m_path);
			}

			return m_contentStr != null;
		}

		public override bool save(string path)
		{
			path = Application.persistentDataPath + "/" + path;
			m_path = path;

			if (m_path.Contains("/"))
			{
				int pos = m_path.LastIndexOf('/');
				string dirs = m_path.Remove(pos);

				if (Directory.Exists(dirs) == false)
				{
					Directory.CreateDirectory(dirs);
				}
			}

			System.IO.File.WriteAllText(m_path, m_contentStr);

			return System.IO.File.Exists(path);
		}

		public string contentString()
		{
			return m_contentStr;
		}

		public void contentStringSet(string content)
		{
			m_contentStr = content;
		}
	}
}
