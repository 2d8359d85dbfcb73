/*
 * Parses one payline from a data node: its id, optional hex color, cap side and numbered points
 * t_1, t_2 and so on, each an "x,y" pair returned as a Vector3 at fixed depth.
 */
using System;
using System.Globalization;
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Solreria.Slots
{
	public class VELDETOSlotLine
	{
		protected LGData m_data;

		protected float m_z;
		protected int m_points;
		protected Color m_color;
		protected int m_id;

		protected string m_cap;

		public VELDETOSlotLine(LGData data)
		{
			m_data = data;
			m_id = m_data.attrInt("id");

			//Линя сдвигаем к наблюдателю
			m_z = -0.01f;
			if(m_data.isAttr("color"))
			{
				string color = m_data.attrStr("color");
				// The first two characters are skipped and the next six read as red, green and
				// blue hex pairs, so "xxFF8000" gives about (1, 0.5, 0).
				float r = int.Parse(color.Substring(2, 2), NumberStyles.HexNumber) / 255.0f;
				float g = int.Parse(color.Substring(4, 2), NumberStyles.HexNumber) / 255.0f;
				float b = int.Parse(color.Substring(6, 2), NumberStyles.HexNumber) / 255.0f;

				m_color = new Color(r, g, b);
			}

			//Проверка на точки, ищем параметры "t_х"
			m_points = 0;
			// pointCount is the highest t_ suffix found, not the number of t_ attributes, so t_1,
			// t_2 and t_5 give 5.
			for(int i = 0; i < m_data.attrCount(); i++)
			{
				string s = m_data.attr(i);
				if(s.Substring(0, 2) == "t_")
				{
					int c = int.Parse(s.Substring(2));
					if(c > m_points)
					{
						m_points = c;
					}
				}
			}

			m_cap = m_data.attrStr("cap");

		}

		public bool isColor()
		{
			// Without a color attribute m_color keeps its default all-zero value, which equals
			// Color.clear, so this returns false.
			return !m_color.Equals(Color.clear);
		}

		public int id()
		{
			return m_id;
		}

		public bool isLeft()
		{
			return m_cap == "left";
		}
		public bool isRight()
		{
			return m_cap == "right";
		}
		/// <summary>
		/// A cap text other than left or right, including a missing one, counts as both caps.
		/// </summary>
		public bool isBothCaps()
		{
			return(!isLeft() && !isRight());
		}

		public Vector3 point(int i)
		{
			string point = m_data.attr("t_" + (i + 1));
			return new Vector3(float.Parse(point.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture), 
				float.Parse(point.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture), m_z);
		}

		public int pointCount()
		{
			return m_points;
		}

		public Color color()
		{
			return m_color;
		}
	}
}
