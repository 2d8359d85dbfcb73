/*
 * Loads the paylines from a data node: styling for normal, winning-active and winning-passive
 * lines from an optional view node, left and right cap values, and one VELDETOSlotLine per child
 * of the coordinates node. Lines are then found by id through line. isCreate tells callers whether
 * loading happened; without a coordinates node the object stays empty and every style field keeps
 * its default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using UnityEngine;

namespace SELSALIO.Solreria.Slots
{

	public class VELDETOSlotLines
	{
		private LGData m_data;
		private List<VELDETOSlotLine> m_lines;
		private Color m_colorNormal;
		private Color m_colorActive;
		private Color m_colorPassive;
		private Color m_glowNormal;
		private Color m_glowActive;
		private Color m_glowPassive;
		private int m_thicknessNormal;
		private int m_thicknessActive;
		private int m_thicknessPassive;
		private int m_alphaNormal;
		private int m_alphaActive;
		private int m_alphaPassive;
		private int m_capLeft;
		private int m_capRight;

		public bool isCreate;

		public VELDETOSlotLines(LGData data)
		{
			m_data = data;
			m_lines = new List<VELDETOSlotLine>();
			
			// A null node or one without coordinates ends construction here, leaving the line list
			// empty and caps and styles at defaults.
			if((m_data == null) || !m_data.isNode("coordinates"))
			{
				isCreate = false;
				return;
			}

			LGData view = m_data.node("view");
			if(view!=null)
			{
				// Each view child is matched by its type text; a later child of the same type
				// overwrites an earlier one, and other types are ignored, though their color and
				// glow are still parsed.
				for(int k = 0; k < view.nodeCount(); k++)
				{
					LGData line = view.node(k);
					string color = line.attrStr("color");
					Color col = colorConvert(color);
					string glow = line.attrStr("glow");
					Color colglow = colorConvert(glow);
					int thickness = line.attrInt("thickness");
					int alpha = line.attrInt("alpha");
					if (line.attrStr("type") == "line")
					{
						m_colorNormal = col;
						m_glowNormal = colglow;
						m_thicknessNormal = thickness;
						m_alphaNormal = alpha;
					}
					else if (line.attrStr("type") == "lineWinActiv")
					{
						m_colorActive = col;
						m_glowActive = colglow;
						m_thicknessActive = thickness;
						m_alphaActive = alpha;
					}
					else if (line.attrStr("type") == "lineWinPassiv")
					{
						m_colorPassive = col;
						m_glowPassive = colglow;
						m_thicknessPassive = thickness;
						m_alphaPassive = alpha;
					}

				}
				
			}
		
			LGData cap = m_data.node("cap");
			m_capLeft = cap.attrInt("left");
			m_capRight = cap.attrInt("right");

			LGData coordinates = m_data.node("coordinates");
			// Lines keep the order of the coordinates children; ids come from each child's own
			// attribute, not from this index.
			for(int i = 0; i < coordinates.nodeCount(); i++)
			{
				LGData l = coordinates.node(i);
				m_lines.Add(new VELDETOSlotLine(l));
			}

			isCreate = true;
			
		}

		protected void convertCoord(LGData coordinates)
		{
			// Builds a copy of the coordinates with each point's y replaced by 3 minus y, rounded
			// to one decimal, so "1.5,0.8" becomes "1.5,2.2"; other attributes are copied
			// unchanged and the result is only written to the log.
			LGData newCoordinates = new LGData("coordinates");
			for(int i = 0; i < coordinates.nodeCount(); i++)
			{
				LGData line = coordinates.node(i);
				var newLine = new LGData("line");

				for(int j = 0; j < line.attrCount(); j++)
				{
					string nameAttr = line.attr(j);
					string valueAttr = line.attrStr(line.attr(j));
					if (nameAttr.Split('_')[0] == "t")
					{
						var myNum = float.Parse(valueAttr.Split(',')[1]);
						myNum = 3 - myNum;
						myNum = (Mathf.RoundToInt(myNum * 10f)/10f);
						valueAttr = valueAttr.Split(',')[0] + "," + myNum;
						newLine.attrAddStr(line.attr(j), valueAttr);
					}
					else
					{
						newLine.attrAddStr(nameAttr, valueAttr);
						LGES.Log("&&&&& attr=" + line.attr(j), false);
					}
				}
				newCoordinates.nodeAdd(newLine);
			}
			UnityEngine.Debug.Log("coord=" + newCoordinates.toString());
		}
		
		protected Color colorConvert(string col)
		{
			// Same layout as in VELDETOSlotLine: two leading characters skipped, then red, green
			// and blue hex pairs in that order, each divided by 255.
			float r = int.Parse(col.Substring(2, 2),
                NumberStyles.HexNumber) / 255.0f;
			float b = int.Parse(col.Substring(4, 2),
                NumberStyles.HexNumber) / 255.0f;
			float g = int.Parse(col.Substring(6, 2),
                NumberStyles.HexNumber) / 255.0f;
			return new Color(r, b, g);
		}

		public VELDETOSlotLine line(int id)
		{
			// Linear search by id; the first match wins and null is returned when no line has that
			// id.
			for(int i = 0; i < m_lines.Count; i++)
			{
				if(m_lines[i].id() == id)
				{
					return m_lines[i];
				}
			}
			return null;
		}

		public int count()
		{
			return m_lines.Count;
		}
		public int capLeft()
		{
			return m_capLeft;
		}
		public int capRight()
		{
			return m_capRight;
		}
		public Color colorNormal()
		{
			return m_colorNormal;
		}
		public Color colorActive()
		{
			return m_colorActive;
		}
		public Color colorPassive()
		{
			return m_colorPassive;
		}

		public Color glowNormal()
		{
			return m_glowNormal;
		}

		public Color glowActive()
		{
			return m_glowActive;
		}

		public Color glowPassive()
		{
			return m_glowPassive;
		}

		public int thicknessNormal()
		{
			return m_thicknessNormal;
		}

		public int thicknessActive()
		{
			return m_thicknessActive;
		}

		public int thicknessPassive()
		{
			return m_thicknessPassive;
		}

		/// <summary>
		/// Alpha and thickness stay the raw integers from the view node, with no scaling.
		/// </summary>
		public int alphaNormal()
		{
			return m_alphaNormal;
		}

		public int alphaActive()
		{
			return m_alphaActive;
		}

		public int alphaPassive()
		{
			return m_alphaPassive;
		}
	}
}
