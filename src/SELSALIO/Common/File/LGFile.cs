/*
 * Reads and writes raw bytes under Unity's persistent data folder; subclasses for text, parsed
 * data and images override load, save and remove. Every path argument is relative: each method
 * prefixes Application.persistentDataPath and '/', then checks or creates the parent folder before
 * touching the file. load fills m_content and save writes m_content, so contentSet must come
 * before a save. m_path keeps the last full path used.
 */
using System;
using System.IO;

using UnityEngine;

namespace SELSALIO.Common.File
{
	public class LGFile : LGObjectUpdate
	{
		protected byte []m_content;
		protected string m_path;

		/// <summary>
		/// Deletes the parent folder of the given path with all its contents, not the file itself:
		/// for "a/b/c.txt" it removes &lt;persistent&gt;/a/b. Returns false only when that folder
		/// is absent.
		/// </summary>
		public static bool deleteDir(string path) // path from data
		{
			path = Application.persistentDataPath + "/" + path;

            // A '/' was just prepended, so this test holds on every call; dirs is the text before
            // the last '/'.
            if (path.Contains("/"))
			{
                int pos = path.LastIndexOf('/');
                string dirs = path.Remove(pos);

                if (Directory.Exists(dirs) == false)
				{
                    return false;
                }
				
                Directory.Delete(dirs, true);
			}

			return true;
		}

		/// <summary>
		/// True only when both the parent folder and the file exist.
		/// </summary>
		public static bool isExist(string path) // path from data
		{
			path = Application.persistentDataPath + "/" + path;

            if (path.Contains("/"))
			{
                int pos = path.LastIndexOf('/');
                string dirs = path.Remove(pos);

                if (Directory.Exists(dirs) == false)
				{
                    return false;
                }
			}

			if (System.IO.File.Exists(path))
			{
				return true;
			}

			return false;
		}

		public virtual void remove(string path) // path from data
		{
			path = Application.persistentDataPath + "/" + path;

            if (path.Contains("/"))
			{
                int pos = path.LastIndexOf('/');
                string dirs = path.Remove(pos);

                if (Directory.Exists(dirs) == false)
				{
                    return;
                }
			}

			if (System.IO.File.Exists(path) == false)
			{
				return;
			}

			System.IO.File.Delete(path);
		}

		public virtual bool load(string path) // path from data
		{
			path = Application.persistentDataPath + "/" + path;
			m_path = path;

			// Cleared first, so a failed load never leaves the previous file's bytes. The result
			// is true once the file was read.
			m_content = null;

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
				m_content = System.IO.File.ReadAllBytes(m_path);
			}

			return m_content != null;
		}

		/// <summary>
		/// Creates any missing folders, then writes m_content. File.WriteAllBytes throws on a null
		/// array, so the bytes must be set first.
		/// </summary>
		public virtual bool save(string path) // path from data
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

			System.IO.File.WriteAllBytes(m_path, m_content);

			return System.IO.File.Exists(path);
		}

		public object content()
		{
			return m_content;
		}

		public void contentSet(object content)
		{
			// The 'as' cast turns any argument that is not a byte array into null instead of
			// throwing.
			m_content = content as byte [];
		}
	}
}
