/*
 * Stores an LGData value as a text file, using LGFileString for the text step. load reads the text
 * and parses it into a new LGData; save serializes m_contentData back to text before the text
 * save.
 */
using System.IO;

using UnityEngine;

namespace SELSALIO.Common.File
{
	public class LGFileData : LGFileString
	{
		protected LGData m_contentData;

		public override bool load(string path)
		{
			if (base.load(path) == false)
			{
				return false;
			}

			// A fresh LGData is made on each successful load; a failed load keeps the previous
			// value.
			m_contentData = new LGData();
			m_contentData.fromString(contentString());

			return true;
		}

		public override bool save(string path)
		{
			m_path = path;
			// m_contentData must be set by load or contentDataSet, or this throws
			// NullReferenceException. base.save replaces the m_path set above with the full path.
			m_contentStr = m_contentData.toString();

			if (base.save(path) == false)
			{
				return false;
			}

			return true;
		}

		public LGData contentData()
		{
			return m_contentData;
		}

		public void contentDataSet(LGData content)
		{
			m_contentData = content;
		}
	}
}
