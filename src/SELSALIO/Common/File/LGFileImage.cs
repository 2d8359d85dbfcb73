/*
 * Loads and saves Texture2D images under the persistent data folder and picks the encoding from
 * the file extension. remove, load and save each record the full path and take m_format from the
 * text after the last '.', so "pics/a.png" gives "png". load keeps both the raw bytes and a
 * decoded texture. save encodes m_image to PNG or JPG and writes the result.
 */
using System.IO;
using System;

using UnityEngine;

namespace SELSALIO.Common.File
{
	public class LGFileImage : LGFile
	{
		protected Texture2D m_image;
		protected string m_format;

		public bool isPNG()
		{
			// m_format must be set by setPNG, setJPG or a path call, or Equals on null throws. The
			// comparison is case-sensitive, so "PNG" fails both tests.
			return m_format.Equals("png");
		}

		public bool isJPG()
		{
			return m_format.Equals("jpg");
		}

		public void setPNG()
		{
			m_format = "png";
		}

		public void setJPG()
		{
			m_format = "jpg";
		}

		public override void remove(string path) // path from data
		{
			path = Application.persistentDataPath + "/" + path;
			m_path = path;
			m_format = path.Split('.')[path.Split('.').Length - 1];

			if (m_path.Contains("/"))
			{
				int pos = m_path.LastIndexOf('/');
				string dirs = m_path.Remove(pos);

				if (Directory.Exists(dirs) == false)
				{
					return;
				}
			}

			if (System.IO.File.Exists(m_path) == false)
			{
				return;
			}

			System.IO.File.Delete(m_path);
		}
		public override bool load(string path) // path from data
		{
			path = Application.persistentDataPath + "/" + path;
			m_path = path;
			m_format = path.Split('.')[path.Split('.').Length - 1];

			if (m_path.Contains("/"))
			{
				int pos = m_path.LastIndexOf('/');
				string dirs = m_path.Remove(pos);

				if (Directory.Exists(dirs) == false)
				{
					return false;
				}
			}

			if (System.IO.File.Exists(m_path) == false)
			{
				return false;
			}

			m_content = System.IO.File.ReadAllBytes(m_path);

			// ImageConversion.LoadImage resizes the texture to the decoded image, so the 1x1 size
			// is only a placeholder.
			m_image = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			UnityEngine.ImageConversion.LoadImage(m_image, m_content);

			// ReadAllBytes returns an array or throws, so this returns true once the file is read.
			// Whether decoding worked is not reflected.
			return m_content != null;
		}

		public override bool save(string path) // path from data
		{
			path = Application.persistentDataPath + "/" + path;
			m_path = path;
			m_format = path.Split('.')[path.Split('.').Length - 1];

			if (m_path.Contains("/"))
			{
				int pos = m_path.LastIndexOf('/');
				string dirs = m_path.Remove(pos);

				if (Directory.Exists(dirs) == false)
				{
					Directory.CreateDirectory(dirs);
				}
			}

			// m_image must be set. For an extension other than exactly "png" or "jpg", m_content
			// keeps whatever it held, such as bytes from an earlier load, and those bytes are
			// written.
			if (isPNG())
			{
				m_content = m_image.EncodeToPNG();
			}
			else
			if (isJPG())
			{
				m_content = m_image.EncodeToJPG();
			}

			System.IO.File.WriteAllBytes(m_path, m_content);

			return System.IO.File.Exists(path);
		}

		public Texture2D contentImage()
		{
			return m_image;
		}

		public void contentImageSet(Texture2D content)
		{
			m_image = content;
		}
	}
}
