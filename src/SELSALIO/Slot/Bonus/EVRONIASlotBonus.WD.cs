/*
 * Runs a pick-a-box bonus: a start or continue offer enables the boxes, selectBox sends the chosen
 * position as a turn, and a turn-make with game end opens that box, shows the total win and
 * reports it on /event/slot/bonus/end. A continue offer rebuilds the board from its history,
 * drawing earlier picks statically and opening the latest with animation. While shown, a repeating
 * flash timer moves an outline highlight around the enabled boxes. m_boxes and m_boxesContent are
 * parallel lists indexed by the 1-based position minus one.
 */
#region Using

using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Slot.Slots;
using SELSALIO.Game.Slots;

#endregion

namespace SELSALIO.Slot.Bonus
{
	public class EVRONIASlotBonusWD : EVRONIAObject, ILGVSlotBonus
	{
		protected int m_cells;
		protected int m_attemptCurrent;
		protected int m_cellCurrent;
		protected int m_pos;
		protected int m_points;
		protected int m_win;
		private List<int> m_historyPos;
		private List<int> m_historyPoints;
		protected int m_id;
		protected string m_action;
		protected string m_actions;
		protected int m_stepBonus;
		protected LGASlotTemplate m_lgaSlot;
		protected LGData m_bonus;
		[SerializeField] protected LGWSlot m_slot = null;
		[SerializeField] protected Text m_roundText = null;
		[SerializeField] protected Outline m_winTextOutline = null;
		[SerializeField] protected Text m_winText = null;
		[SerializeField] protected Image m_bgBonus = null;
		[SerializeField] protected Image m_winPopup = null;
		[SerializeField] protected List<Animator> m_boxesContent = null;
		[SerializeField] protected List<LGGameButton> m_boxes = null;

		[SerializeField] protected Sprite[] m_contentSprite = null;


		protected bool m_isFeespin;
		protected bool m_isMulty;

		protected string m_handle;

		protected override void onCreate()
		{
			base.onCreate();

			m_lgaSlot =
				m_context as LGASlotTemplate;

			if (m_slot == null)
			{
				m_slot = this.transform.GetComponentInParent<LGWSlot>();
			}

			if (m_slot == null)
			{
				// Fallback lookup starting from the parent transform when the first search finds
				// no slot.
				m_slot = this.transform.parent.GetComponentInParent<LGWSlot>();
			}

			m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();
			m_id = VELDETOSlotModel.BONUS_TYPE_WD;

			eventSign("/event/slot/bonus/turn/offer", this.onBonusTurnOffer);
			eventSign("/event/slot/bonus/turn/make", this.onBonusTurnMake);

			if (m_bgBonus != null)
			{
				m_bgBonus.gameObject.SetActive(false);
			}

			// Boxes start disabled without outline, and only box 0 keeps one as the starting point
			// for flash. m_boxesContent must be at least as long as m_boxes.
			for (int i = 0; i < m_boxes.Count; i++)
			{
				Animator boxContent = m_boxesContent[i];
				if (boxContent != null && boxContent.isActiveAndEnabled)
				{
					boxContent.Play("start_content");
				}

				m_boxes[i].GetComponent<Outline>().enabled = false;
				m_boxes[i].enable(false);
			}

			m_boxes[0].GetComponent<Outline>().enabled = true;

			m_winText.text = "";
			if (m_winTextOutline != null)
			{
				m_winTextOutline.enabled = false;
			}

			// Moves the highlight every 0.5 s; onRetire cancels it.
			InvokeRepeating("flash", 0.5f, 0.5f);
			eventSign("/event/slot/bonus/gamble/init", onBonusInit);
		}

		protected void onBonusInit(LGEvent e)
		{
			int bId = (int) e.m_data;
			if (m_id == bId)
			{
				initBonus();
			}
		}

		protected override void onRetire()
		{
			eventUnsign("/event/slot/bonus/turn/offer", this.onBonusTurnOffer);
			eventUnsign("/event/slot/bonus/turn/make", this.onBonusTurnMake);
			eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
			CancelInvoke();
			base.onRetire();
		}

		public void initBonus()
		{
			LGES.LogWarning("initBonus");
			m_win = 0;
			m_winText.text = "";
			m_winPopup.gameObject.SetActive(false);
			if (m_bgBonus != null)
			{
				m_bgBonus.gameObject.SetActive(true);
			}

			show();
			m_slot.m_sounds.playBonusLoop(0.5f);
			for (int i = 0; i < m_boxes.Count; i++)
			{
				Animator boxContent = m_boxesContent[i].GetComponent<Animator>();
				if (boxContent != null)
				{
					boxContent.Play("start_content");
				}

				m_boxes[i].gameObject.SetActive(true);
				m_boxes[i].enable(false);
			}
		}

		protected void flash()
		{
			if (!isShow())
			{
				return;
			}

			// While the pointer is over a box, every other box loses its outline and the highlight
			// stops moving.
			for (int i = 0; i < m_boxes.Count; i++)
			{
				LGGameButton box = m_boxes[i];
				if (box.isPointerEnter())
				{
					for (int j = 0; j < m_boxes.Count; j++)
					{
						box = m_boxes[j];
						if (j != i)
						{
							box.GetComponent<Outline>().enabled = false;
						}
					}

					return;
				}
			}

			int bFindCursor = 0;
			int bFindPos = -1;
			// Finds the first enabled, outlined box and clears it. If none is outlined, the cursor
			// stays 0 and the search starts at index 1.
			for (int i = 0; i < m_boxes.Count; i++)
			{
				LGGameButton box = m_boxes[i];
				if (!box.isEnable() || !box.GetComponent<Outline>().enabled)
				{
					continue;
				}

				box.GetComponent<Outline>().enabled = false;
				bFindCursor = i;
				break;
			}

			// Outlines the next enabled box after the cursor, wrapping to the start. For example,
			// with box 1 outlined and box 2 disabled, box 3 is next. If no other box is enabled,
			// the highlight disappears.
			for (int i = (bFindCursor + 1); i < m_boxes.Count; i++)
			{
				if (m_boxes[i].isEnable())
				{
					bFindPos = i;
					break;
				}
			}

			if (bFindPos == -1)
			{
				for (int i = 0; i < bFindCursor; i++)
				{
					if (m_boxes[i].isEnable())
					{
						bFindPos = i;
						break;
					}
				}
			}

			if (bFindPos >= 0)
			{
				for (int i = 0; i < m_boxes.Count; i++)
				{
					if (i != bFindPos)
					{
						m_boxes[i].GetComponent<Outline>().enabled = false;
					}
				}

				m_boxes[bFindPos].GetComponent<Outline>().enabled = true;
			}
		}

		protected void onBonusTurnOffer(LGEvent e)
		{
			m_bonus = e.m_data as LGData;
			if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_WD)
			{
				return;
			}

			// turn.win is the running total, which onBoxOpen and gameEnd show and report.
			m_actions = m_bonus.attrStr("turn.actions");
			m_win = m_bonus.attrInt("turn.win");

			string game = m_bonus.attrStr("turn.game");
			if (game == "start")
			{
				boxEnable();
				m_winText.text = "0";
			}

			// History lists are rebuilt on every offer, start included.
			m_historyPos = new List<int>();
			m_historyPoints = new List<int>();

			if (game == "continue")
			{
				string history = m_bonus.attrStr("turn.history");
				// Entries are colon-separated: field 0 is the 1-based position and field 2 the
				// points, and field 1 is not read. Only the last entry is opened with animation.
				string[] hist = history.Split(',');

				boxEnable();
				for (int i = 0; i < hist.Length; i++)
				{
					int pos = LGCommon.stringToInt(
						(history.Split(',')[i].Split(':')[0])
					);
					int points = LGCommon.stringToInt(
						(history.Split(',')[i].Split(':')[2])
					);
					m_historyPos.Add(pos);
					m_historyPoints.Add(points);

					if (i == hist.Length - 1)
					{
						boxOpen(pos, points);
					}
					else
					{
						boxSet(
							pos,
							points
						);
					}
				}
			}
		}

		protected void boxOpen(int pos, int points)
		{
			Debug.Log("boxOpen " + pos + ":" + points);
			// Hides the picked box; a win plays the treasure opening, writes the points on the
			// content's child text and updates the total after 1.3 s.
			if (m_boxes[pos - 1] != null)
			{
				m_boxes[pos - 1].setActive(false);
			}

			Animator contentImg = m_boxesContent[pos - 1];
			if (contentImg == null)
			{
				return;
			}

			if (points > 0)
			{
				contentImg.Play("open_coffin_treasure");
				Text cText = m_boxesContent[pos - 1].GetComponentInChildren<Text>(true);
				if (cText != null)
				{
					cText.text = points.ToString();
				}

				Invoke("onBoxOpen", 1.3f);
			}
			else
			{
				contentImg.Play("open_coffin_empty");
			}
		}

		protected void onBoxOpen()
		{
			// Shows the running total and flashes the outline for 0.5 s.
			m_winText.text = VELDETOSlotUtil.points(m_win, false);
			if (m_winTextOutline != null)
			{
				m_winTextOutline.enabled = true;
			}

			base.Invoke("onBoxOpenEnd", 0.5f);
		}

		protected void onBoxOpenEnd()
		{
			if (m_winTextOutline != null)
			{
				m_winTextOutline.enabled = false;
			}
		}

		protected void boxSet(int pos, int points)
		{
			// Static version of boxOpen for earlier picks: no delay, no points label.
			Debug.Log("boxSet " + pos + ":" + points);
			if (m_boxes[pos - 1] != null)
			{
				m_boxes[pos - 1].setActive(false);
			}

			Animator contentImg = m_boxesContent[pos - 1];
			if (contentImg == null)
			{
				return;
			}

			if (points > 0)
			{
				contentImg.Play("coffin_treasure");
			}
			else
			{
				contentImg.Play("coffin_empty");
			}
		}

		protected void winPopUpEnable()
		{
			m_winPopup.gameObject.SetActive(true);
			Text t2 = m_winPopup.gameObject.GetComponentInChildren<Text>();
			if (t2 != null)
			{
				// Popup text shows the running total formatted by VELDETOSlotUtil.points.
				t2.text = "YOU WON\n" + VELDETOSlotUtil.points(m_win,false) + " POINTS";
			}

			m_slot.m_sounds.playBonusEnd(true);
		}

		protected void boxEnable(bool e = true)
		{
			for (int i = 0; i < m_boxes.Count; i++)
			{
				m_boxes[i].enable(e);
				// Resets the tint to white along with the enabled state.
				m_boxes[i].m_image.color = Color.white;
			}
		}

		public void selectBox(int pos)
		{
			// pos is 1-based; all boxes lock until the next offer or make event updates the board.
			boxEnable(false);
			m_boxes[pos - 1].setActive(false);
			LGData data = LGData.lgData("turn");
			data.attrAddInt("place", 1);
			data.attrAddStr("action", "select");
			data.attrAddInt("pos", pos);
			this.eventSend(this.m_lgaSlot.eventTurnSend, data);
		}

		protected void onBonusTurnMake(LGEvent e)
		{
			LGData b = e.m_data as LGData;
			if (b.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_WD)
			{
				return;
			}

			b.attrStr("turn.action");
			string game = b.attrStr("turn.game");
			m_win = b.attrInt("turn.win");
			int pos = b.attrInt("turn.pos");
			// turn.plus is this pick's points: a positive value plays the win sound, zero plays
			// the lose sound, and a negative value plays neither.
			int points = b.attrInt("turn.plus");
			if (points > 0)
			{
				m_slot.m_sounds.playBonusWin(0, false);
			}
			else if (points == 0)
			{
				m_slot.m_sounds.playBonusLose(false);
			}

			if (game == "end")
			{
				boxOpen(
					pos,
					points
				);
				// With a positive total the popup appears at 1.5 s and the round ends at 4.5 s;
				// otherwise it ends at 3 s.
				if (m_win > 0)
				{
					Invoke("winPopUpEnable", 1.5f);
					Invoke("gameEnd", 4.5f);
					return;
				}

				Invoke("gameEnd", 3f);
			}
		}

		protected void gameEnd()
		{
			m_slot.m_sounds.stopBonusLoop();
			// Reports this bonus id with the running total m_win.
			VELDETOSlotBonusOrGambleResult bresult = new VELDETOSlotBonusOrGambleResult(m_id, m_win, null);
			eventSend("/event/slot/bonus/end", bresult);
			hide();
			if (m_bgBonus != null)
			{
				m_bgBonus.gameObject.SetActive(false);
			}
		}
	}
}
