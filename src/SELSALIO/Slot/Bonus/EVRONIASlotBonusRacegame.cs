/*
 * Runs a dice-driven race bonus in which a chip moves along the cells in m_points while the server
 * decides each roll and its payout. A gamble-init event with the race id shows the view and arms a
 * one-shot handler for the first turn offer, which restores attempts, chip cell and win from the
 * offer's history. dice() sends a turn request, and the turn-make reply queues the roll animation,
 * the path highlight and the chip drive on the anim handler. Update moves the chip cell by cell
 * until it reaches the target. scoreAnim and buttonAnim then either re-enable the button or run
 * gameOver and gameEnd on timers, which report the total and hide the view.
 */
using UnityEngine;
using SELSALIO.Game.Slots;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Slot.Slots;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SELSALIO.Slot.Bonus
{
	public class EVRONIASlotBonusRacegame : EVRONIAObject, ILGVSlotBonus
	{
		protected int m_id;
		protected string m_actions;
		protected LGASlotTemplate m_lgaSlot;
		protected LGData m_bonus;
		[SerializeField]
		protected LGWSlot m_slot;

		/// <summary>
		/// Number of the last cell; cell numbers above it are clamped down to it.
		/// </summary>
		[SerializeField]
		protected int m_count;
		/// <summary>
		/// Attempts granted per bonus; the attempts left are this minus the number of turns in the
		/// server history.
		/// </summary>
		[SerializeField]
		protected int m_attempts;
		protected int m_attemptsCurrent;
		[SerializeField]
		protected Transform[] m_points;
		[SerializeField]
		protected Text m_txtAttempts;		
		[SerializeField]
		protected Text m_txtWin;
		[SerializeField]
		protected Text m_txtAttemptsTitle;
		[SerializeField]
		protected Text m_txtWinTitle;
		[SerializeField]
		protected Image m_chip;
		[SerializeField]
		protected float m_scaleChip = 1f;
		[SerializeField]
		protected Animator m_diceAnimator;

		[SerializeField]
		protected Animator[] m_wayAnimator;

		[SerializeField]
		protected Text m_score;
		[SerializeField]
		protected GameObject m_gameover;
		protected SELSALIO.Game.Slots.EVRONIAAnimHandler m_animHandler;

		protected override void onCreate()
		{
			base.onCreate();
			LGES.LogWarning("EVRONIASlotBonusRacegame onCreate");
			m_lgaSlot = m_context as LGASlotTemplate;
			// If no slot is found from this transform, the search is repeated from the parent.
			if (m_slot == null) { m_slot = transform.GetComponentInParent<LGWSlot>(); }
			if (m_slot == null) { m_slot = transform.parent.GetComponentInParent<LGWSlot>(); }
			m_animHandler = GetComponent<EVRONIAAnimHandler>();
			// The button is looked up even while inactive, then hidden until a dice offer arrives.
			m_btn = GetComponentInChildren<Button>(true);
			m_btnAnim = m_btn.GetComponent<Animation>();
			m_btn.gameObject.SetActive(false);

			m_id = VELDETOSlotModel.BONUS_TYPE_RACEGAME;
			m_isMove = false;
			// Chip cells are numbered from 1, so cell N sits at m_points[N - 1].
			m_chipCurrent = 1;
			m_chipEnd = 1;
			m_attemptsCurrent = m_attempts;
			m_win = 0;

			m_txtAttempts.text = m_attemptsCurrent.ToString();
			m_txtWin.text = "";

			eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
			eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
			m_gameover.SetActive(false);

			m_txtAttemptsTitle.text = localizable("slots.bonus_left");
			m_txtWinTitle.text = localizable("slots.bonus_win");

			eventSign("/event/slot/bonus/gamble/init", onBonusInit);
		}

		protected override void onRetire()
		{
			eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
			eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
			eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);

			base.onRetire();
		}

		protected void onBonusInit(LGEvent e)
		{
			int id_game = (int)e.m_data;
			if (m_id == id_game)
			{
				initBonus();
			}
		}
		public void initBonus()
		{
			show();
			m_gameover.SetActive(false);
			m_chip.gameObject.SetActive(false);
			eventSign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
			m_slot.m_sounds.playBonusLoop(0.5f);
 		}

		protected void onBonusTurnOfferFirst(LGEvent e)
		{  
  			// Unsubscribes before checking the id, so an offer for another bonus still uses up
  			// this one-shot handler.
  			eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);

			m_bonus = e.m_data as LGData;
			if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_RACEGAME)
			{
				return;
			}
			LGES.LogWarning("EVRONIASlotBonusRacegame <turn_offer_bonus_first>" + m_bonus.toString() + "</turn_offer_bonus_first>");

			// m_actions is only set by onBonusTurnOffer, which handles the same offer event.
			if (m_actions == "dice")
			{
				m_btn.gameObject.SetActive(true);
				m_btnAnim.Play("arrow_anim");
				m_chipCurrent = 1;

				if (!m_bonus.isAttr("turn.history"))
				{
					m_attemptsCurrent = m_attempts;
				}
				else
				{
					// Each history entry is "steps:..." and counts one used attempt; e.g.
					// "3:..,2:.." leaves m_attempts - 2 attempts and puts the chip on cell 1+3+2 =
					// 6, clamped to m_count.
					string[] history = m_bonus.attrStr("turn.history").Split(',');
					Debug.LogWarning("onBonusTurnOfferFirst " + m_attempts.ToString() + " :: " + history.Length.ToString());
					m_attemptsCurrent = m_attempts - history.Length;

					for (int i = 0; i < history.Length; i++)
					{
						int chipH = LGCommon.stringToInt(history[i].Split(':')[0]);
						Debug.LogWarning("dd=" + chipH.ToString());

						m_chipCurrent = m_chipCurrent + chipH;
					}
					if (m_chipCurrent > m_count)
					{
						m_chipCurrent = m_count;
					}
				}
				
				Debug.LogWarning("m_chipCurrent=" + m_chipCurrent.ToString());
				m_txtAttempts.text = m_attemptsCurrent.ToString();
				m_win = m_bonus.attrInt("turn.win");
				// A "start" turn reports no win yet, so the shown total is reset.
				if (m_bonus.attrStr("turn.game") == "start")
				{
					m_win = 0;

				}
				m_txtWin.text = VELDETOSlotUtil.points
					(
						m_win,
						false
					);

				// Delayed by name through Invoke so the chip is placed after the view has been
				// shown.
				Invoke("showChip", 0.25f);
			}
		}

		protected void showChip()
		{
			m_chip.gameObject.SetActive(true);
			// -1 keeps the restored m_chipCurrent and only moves the chip to its cell.
			stepChip(-1);
		}

		protected void onBonusTurnOffer(LGEvent e)
		{
			m_bonus = e.m_data as LGData;
			if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_RACEGAME)
			{
				return;
			}

			LGES.LogWarning("EVRONIASlotBonusRacegame <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
			m_actions = m_bonus.attrStr("turn.actions");

			if (m_actions == "dice")
			{
				if (!m_bonus.isAttr("turn.history"))
				{
					m_attemptsCurrent = m_attempts;
				}
				else
				{
					string[] history = m_bonus.attrStr("turn.history").Split(',');
					Debug.LogWarning("onBonusTurnOffer " + m_attempts.ToString() + " :: " + history.Length.ToString());
					// e.g. m_attempts 5 and a history of three turns leaves 2.
					m_attemptsCurrent = m_attempts - history.Length;
				}

				m_txtAttempts.text = m_attemptsCurrent.ToString();
			}
		}

		public void dice()
		{
			m_slot.m_sounds.playDice();
			diceAnim(0);
			// The count is lowered locally before the server answers. A reply marking the game as
			// ended sets it to 0.
			m_attemptsCurrent--;
			m_txtAttempts.text = m_attemptsCurrent.ToString();
			m_btnAnim.Stop();
			m_btn.gameObject.SetActive(false);

			LGData outData = LGData.lgData("turn");
			// place 1 and action "dice" make up the turn request sent to the slot's turn event.
			outData.attrAddInt("place", 1);
			outData.attrAddStr("action", "dice");

			eventSend(m_lgaSlot.eventTurnSend, outData, 0);
		}

		protected void onBonusTurnMake(LGEvent e)
		{
			LGData data = e.m_data as LGData;
			if (data.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_RACEGAME)
			{
				return;
			}

			LGES.LogWarning("EVRONIASlotBonusRacegame<turn_make_bonus>" + data.toString() + "</turn_make_bonus>");
			m_diceRes = data.attrInt("turn.diceres");
			m_curCellWin = data.attrInt("turn.curpay");
			m_win = data.attrInt("turn.win");
			
			if (data.attrStr("turn.game") == "end")
			{
				// Forces buttonAnim to go to game over instead of offering another roll.
				m_attemptsCurrent = 0;
			}

			// Sequence: dice face for the result, 2500 pause, path highlight, 1200 pause,
			// highlight off, then the chip drive.
			m_animHandler.add(diceAnim, m_diceRes);
			m_animHandler.pause(2500);
			m_animHandler.add(wayAnim, m_diceRes);
			m_animHandler.pause(1200);
			m_animHandler.add(wayStop, m_diceRes);
			m_animHandler.add(driveChip, m_diceRes);
		}

		public void stepChip(int num = -1)
		{
			if (num > 0)
			{
				m_chipCurrent = num;
			}

			Debug.Log("stepChip m_chipCurrent=" + m_chipCurrent.ToString());
			// Requires m_chipCurrent between 1 and m_points.Length.
			moveChip(m_points[m_chipCurrent - 1].localPosition);
 		}

		protected void moveChip(Vector3 v)
		{
			Debug.Log("moveChip v=" + v.ToString());
			m_chip.transform.localPosition = v;
		}

 		public void diceAnim(int num)
		{
			Debug.LogWarning("diceAnim num =" + num.ToString());

			if (num > 0)
			{
				// The animator state is named after the rolled number, e.g. "4". Zero or less
				// plays the rolling state that dice() starts.
				m_diceAnimator.PlayInFixedTime(num.ToString(), -1, 0);
			}

			else { m_diceAnimator.PlayInFixedTime("dice anim", -1, 0); }
		}

		public void wayAnim(int plus)
		{
			// e.g. chip on cell 3 and a roll of 4 use animator indices 2 to 5.
			for (int i = 0; i < plus && m_chipCurrent - 1 + i < m_wayAnimator.Length; i++)
			{
				// Highlights the cells the chip will pass; the loop stops at the array end.
				m_wayAnimator[m_chipCurrent - 1 + i].gameObject.SetActive(true);
				m_wayAnimator[m_chipCurrent - 1 + i].Play("way_anim");
			}
		}

		public void wayStop(int plus)
		{
			for (int i = 0; i < plus && m_chipCurrent - 1 + i < m_wayAnimator.Length; i++)
			{
				m_wayAnimator[m_chipCurrent - 1 + i].StopPlayback();
				m_wayAnimator[m_chipCurrent - 1 + i].gameObject.SetActive(false);
			}
		}

		public void driveChip(int plus)
		{
			m_isMove = true;
			// e.g. chip on 5, roll 4 and m_count 7 give a target of 7 rather than 9.
			m_chipEnd = m_chipCurrent + plus;
			if (m_chipEnd > m_count)
			{
				m_chipEnd = m_count;
			}
			// A roll of 0, or a chip already on the last cell, skips the move and goes straight to
			// the score.
			if (m_chipEnd <= m_chipCurrent)
			{
				m_isMove = false;
				scoreAnim();
				return;
			}
			m_slot.m_sounds.playBonusTurn(false);
		}

		public void scoreAnim()
		{
			m_score.text = VELDETOSlotUtil.points(m_curCellWin, false);
			m_score.GetComponent<Animation>().Play("score_anim");
			Invoke("buttonAnim", 2);
			m_slot.m_sounds.playBonusAttemptWin(true);
		}

		public void buttonAnim()
		{
			m_txtWin.text = VELDETOSlotUtil.points(m_win, false);

			// With attempts left the player may roll again. Otherwise the finish animation plays
			// only if the chip reached the last cell, which also waits 5 s instead of 1 s.
			if (m_attemptsCurrent > 0)
			{
				m_btn.gameObject.SetActive(true);
				m_btnAnim.Play("arrow_anim");
			}
			else
			{
				if (m_chipCurrent >= m_count)
				{
					m_chip.GetComponent<Animator>().enabled = true;
					m_chip.GetComponent<Animator>().Play("ship_anim1", -1, 0f);
					Invoke("gameOver", 5.0f);
				}
				else
				{
					Invoke("gameOver", 1.0f);
				}

			}
			
		}

		protected void gameOver()
		{
			m_chip.GetComponent<Animator>().enabled = false;
			m_chip.GetComponent<Animator>().StopPlayback();
			m_gameover.SetActive(true);
			m_gameover.GetComponentInChildren<Text>().text = VELDETOSlotUtil.points(m_win, false);
			m_slot.m_sounds.stopBonusLoop();
			m_slot.m_sounds.playBonusWin(0);
			Invoke("gameEnd", 3.0f);
		}

		protected void gameEnd()
		{
			// The result is taken before the chip is reset. The chip goes back to cell 1 so the
			// next bonus starts there.
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, m_win);
			
			m_chipCurrent = 1;
			stepChip(m_chipCurrent);
			
			eventSend("/event/slot/bonus/end", result, 0);
			hide();
		}

		private bool m_isMove;
		/// <summary>
		/// Chip speed in local units per second.
		/// </summary>
		private float m_speed = 300;
		private int m_chipEnd;
		private int m_chipCurrent;
		private int m_diceRes;
		private int m_curCellWin;
		private int m_win;
		protected Button m_btn;
		protected Animation m_btnAnim; 

		private void Update()
		{
			if (m_isMove)
			{
				// Step length per frame, rounded: at 60 fps, 0.0167 × 300 ≈ 5 units.
				float moveChanged = Mathf.Round(Time.deltaTime * m_speed) ;
				Vector3 pointCurrent = m_chip.transform.localPosition;
				// m_points[m_chipCurrent] is the next cell, since cell N is stored at index N - 1.
				Vector3 pointNext = m_points[m_chipCurrent].localPosition;
				float h = Mathf.Sqrt((pointNext.x - pointCurrent.x) * (pointNext.x - pointCurrent.x)
					+ (pointNext.y - pointCurrent.y) * (pointNext.y - pointCurrent.y));
				// Fraction of the remaining distance covered this frame; e.g. 5 / 100 = 0.05.
				float z = moveChanged / h;
				float x = pointCurrent.x + (pointNext.x - pointCurrent.x) * z;
				float y = pointCurrent.y + (pointNext.y - pointCurrent.y) * z;

				moveChip(new Vector3(x, y, 0f));

				// The chip is mirrored horizontally while heading left.
				if (pointNext.x < pointCurrent.x)
				{
					m_chip.transform.localScale = new Vector3(- m_scaleChip, m_scaleChip, 1f);
				}
				else
				{
					m_chip.transform.localScale = new Vector3(m_scaleChip, m_scaleChip, 1f);
				}

				// Once the step is longer than the distance left, the chip counts as having
				// reached the next cell, and the next frame heads for the one after it.
				if (h < moveChanged)
				{
					m_chipCurrent++;

					if (m_chipEnd <= m_chipCurrent)
					{
						m_isMove = false;
						if (pointNext.x < pointCurrent.x)
						{
							m_score.transform.localScale = new Vector3(-1f, 1f, 1f);
						}
						else
						{
							m_score.transform.localScale = new Vector3(1f, 1f, 1f);
						}
						// Snaps the chip exactly onto the final cell before showing that cell's
						// win.
						stepChip(m_chipCurrent);
						scoreAnim();
					}
				}
			}

 		}

	}
}
