/*
 * Runs a shooting bonus round: the player aims a gun with the mouse, picks a target button, the
 * choice is sent as a turn, and the reply drives a ball tween to a ship or water placer. Events
 * come in order: gamble/init with this bonus id, a turn offer (start, or continue with history),
 * then a turn make with game end. After that an end turn is sent, and five seconds after its
 * offer/end reply the bonus exits. m_pos, m_win and m_mousePos are shared by the press handler,
 * the shot animation and the hit callbacks, which are chained through Invoke.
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
	public class EVRONIASlotBonusTreasuryQuest : EVRONIAObject, ILGVSlotBonus
	{
		protected int m_id;
		/// <summary>
		/// Last turn payload received; both turn handlers overwrite it.
		/// </summary>
		private LGData m_bonus;
		protected int m_cells;
		protected int m_attempts;
		/// <summary>
		/// Attempt number shown as "attempt N from M"; it is clamped so it never exceeds
		/// m_attempts.
		/// </summary>
		protected int m_attemptCurrent;
		protected int m_cellCurrent;

		/// <summary>
		/// Gun index from gunRotate, 0 to 12; it also picks the gun placer, the lit wick and the
		/// "gun"+(n+1) animation.
		/// </summary>
		protected int m_mousePos;
		/// <summary>
		/// Set when the end turn arrives, so afterHit leaves the buttons disabled after the final
		/// shot.
		/// </summary>
		protected bool m_isLastHit;
		/// <summary>
		/// Gate for gunRotate: it is switched off from a button press until the shot resolves.
		/// </summary>
		protected bool m_isResolveGunRotate;
		[SerializeField] protected LGWSlot m_slot = null;
		[SerializeField] protected Image m_bgBonus = null;
		protected LGASlotTemplate m_lgaSlot;
		/// <summary>
		/// True from initBonus until the first offer; while true, a continue offer redraws earlier
		/// hits on the board instead of animating the last shot.
		/// </summary>
		protected bool m_isReplace;
		[SerializeField] protected List<LGGameButton> m_buttons = null;
		[SerializeField] protected List<Image> m_buttonsAnim = null;
		[SerializeField] protected List<Image> m_watersAnim = null;
		[SerializeField] protected List<Text> m_wins = null;
		[SerializeField] protected Text m_infoText = null;
		[SerializeField] protected EVRONIAObject m_ball = null;
		[SerializeField] protected List<RectTransform> m_placersShip = null;
		[SerializeField] protected List<RectTransform> m_placersWater = null;
		[SerializeField] protected List<RectTransform> m_placersGun = null;
		[SerializeField] protected EVRONIAObject m_gunBlock = null;
		[SerializeField] protected List<Image> m_guns;
		[SerializeField] protected List<Image> m_wicks;
		protected List<LGGameButton> m_pressArray;
		/// <summary>
		/// 1-based button position; every per-button list is indexed with m_pos - 1.
		/// </summary>
		protected int m_pos;
		protected int m_win;
		protected List<int> m_historyPos;
		protected List<int> m_historyPoints;

		protected override void onCreate()
		{
			base.onCreate();

			m_lgaSlot =
				m_context as LGASlotTemplate;

			if (m_slot == null)
			{
				m_slot = this.transform.GetComponentInParent<LGWSlot>();
			}

			Debug.LogWarning("============== createBonus TreasuryQuest ==============");
			m_id = VELDETOSlotModel.BONUS_TREASURY_QUEST;
			m_attempts = 4;
			m_historyPos = new List<int>();
			m_historyPoints = new List<int>();
			m_isResolveGunRotate = false;
			// All buttons start disabled with no outline, and only the first keeps an outline;
			// m_buttons must not be empty.
			for (int i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].GetComponent<Outline>().enabled = false;
				m_buttons[i].enable(false);
			}

			m_buttons[0].GetComponent<Outline>().enabled = true;

			eventSign("/event/slot/bonus/turn/offer", this.onBonusTurnOffer);
			eventSign("/event/slot/bonus/turn/make", this.onBonusTurnMake);
			eventSign("/event/slot/bonus/gamble/init", onBonusInit);
		}

		protected override void onRetire()
		{
			eventUnsign("/event/slot/bonus/turn/offer", this.onBonusTurnOffer);
			eventUnsign("/event/slot/bonus/turn/make", this.onBonusTurnMake);
			eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);

			// Drops pending animWin, afterHit and bonusExit calls so none run after retirement.
			CancelInvoke();
			base.onRetire();
		}

		protected void onBonusInit(LGEvent e)
		{
			Debug.LogWarning("============== tryTo INIT TreasuryQuest ============== id=" + e.m_data.ToString());
			// The payload is cast to int, and only this bonus's id starts the round.
			int bId = (int) e.m_data;
			if (m_id == bId)
			{
				initBonus();
			}
		}


		public void initBonus()
		{
			Debug.LogWarning("============== initBonus TreasuryQuest ==============");
			if (this.m_bgBonus != null)
			{
				m_bgBonus.gameObject.SetActive(true);
			}

			m_isReplace = true;

			writeInfo("");
			m_isLastHit = false;
			m_isResolveGunRotate = true;
			show();
			m_slot.m_sounds.playBonusLoop(0.4f);

			for (int i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].gameObject.SetActive(true);
				m_buttons[i].enable(true);
			}

			for (int i = 0; i < m_watersAnim.Count; i++)
			{
				m_watersAnim[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < m_wins.Count; i++)
			{
				m_wins[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < m_buttonsAnim.Count; i++)
			{
				m_buttonsAnim[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < m_wicks.Count; i++)
			{
				m_wicks[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < m_guns.Count; i++)
			{
				m_guns[i].gameObject.SetActive(false);
			}

			// Index 6 is the middle of 13 guns, the one gunRotate picks for a cursor straight
			// above the screen centre (90° maps to 6).
			m_guns[6].gameObject.SetActive(true);
		}


		protected void onBonusTurnMake(LGEvent e)
		{
			m_bonus = e.m_data as LGData;
			if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TREASURY_QUEST)
			{
				return;
			}

			LGES.LogWarning("onBonusTurnMake <turn_make_bonus>" + m_bonus.toString() + "</turn_make_bonus>");

			// Only "end" is handled here: the pick is recorded, buttons are locked, the shot
			// animates and the end turn is sent at once, while the animation is still running.
			if (m_bonus.attrStr("turn.game") == "end")
			{
				m_pos = m_bonus.attrInt("turn.pos");
				m_win = m_bonus.attrInt("turn.content");


				m_historyPos.Add(m_pos);
				m_historyPoints.Add(m_win);
				m_attemptCurrent++;
				if (m_attemptCurrent > m_attempts)
				{
					m_attemptCurrent = m_attempts;
				}

				m_isLastHit = true;
				btnEnable(false);
				animCell();
				sendEnd();
			}
		}


		protected void onBonusTurnOffer(LGEvent e)
		{
			m_bonus = e.m_data as LGData;
			if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TREASURY_QUEST)
			{
				return;
			}

			LGES.LogWarning("onBonusTurnOffer <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
			string game = m_bonus.attrStr("turn.game");

			// "start" begins at attempt 1 and opens the board for the first pick.
			if (game == "start")
			{
				m_attemptCurrent = 1;
				m_isReplace = false;
				btnEnable();
				writeInfoSteps();
			}

			if (game == "continue")
			{
				string history = m_bonus.attrStr("turn.history");
				// History is "pos:points" pairs separated by commas. For example, "3:0,5:120"
				// gives two entries, so the attempt becomes 3, with m_pos 5 and m_win 120.
				string[] hist = m_bonus.attrStr("turn.history").Split(',');
				m_historyPos = new List<int>();
				m_historyPoints = new List<int>();
				m_attemptCurrent = hist.Length;
				for (int i = 0; i < m_attemptCurrent; i++)
				{
					int pos = LGCommon.stringToInt(hist[i].Split(':')[0]);
					int points = LGCommon.stringToInt(hist[i].Split(':')[1]);
					m_historyPos.Add(pos);
					m_historyPoints.Add(points);
					m_pos = pos;
					m_win = points;
					// On a resume only hits with positive points are restored: the button is
					// hidden and its win label shows the points.
					if (points > 0 && m_isReplace)
					{
						m_buttons[(pos - 1)].enable(false);
						m_buttons[(pos - 1)].gameObject.SetActive(false);
						m_wins[(pos - 1)].text = points.ToString();
						m_wins[(pos - 1)].gameObject.SetActive(true);
					}
				}

				m_attemptCurrent++;
				if (m_attemptCurrent > m_attempts)
				{
					m_attemptCurrent = m_attempts;
				}

				// A resume reopens the board. Otherwise the last history entry is the shot just
				// chosen, so the buttons stay locked and animCell fires at m_pos.
				if (m_isReplace)
				{
					m_isReplace = false;
					btnEnable();
					writeInfoSteps();
				}
				else
				{
					btnEnable(false);
					animCell();
				}
			}
		}

		protected void onBallEnd(MonoBehaviour ob)
		{
			m_ball.gameObject.SetActive(false);
			animHit();
		}

		protected void animCell()
		{
			for (int i = 0; i < m_wicks.Count; i++)
			{
				m_wicks[i].gameObject.SetActive(false);
			}

			// Target is the ship placer for m_pos on a win and the water placer when the content
			// is zero or less.
			Vector2 target = new Vector2(
				m_placersShip[m_pos - 1].localPosition.x,
				m_placersShip[m_pos - 1].localPosition.y
			);
			if (m_win <= 0)
			{
				target = new Vector2(
					m_placersWater[m_pos - 1].localPosition.x,
					m_placersWater[m_pos - 1].localPosition.y
				);
			}

			Vector2 p = new Vector2(
				m_placersGun[m_mousePos].localPosition.x,
				m_placersGun[m_mousePos].localPosition.y
			);
			// The ball snaps to the current gun's placer before tweening toward the target and
			// shrinking to 0.05 scale; onMoveEnd then calls onBallEnd, which calls animHit.
			m_ball.moveTo(p.x, p.y);
			m_ball.scaleTo(1f, 1f);
			m_ball.gameObject.SetActive(true);
			m_slot.m_sounds.playBonusShoot(false);
			m_ball.moveTo(target.x, target.y, 1, 0.01f, EVRONIATweenBase.Method.EaseOut);
			m_ball.scaleTo(0.05f, 0.05f, 1, 0.01f, EVRONIATweenBase.Method.EaseOut);
			m_ball.onMoveEnd = onBallEnd;

			m_gunBlock.GetComponent<Animator>().Play("gun" + (m_mousePos + 1), -1, 0);
		}

		protected void animHit()
		{
			// On a win the button is swapped for its "anim"+pos hit animation and animWin runs 2 s
			// later. On a miss a water splash plays and afterHit runs 2 s later.
			if (m_win > 0)
			{
				m_buttons[(m_pos - 1)].gameObject.SetActive(false);
				m_buttonsAnim[(m_pos - 1)].gameObject.SetActive(true);
				m_buttonsAnim[(m_pos - 1)].GetComponent<Animator>().Play("anim" + (m_pos), -1, 0);
				m_slot.m_sounds.playBonusShootTarget(false);
				Invoke("animWin", 2f);
				LGES.LogWarning("animCell m_contentCurrent=" + m_pos);
			}
			else
			{
				m_watersAnim[(m_pos - 1)].gameObject.SetActive(true);
				m_watersAnim[(m_pos - 1)].GetComponent<Animator>().Play("water", -1, 0);

				m_slot.m_sounds.playBonusShootMiss(false);
				Invoke("afterHit", 2f);
			}
		}

		protected void animWin()
		{
			// Shows this shot's points on the hit cell, then resolves the turn.
			m_wins[(m_pos - 1)].text = m_win.ToString();
			m_wins[(m_pos - 1)].gameObject.SetActive(true);
			afterHit();
		}

		protected void writeInfo(string str)
		{
			m_infoText.text = str;
		}

		protected void writeInfoSteps()
		{
			m_infoText.text = (
				this.localizable("slots.slots_piracyattack.attempt")
				+ " "
				+ m_attemptCurrent
				+ " "
				+ this.localizable("slots.slots_piracyattack.from")
				+ " "
				+ m_attempts
			);
		}

		protected void btnEnable(bool el = true)
		{
			for (int i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].enable(el);
			}
		}

		/// <summary>
		/// Clears splashes and refreshes the counter. After the final hit the buttons stay
		/// disabled; otherwise buttons and aiming are re-enabled for the next pick.
		/// </summary>
		protected void afterHit()
		{
			for (int i = 0; i < m_watersAnim.Count; i++)
			{
				m_watersAnim[i].gameObject.SetActive(false);
			}


			writeInfoSteps();
			if (m_isLastHit)
			{
				btnEnable(false);
				return;
			}

			btnEnable();
			m_isResolveGunRotate = true;
		}

		public void onBtnPress(int pos)
		{
			m_pos = pos;
			// Called while aiming is still allowed, so the gun index reflects the cursor at the
			// click before aiming is frozen and that gun's wick is lit.
			gunRotate();
			m_isResolveGunRotate = false;
			m_wicks[m_mousePos].gameObject.SetActive(true);
			btnEnable(false);
			LGData data = LGData.lgData("turn");
			data.attrAddInt("place", 1);
			data.attrAddStr("action", "select");
			data.attrAddInt("pos", pos);
			this.eventSend(this.m_lgaSlot.eventTurnSend, data);
		}

		protected void sendEnd()
		{
			LGES.LogWarning("!!!!! sendEnd ");
			// Subscribes before sending so the handler is in place when the end reply arrives.
			this.eventSign("/event/slot/turn/offer/end", this.onTurnOffer);
			LGData data = LGData.lgData("turn");
			data.attrAddInt("place", 1);
			data.attrAddStr("action", "end");
			this.eventSend(this.m_lgaSlot.eventTurnSend, data);
		}

		protected void onTurnOffer(LGEvent e)
		{
			// Unsubscribes so one sendEnd exits only once; the 5 s delay leaves time for the hit
			// animation.
			this.eventUnsign("/event/slot/turn/offer/end", this.onTurnOffer);
			Invoke("bonusExit", 5f);
		}

		protected void bonusExit()
		{
			CancelInvoke();
			m_slot.m_sounds.stopBonusLoop();
			// The result reports this bonus id with a win of 0.
			VELDETOSlotBonusOrGambleResult bresult = new VELDETOSlotBonusOrGambleResult(m_id, 0, null);
			eventSend("/event/slot/bonus/end", bresult);
			if (this.m_bgBonus != null)
			{
				m_bgBonus.gameObject.SetActive(false);
			}

			hide();
		}

		/// <summary>
		/// Runs every frame; it does nothing unless aiming is allowed.
		/// </summary>
		private void Update()
		{
			gunRotate();
		}

		protected void gunRotate()
		{
			if (!m_isResolveGunRotate)
			{
				return;
			}

			float xPos = Input.mousePosition.x;
			// Angle of the cursor seen from the bottom-centre of the screen, folded to 0 to 180 by
			// Abs; Screen.width / 2 is integer division.
			float angle = Mathf.Abs(
				Mathf.Atan2(
					Input.mousePosition.y, xPos - Screen.width / 2
				) * Mathf.Rad2Deg
			);
			if (angle < 60f)
			{
				angle = 60f;
			}

			if (angle > 120f)
			{
				angle = 120f;
			}

			angle = angle - 60;
			// Clamped 60 to 120, shifted to 0 to 60 and scaled to 0 to 12. For example, a cursor
			// straight above centre gives 90, then 30, then gun 6, and one far to the right gives
			// 60, then 0, then gun 0.
			int newPos = Mathf.RoundToInt(angle / 60f * 12f);
			if (m_mousePos != newPos)
			{
				m_mousePos = newPos;

				// Only the selected gun sprite stays visible, and it is toggled only when the
				// index changes.
				for (int i = 0; i < m_guns.Count; i++)
				{
					m_guns[i].gameObject.SetActive(i == m_mousePos);
				}
			}
		}
	}
}
