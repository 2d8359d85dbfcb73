/*
 * Shows floating score labels over the match-3 field. When a combination animation starts, it
 * clones a hidden template Text, places the copy at the combination's cells and tints it from a
 * cell colour. It then animates the label upward, destroys it and sends eAnimCombScoreEnd. A chest
 * score label is built the same way at the first chest in the bottom row; its animation ends by
 * setting MState to InsteadSteps and sending eAnimChestEnd, and the label stays in m_chestScore
 * until one second after eAnimTurnEnd. Positions come from the model width and the field's cell
 * size.
 */
using SELSALIO.Slot.Match3;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Match3;

namespace SELSALIO.Game.Match3
{
	public class EVRONIAMatch3Score : EVRONIAObject
	{
		/// <summary>
		/// Template label, emptied in onCreate. Every score label is an Instantiate copy of it
		/// under the same parent.
		/// </summary>
		private Text m_txt;
		private EVRONIAObject m_obj;
		/// <summary>
		/// Only the latest chest score label is tracked here; chestScoreDel removes it.
		/// </summary>
		private Text m_chestScore;
		private LGWMatch3 m_match3;
		private VELDETOMatch3Model m_model;

		protected override void onCreate()
		{
			base.onCreate();
			m_match3 = m_context as LGWMatch3;
			m_model = m_match3.model();
			// Passing true includes inactive children, so the template itself can stay inactive.
			m_txt = GetComponentInChildren<Text>(true);
			m_txt.text = "";
			eventSign("/event/m3/eAnimCombStart", onAnimCombStart);
			eventSign("/event/m3/eAnimChestScore", onAnimChestScore);
			eventSign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
		}
		void OnDestroy()
		{
			eventUnsign("/event/m3/eAnimCombStart", onAnimCombStart);
			eventUnsign("/event/m3/eAnimChestScore", onAnimChestScore);
			eventUnsign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
		}
		/// <summary>
		/// Reads two-digit hex pairs at offsets 2, 4 and 6, skipping the first two characters, and
		/// divides each by 255. If characters 2–3 are "FF", red is 1.0. Alpha keeps Color's default
		/// of 1.
		/// </summary>
		protected Color colorConvert(string col)
		{
			float r = int.Parse(col.Substring(2, 2), NumberStyles.HexNumber) / 255.0f;
			float g = int.Parse(col.Substring(4, 2), NumberStyles.HexNumber) / 255.0f;
			float b = int.Parse(col.Substring(6, 2), NumberStyles.HexNumber) / 255.0f;
			return new Color(r, g, b);
		}
		protected void onAnimCombStart(LGEvent e)
		{
			VELDETOMatch3Combination comb = e.m_data as VELDETOMatch3Combination;
			// Zero-score combinations get no label, so this class sends no eAnimCombScoreEnd for
			// them.
			if (comb.score() == 0)
			{
				return;
			}
			// coordSort runs before coord(0) and coord(count-1) are read, so both ends come from
			// the sorted order.
			if (comb.isType1() || comb.isTypeLine())
			{
				comb.coordSort();
			}
			int coord = comb.coord(0);
			// Cells are numbered row by row: with width 8, coord 19 gives column 3, row 2.
			int fCol = coord % m_model.width();
			int fRow = coord / m_model.width();

			Debug.LogWarning("coord=" + coord.ToString() + " fx:fy " + fCol.ToString() + ":" + fRow.ToString() + " comb=" + comb.toString());

			EVRONIAMatch3Cell cell = m_match3.field().getCell(fCol, fRow);
			EVRONIAMatch3Cell cellSecond = null;
			string txt = m_match3.moneyShort(comb.score() * m_model.price());
			Text txtObj = Object.Instantiate(m_txt, m_txt.transform.position, m_txt.transform.rotation, m_txt.transform.parent);
			txtObj.rectTransform.anchoredPosition = new Vector2(0.0f + comb.id() * m_match3.field().cellWidth(), 0 * m_match3.field().cellHeight());
			txtObj.gameObject.SetActive(true);
			txtObj.text = txt;
			if (comb.isTypeBomb())
			{
				// y is negated, so later rows sit lower. A bomb label sits half a cell right of
				// and 1.25 cells below its first cell's corner.
				txtObj.rectTransform.anchoredPosition = new Vector2((fCol + 0.5f) * m_match3.field().cellWidth(), -(fRow + 1.25f) * m_match3.field().cellHeight());
			}
			else if (comb.isTypeLightning())
			{
				coord = comb.coord(1);
				int fColSecond = coord % m_model.width();
				int fRowSecond = coord / m_model.width();
				cellSecond = m_match3.field().getCell(fColSecond, fRowSecond);
				// The label goes at the midpoint of the two cells plus half a cell: columns 3 and
				// 5 give x = 4.5 cell widths, and rows 2 and 2 give y = -2.875 cell heights.
				float x = ((fCol + fColSecond + 1) / 2.0f) * m_match3.field().cellWidth();
				float y = (-(fRow + fRowSecond + 1.75f) / 2.0f) * m_match3.field().cellHeight();
				txtObj.rectTransform.anchoredPosition = new Vector2(x, y);
			}
			else
			{
				// Other combinations centre the label between their first and last cells, the same
				// way as the lightning case.
				coord = comb.coord(comb.count() - 1);
				int fColSecond = coord % m_model.width();
				int fRowSecond = coord / m_model.width();
				float x = ((fCol + fColSecond + 1) / 2.0f) * m_match3.field().cellWidth();
				float y = (-(fRow + fRowSecond + 1.75f) / 2.0f) * m_match3.field().cellHeight();
				txtObj.rectTransform.anchoredPosition = new Vector2(x, y);
			}

			if (comb.isTypeLightning()) {
				Debug.Log(comb.isTypeLightning().ToString() + " cellSecond =" + cellSecond + " cellSecond color=" + cellSecond.color());
			}
			// Lightning takes the colour of its second cell. An index past the end of COLORS_BIN
			// falls back to entry 1.
			int clr = comb.isTypeLightning() ? cellSecond.color() : cell.color();
			if ( clr >= VELDETOMatch3Cell.COLORS_BIN.Length )
					clr = 1;
			string col = VELDETOMatch3Cell.COLORS_BIN[clr];
			txtObj.color = colorConvert(col);

			EVRONIAObject obj = txtObj.GetComponent<EVRONIAObject>();
			// The label pops from 0.2 to full size while rising 0.75 of a cell height, and
			// onIncreaseEnd runs when that scale finishes.
			obj.scaleTo(0.2f, 0.20f);
			obj.scaleTo(1.0f, 1.0f, 0.3f, 0.0f);
			obj.move(0, m_match3.field().cellHeight() * 0.75f, 0.25f, 0.0f);
			obj.onScaleEnd = onIncreaseEnd;
		}
		protected void onIncreaseEnd(EVRONIAObject obj)
		{
			// Queues a second tween at the same scale. onEnd is attached to its onScaleBegin, so
			// removal and eAnimCombScoreEnd are tied to that tween starting.
			obj.scaleTo(1.0f, 1.0f, 0.1f, 0.2f);
			obj.onScaleBegin = onEnd;
		}
		protected void onEnd(EVRONIAObject obj)
		{
			Destroy(obj.gameObject);
			eventSend("/event/m3/eAnimCombScoreEnd", null);
		}

		protected void onAnimChestScore(LGEvent e)
		{
			// Only the bottom row is searched, left to right. The first chest wins, and col2 keeps
			// its column because the loop breaks there.
			int row = m_model.height() - 1;
			VELDETOMatch3Cell cell = null;

			int col2 = 0;
			for (; col2 < m_model.width(); col2++)
			{
				VELDETOMatch3Cell c = m_model.get(col2, row);
				if (c.isFeatureChest())
				{
					cell = c;
					break;
				}
			}
			if (cell == null)
			{
				return;
			}

			string txt = m_match3.points(m_model.chestScoreResult() * m_model.price(), false);
			Text txtObj = Object.Instantiate(m_txt, m_txt.transform.position, m_txt.transform.rotation, m_txt.transform.parent);
			txtObj.rectTransform.anchoredPosition = new Vector2(0.0f + col2 * m_match3.field().cellWidth(), row * m_match3.field().cellHeight());
			txtObj.gameObject.SetActive(true);
			txtObj.text = txt;
			txtObj.rectTransform.anchoredPosition = new Vector2((col2 + 0.5f) * m_match3.field().cellWidth(), -(row + 0.75f) * m_match3.field().cellHeight());

			// This label is kept rather than destroyed when its animation ends; chestScoreDel
			// removes it after the turn ends.
			m_chestScore = txtObj;

			string col = VELDETOMatch3Cell.COLORS_BIN[1];
			txtObj.color = colorConvert(col);

			EVRONIAObject obj = txtObj.GetComponent<EVRONIAObject>();
			obj.scaleTo(0.010f, 0.010f);
			// Grows to 1.3 while drifting right and up. onIncreaseChestScoreEnd then shrinks it to
			// 0.6 and lifts it a little further.
			obj.scaleTo(1.3f, 1.3f, 0.3f, 0.5f);
			obj.move(m_match3.field().cellWidth() * 0.2f, m_match3.field().cellHeight() * 0.75f, 0.3f, 0.5f);
			obj.onScaleEnd = onIncreaseChestScoreEnd;
		}
		protected void onIncreaseChestScoreEnd(EVRONIAObject obj)
		{
			obj.scaleTo(0.6f, 0.6f, 0.3f, 2f);
			obj.move(0f, m_match3.field().cellHeight() * 0.2f, 0.3f, 2.0f);
			obj.onScaleBegin = onChestScoreMiddle;
			obj.onScaleEnd = onChestScoreEnd;
		}
		protected void onChestScoreMiddle(EVRONIAObject obj)
		{
		}
		protected void onChestScoreEnd(EVRONIAObject obj)
		{
			// The global state switches to InsteadSteps before the end of the chest animation is
			// announced.
			MState.insteadStepsSet();
			eventSend("/event/m3/eAnimChestEnd", null);
		}
		protected void onAnimTurnEnd(LGEvent e)
		{
			// Invoke finds the method by its name string, so renaming chestScoreDel breaks the
			// delayed removal.
			Invoke("chestScoreDel", 1.0f);
		}
		protected void chestScoreDel()
		{
			// Unity's null check is also true for a label that has already been destroyed.
			if (m_chestScore != null)
			{
				Destroy(m_chestScore.gameObject);
			}
		}
	}
}
