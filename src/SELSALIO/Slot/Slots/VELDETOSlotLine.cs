/*
 * Loads the payline drawing data. VELDETOSlotLines reads a style for each line state from the
 * "view" children, cap sizes from "cap", and one VELDETOSlotLine from each child of "coordinates".
 * Each line turns its t_1..t_N attributes into Vector3 points at a fixed z, and also holds an
 * optional color and the end that carries a cap. isCreate tells callers whether a coordinates node
 * was found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using System.Globalization;

namespace SELSALIO.Slot.Slots
{
	public class VELDETOSlotLine
	{
		protected LGData			m_data;
		/// <summary>
		/// Every point returned by point() uses this z.
		/// </summary>
		protected float				m_z;

		protected int				m_points;
		protected Color				m_color;
		protected int				m_id;
		protected string			m_cap;			// left, right

		public VELDETOSlotLine (LGData data)
		{
			m_data	= data;
			m_id	= m_data.attrInt ("id");
			m_z		= -0.01f;

			// Skips two leading characters and reads three hex pairs, so "0xFF8000" gives (1,
			// 0.502, 0) with alpha 1. With no color attribute, m_color stays default, equal to
			// Color.clear, and isColor() is false.
			if (m_data.isAttr("color")) {
				string  c	= m_data.attrStr ("color");
				float   r	= int.Parse(c.Substring(2, 2), NumberStyles.HexNumber) / 255f;
				float   g	= int.Parse(c.Substring(4, 2), NumberStyles.HexNumber) / 255f;
				float   b	= int.Parse(c.Substring(6, 2), NumberStyles.HexNumber) / 255f;
				m_color		= new Color (r, g, b);
			}
			m_points	= 0;
			// The point count is the highest t_ suffix, not the number of t_ attributes: t_1, t_2
			// and t_5 give 5. An attribute name shorter than two characters makes Substring throw.
			for (int i = 0; i < m_data.attrCount (); i++) {
				string at	= m_data.attr (i);
				if (at.Substring (0, 2) != "t_") {
					continue;
				}
				int p	= int.Parse (at.Substring (2));
				if (p > m_points) {
					m_points	= p;
				}
			}
			// Any cap value other than "left" or "right" counts as both caps.
			m_cap	= m_data.attrStr ("cap");
		}

		public bool		isColor	()	{ return !m_color.Equals (Color.clear); }
		public int		id		()	{ return m_id; }
		public bool		isLeft	()	{ return (m_cap == "left"); }
		public bool		isRight	()	{ return (m_cap == "right"); }
		public bool		isBothCaps	()	{ return ((!isLeft ()) && (!isRight ())); }


		/// <summary>
		/// i is zero-based, so point(0) reads t_1. The value "1.5,2.25" becomes (1.5, 2.25, -0.01),
		/// parsed with the invariant culture.
		/// </summary>
		public Vector3	point	(int i)
		{
			string	p	= m_data.attr ("t_" + (i + 1).ToString ());
			return new Vector3 (float.Parse (p.Split (',')[0], CultureInfo.InvariantCulture), float.Parse (p.Split (',')[1], CultureInfo.InvariantCulture), m_z);
		}
		public int		pointCount	()	{ return m_points; }

		public Color	color		()	{ return m_color; }
	}

	public class VELDETOSlotLines
	{
		protected LGData					m_data;
		protected List<VELDETOSlotLine>			m_lines;
		protected Color						m_colorNormal;
		protected Color						m_colorActive;
		protected Color						m_colorPassive;
		protected Color						m_glowNormal;
		protected Color						m_glowActive;
		protected Color						m_glowPassive;
		protected int						m_thicknessNormal;
		protected int						m_thicknessActive;
		protected int						m_thicknessPassive;
		protected int						m_alphaNormal;
		protected int						m_alphaActive;
		protected int						m_alphaPassive;
		protected int						m_capLeft;
		protected int						m_capRight;
		protected int						m_capLine;
		public	bool						isCreate;

		public VELDETOSlotLines (LGData data)
		{
			m_data	= data;
			m_lines	= new List<VELDETOSlotLine> ();
			// Without data or a coordinates node, the object stays empty: isCreate is false and
			// every style field keeps its default.
			if (m_data == null  ||  !m_data.isNode ("coordinates")) {
				isCreate	= false;
				return;
			}
			LGData ndview	= m_data.node ("view");
			if (ndview != null) {
				for (int i = 0; i < ndview.nodeCount (); i++) {
					LGData	nd	= ndview.node (i);
					string  c	= nd.attrStr ("color");
					Color	clr	= colorConvert (c);
					string  g	= nd.attrStr ("glow");
					Color	glow= colorConvert (g);
					int		t	= nd.attrInt ("thickness");
					int		a	= nd.attrInt ("alpha");
					// View nodes of any other type are ignored, and a later node of the same type
					// overwrites an earlier one.
					if (nd.attrStr ("type") == "line") {
						m_colorNormal	= clr;
						m_glowNormal	= glow;
						m_thicknessNormal	= t;
						m_alphaNormal	= a;
					} else if (nd.attrStr ("type") == "lineWinActiv") {
						m_colorActive	= clr;
						m_glowActive	= glow;
						m_thicknessActive	= t;
						m_alphaActive	= a;
					} else if (nd.attrStr ("type") == "lineWinPassiv") {
						m_colorPassive	= clr;
						m_glowPassive	= glow;
						m_thicknessPassive	= t;
						m_alphaPassive	= a;
					}
				}
			}

			// The cap node must exist once coordinates exist, and its line value defaults to 1.
			LGData ndcap	= m_data.node ("cap");
			m_capLeft		= ndcap.attrInt ("left");
			m_capRight		= ndcap.attrInt ("right");
			if (ndcap.isAttr ("line")) {
				m_capLine	= ndcap.attrInt ("line");
			} else {
				m_capLine	= 1;
			}

			LGData ndCoords	= m_data.node ("coordinates");
			for (int i = 0; i < ndCoords.nodeCount (); i++) {
				LGData ndLine	= ndCoords.node (i);
				m_lines.Add (new VELDETOSlotLine (ndLine));
			}
			isCreate	= true;
		}


		/// <summary>
		/// Copies coordinates with every t_ y flipped to 3 - y and rounded to one decimal, so
		/// "2,0.7" becomes "2,2.3". The built node is written to the debug log and not kept.
		/// </summary>
		protected void convertCoord (LGData coordinates)
		{
			LGData lin	= new LGData ("coordinates");
			for (int i = 0; i < coordinates.nodeCount (); i++) {
				LGData nd	= coordinates.node (i);
				LGData nod	= new LGData ("line");
				for (int j = 0; j < nd.attrCount (); j++) {
					string at	= nd.attr (j);
					string co	= nd.attrStr (nd.attr (j));
					// Attributes whose name before '_' is "t" are points, and all others are
					// copied unchanged.
					if ( (at.Split ('_')[0] == "t") ) {
						float	val	= float.Parse (co.Split (',')[1]);
						val	= 3f - val;
						val	= Mathf.RoundToInt (val * 10f)/ 10f;
						co	= co.Split (',')[0] + "," + val.ToString ();
						nod.attrAddStr (nd.attr (j), co);
					} else {
						nod.attrAddStr (at, co);
						LGES.Log ("&&&&& attr=" + nd.attr (j), false);
					}
				}
				lin.nodeAdd (nod);
			}
			Debug.Log ("coord=" + lin.toString ());
		}

		/// <summary>
		/// Uses the same format as line colors: two skipped characters and three hex pairs, with
		/// alpha 1.
		/// </summary>
		protected Color colorConvert (string col)
		{
			float   r	= int.Parse(col.Substring(2, 2), NumberStyles.HexNumber) / 255f;
			float   g	= int.Parse(col.Substring(4, 2), NumberStyles.HexNumber) / 255f;
			float   b	= int.Parse(col.Substring(6, 2), NumberStyles.HexNumber) / 255f;
			return new Color (r, g, b);
		}
		/// <summary>
		/// A linear search by id returns the first match, or null when no line has that id.
		/// </summary>
		public VELDETOSlotLine	line	(int id)
		{
			for (int i = 0; i < m_lines.Count; i++) {
				if (m_lines[i].id () == id) {
					return m_lines[i];
				}
			}
			return null;
		}
		public int		count	()	{ return m_lines.Count; }

		public int		capLeft	()	{ return m_capLeft; }
		public int		capRight	()	{ return m_capRight; }
		public int		capLine	()	{ return m_capLine; }
		public Color	colorNormal	()	{ return m_colorNormal; }
		public Color	colorActive	()	{ return m_colorActive; }
		public Color	colorPassive	()	{ return m_colorPassive; }
		public Color	glowNormal	()	{ return m_glowNormal; }
		public Color	glowActive	()	{ return m_glowActive; }
		public Color	glowPassive	()	{ return m_glowPassive; }
		public int		thicknessNormal	()	{ return m_thicknessNormal; }
		public int		thicknessActive	()	{ return m_thicknessActive; }
		public int		thicknessPassive	()	{ return m_thicknessPassive; }
		public int		alphaNormal	()	{ return m_alphaNormal; }
		public int		alphaActive	()	{ return m_alphaActive; }
		public int		alphaPassive	()	{ return m_alphaPassive; }
	}
}
