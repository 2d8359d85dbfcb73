/*
 * Shows the score sheet for three seats: each seat's game score plus its pulya, mountain,
 * whist-left and whist-right values. firstUpdatePulya must run first, since it maps the named Text
 * fields into the grids m_d, m_l and m_r, records the base text color, blanks every cell and
 * writes each place's values into the first row. Each place goes to a grid by its placement's
 * m_align: DL or MY to m_d, UL to m_l and UR to m_r, and a place with any other value is not
 * shown. updatePulya repeats this with highlighted cells through updatePulyaItems, and
 * onButtonCloseTouch clears the owner's reference and closes.
 */
namespace SELSALIO.Game.Pref.Modal
{
	using SELSALIO.Game.Common.Modal;
	using SELSALIO.Game.Pref.Convention;
	using SELSALIO.Game.Pref.Place;
	using UnityEngine;
	using UnityEngine.UI;

	public class EVRONIAPrefPulya : EVRONIAGameModal
	{
		public Text m_pulyaDlina;
		public Text m_scoreD;
		public Text m_scoreL;
		public Text m_scoreR;
		public Text m_pulyaD1;
		public Text m_pulyaD2;
		public Text m_pulyaD3;
		public Text m_mountainD1;
		public Text m_mountainD2;
		public Text m_mountainD3;
		public Text m_whistLeftD1;
		public Text m_whistLeftD2;
		public Text m_whistLeftD3;
		public Text m_whistRightD1;
		public Text m_whistRightD2;
		public Text m_whistRightD3;
		public Text m_pulyaL1;
		public Text m_pulyaL2;
		public Text m_pulyaL3;
		public Text m_mountainL1;
		public Text m_mountainL2;
		public Text m_mountainL3;
		public Text m_whistLeftL1;
		public Text m_whistLeftL2;
		public Text m_whistLeftL3;
		public Text m_whistRightL1;
		public Text m_whistRightL2;
		public Text m_whistRightL3;
		public Text m_pulyaR1;
		public Text m_pulyaR2;
		public Text m_pulyaR3;
		public Text m_mountainR1;
		public Text m_mountainR2;
		public Text m_mountainR3;
		public Text m_whistLeftR1;
		public Text m_whistLeftR2;
		public Text m_whistLeftR3;
		public Text m_whistRightR1;
		public Text m_whistRightR2;
		public Text m_whistRightR3;
		public Image m_card1;
		public Image m_card2;
		public Image m_card3;
		public Button m_buttonClose;
		public Text m_buttonCloseLabel;


		/// <summary>
		/// Each grid is 3 rows by 4 columns: rows 0 to 2 are the three slots, and the columns are
		/// pulya, mountain, whist left and whist right in that order.
		/// </summary>
		private Text[,] m_d;
		private Text[,] m_l;
		private Text[,] m_r;
		/// <summary>
		/// Scratch buffer holding one place's four values, in the same column order as the grids.
		/// </summary>
		private int[] m_values;
		/// <summary>
		/// Base text color taken from m_pulyaDlina, which updatePulya uses to clear highlights.
		/// </summary>
		private Color m_color;


		protected override void onAwake()
		{
			base.onAwake();
			if (m_buttonCloseLabel != null)
			{
				m_buttonCloseLabel.text = localizable("pref.game.pulya_close");
			}
		}


		public void firstUpdatePulya()
		{
			// Here m_data is the EVRONIAPref owner, not a place as in the bid dialog.
			EVRONIAPref pref = m_data as EVRONIAPref;
			m_pulyaDlina.text = (pref.m_pref.m_convention as VELDETOPrefConvention).m_pulyaDlina.ToString();
			m_color = m_pulyaDlina.color;
			m_d = new Text[3, 4];
			m_l = new Text[3, 4];
			m_r = new Text[3, 4];
			m_values = new int[4];
			// D
			m_d[0, 0] = m_pulyaD1;
			m_d[1, 0] = m_pulyaD2;
			m_d[2, 0] = m_pulyaD3;
			m_d[0, 1] = m_mountainD1;
			m_d[1, 1] = m_mountainD2;
			m_d[2, 1] = m_mountainD3;
			m_d[0, 2] = m_whistLeftD1;
			m_d[1, 2] = m_whistLeftD2;
			m_d[2, 2] = m_whistLeftD3;
			m_d[0, 3] = m_whistRightD1;
			m_d[1, 3] = m_whistRightD2;
			m_d[2, 3] = m_whistRightD3;
			// L
			m_l[0, 0] = m_pulyaL1;
			m_l[1, 0] = m_pulyaL2;
			m_l[2, 0] = m_pulyaL3;
			m_l[0, 1] = m_mountainL1;
			m_l[1, 1] = m_mountainL2;
			m_l[2, 1] = m_mountainL3;
			m_l[0, 2] = m_whistLeftL1;
			m_l[1, 2] = m_whistLeftL2;
			m_l[2, 2] = m_whistLeftL3;
			m_l[0, 3] = m_whistRightL1;
			m_l[1, 3] = m_whistRightL2;
			m_l[2, 3] = m_whistRightL3;
			// R
			m_r[0, 0] = m_pulyaR1;
			m_r[1, 0] = m_pulyaR2;
			m_r[2, 0] = m_pulyaR3;
			m_r[0, 1] = m_mountainR1;
			m_r[1, 1] = m_mountainR2;
			m_r[2, 1] = m_mountainR3;
			m_r[0, 2] = m_whistLeftR1;
			m_r[1, 2] = m_whistLeftR2;
			m_r[2, 2] = m_whistLeftR3;
			m_r[0, 3] = m_whistRightR1;
			m_r[1, 3] = m_whistRightR2;
			m_r[2, 3] = m_whistRightR3;
			// empty text
			for (int i = 0; i < m_d.GetLength(0); i++)
			{
				for (int j = 0; j < m_d.GetLength(1); j++)
				{
					m_d[i, j].text = "";
				}
			}
			for (int i = 0; i < m_l.GetLength(0); i++)
			{
				for (int j = 0; j < m_l.GetLength(1); j++)
				{
					m_l[i, j].text = "";
				}
			}
			for (int i = 0; i < m_r.GetLength(0); i++)
			{
				for (int j = 0; j < m_r.GetLength(1); j++)
				{
					m_r[i, j].text = "";
				}
			}
			// non-empty text
			foreach (ILGMPrefPlace place in pref.m_pref.m_places)
			{
				// The local place and the other places are different types, so each is cast to
				// reach its placement and that placement's m_align.
				ILGVGamePlace placePref = null;
				if (place.isMyPlace())
				{
					placePref = (place as VELDETOPrefPlaceMy).m_placePref;
				}
				else
				{
					placePref = (place as VELDETOPrefPlace).m_placePref;
				}
				m_values[0] = place.m_pulya;
				m_values[1] = place.m_mountain;
				m_values[2] = place.m_whistLeft;
				m_values[3] = place.m_whistRight;
				if (placePref.m_align.Equals("DL") || placePref.m_align.Equals("MY"))
				{
					m_scoreD.text = place.m_scoreGame.ToString();
					for (int i = 0; i < m_values.Length; i++)
					{
						// Only positive values are shown; a zero or negative value leaves the cell
						// empty.
						m_d[0, i].text = (m_values[i] > 0) ? m_values[i].ToString() : "";
					}
				}
				else if (placePref.m_align.Equals("UL"))
				{
					m_scoreL.text = place.m_scoreGame.ToString();
					for (int i = 0; i < m_values.Length; i++)
					{
						m_l[0, i].text = (m_values[i] > 0) ? m_values[i].ToString() : "";
					}
				}
				else if (placePref.m_align.Equals("UR"))
				{
					m_scoreR.text = place.m_scoreGame.ToString();
					for (int i = 0; i < m_values.Length; i++)
					{
						m_r[0, i].text = (m_values[i] > 0) ? m_values[i].ToString() : "";
					}
				}
			}
		}


		/// <summary>
		/// For each column the value goes into the first empty row with a fixed highlight color. If
		/// all three rows are filled, the rows shift up by one, dropping row 0, and the new value
		/// goes into row 2. The column count comes from m_d, which matches because all three grids
		/// are 3 by 4.
		/// </summary>
		private void updatePulyaItems(Text[,] label)
		{
			for (int j = 0; j < m_d.GetLength(1); j++)
			{
				int i = 0;
				for (; i < 3; i++) {
					Text item = label[i, j];
					if (item.text.Equals(""))
					{
						item.text = (m_values[j] > 0) ? m_values[j].ToString() : "";
						item.color = new Color(0.17f, 0.70f, 0.80f, 1.0f);
						break;
					}
				}
				if (i == 3)
				{
					Text item1 = label[0, j];
					Text item2 = label[1, j];
					Text item3 = label[2, j];
					item1.text = item2.text;
					item2.text = item3.text;
					item3.text = (m_values[j] > 0) ? m_values[j].ToString() : "";
					item3.color = new Color(0.17f, 0.70f, 0.80f, 1.0f);
				}
			}
		}


		public void updatePulya()
		{
			EVRONIAPref pref = m_data as EVRONIAPref;
			// empty text
			for (int i = 0; i < m_d.GetLength(0); i++)
			{
				for (int j = 0; j < m_d.GetLength(1); j++)
				{
					m_d[i, j].text = "";
					m_d[i, j].color = m_color;
				}
			}
			for (int i = 0; i < m_l.GetLength(0); i++)
			{
				for (int j = 0; j < m_l.GetLength(1); j++)
				{
					m_l[i, j].text = "";
					m_l[i, j].color = m_color;
				}
			}
			for (int i = 0; i < m_r.GetLength(0); i++)
			{
				for (int j = 0; j < m_r.GetLength(1); j++)
				{
					m_r[i, j].text = "";
					m_r[i, j].color = m_color;
				}
			}
			// non-empty text
			foreach (ILGMPrefPlace place in pref.m_pref.m_places)
			{
				ILGVGamePlace placePref = null;
				if (place.isMyPlace())
				{
					placePref = (place as VELDETOPrefPlaceMy).m_placePref;
				}
				else
				{
					placePref = (place as VELDETOPrefPlace).m_placePref;
				}
				m_values[0] = place.m_pulya;
				m_values[1] = place.m_mountain;
				m_values[2] = place.m_whistLeft;
				m_values[3] = place.m_whistRight;
				if (placePref.m_align.Equals("DL") || placePref.m_align.Equals("MY"))
				{
					m_scoreD.text = place.m_scoreGame.ToString();
					updatePulyaItems(m_d);
				}
				else if (placePref.m_align.Equals("UL"))
				{
					m_scoreL.text = place.m_scoreGame.ToString();
					updatePulyaItems(m_l);
				}
				else if (placePref.m_align.Equals("UR"))
				{
					m_scoreR.text = place.m_scoreGame.ToString();
					updatePulyaItems(m_r);
				}
			}
		}


		public void onButtonCloseTouch()
		{
			(m_data as EVRONIAPref).m_pulya = null;
			hideModal();
		}
}
}
