/*
 * Runs a bonus round with two roulette wheels: an outer wheel of twelve 30-degree segments that
 * shows the won free spins, and an inner wheel of six 60-degree segments that shows the
 * multiplier. Turn-offer events drive the exchange with the server: select turns are sent
 * automatically, and turn-make events store the won values and enable the spin button. spin works
 * out where each wheel must stop, Update animates and brakes both wheels, and the end of the inner
 * wheel schedules gameEnd. gameEnd sends the final end turn, and onTurnOffer then closes the
 * bonus.
 */
namespace SELSALIO.Slot.Bonus
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;
	using SELSALIO.Common;
	using SELSALIO.Game.Slots;
	using SELSALIO.Common.Events;
	using SELSALIO.Slot.Slots;

	public class EVRONIASlotBonusFreespinAndMultiOnRouletteAsymmetrical: EVRONIAObject, ILGVSlotBonus
	{
		protected int 			m_stepBonus = 0;
		protected int 			m_pos = 0;
		protected int 			m_winFreespins = 0;
		protected int 			m_winMulty = 0;
		/// <summary>
		/// 2 means free running that ignores the braking threshold; clickStop sets it to 1, which
		/// lets braking begin and makes the tick sound slow down.
		/// </summary>
		protected int 			speed = 0;
		protected int 			speed_in = 0;

		protected int 			m_send_step = 0;

		protected float 		angle_rem_in;
		protected float 		angle_rem;

		protected bool 			m_isFeespin = false;
		protected bool 			m_isMulty = false;
		protected bool 			m_isSpin = false;
		protected bool 			m_isSpinMin = false;
		protected int 			m_symbolReelIndex = 0;
		protected int 			m_symbolReelIndex_in = 0;
		protected int 			m_valueOnReelOut = 0;
		protected int 			m_valueOnReelIn = 0;

		protected float			timeCurrent = 0;
		protected float			timeBraking = 0;
		protected float			v0 = 0;
		protected float			v = 0;
		/// 加速度
		protected float 		a = 0;
		protected float 		t1 = 0;
		protected float 		t2  = 0;
		protected float 		t3 = 0;
		protected float 		angle = 0;
		protected float			timeCurrent_in = 0;
		protected float			timeBraking_in = 0;
		protected float			v0_in = 0;
		protected float			v_in = 0;
		/// 加速度
		protected float 		a_in = 0;
		protected float 		t1_in = 0;
		protected float 		t2_in = 0;
		protected float 		t3_in = 0;
		protected float 		angle_in = 0;

		private int 	soundPlay = 0;
		private int 	soundPlayDelay = 0;
		private int 	soundPlayDelayPrev = 0;
		private int 	soundPlayDelayMulty = 1;





		protected int								m_id = 0;
		protected string 							m_action;
		protected string 							m_actions;
		protected LGASlotTemplate 					m_lgaSlot;
		protected LGData 							m_bonus = null;

		/// <summary>
		/// Outer wheel values, one per 30-degree segment; index i rests at angle 30*i.
		/// </summary>
		protected List<int>							m_symbols;
		/// <summary>
		/// Inner wheel values, one per 60-degree segment; index j rests at angle 60*j.
		/// </summary>
		protected List<int>							m_symbols_in;

		[SerializeField]
		protected LGWSlot 							m_slot = null;
		[SerializeField]
		protected LGGameButton						m_btnSpin;
		[SerializeField]
		protected LGGameButton						m_btnStop;
		[SerializeField]
		protected Text 								m_info;
		[SerializeField]
		protected Image 							m_bgBonus = null;
		[SerializeField]
		protected Transform							m_reel;
		[SerializeField]
		protected Transform							m_reelMin;

		protected string 							m_handle;

		protected override void onCreate()
		{
			base.onCreate ();

			m_lgaSlot = m_context as LGASlotTemplate;
			// An inspector reference wins; otherwise the nearest LGWSlot up the hierarchy is used,
			// and it must exist because the next line dereferences it.
			if (m_slot == null) {
				m_slot = GetComponentInParent<LGWSlot>();
			}
			m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();

			m_id = VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI;
			m_symbols = new List<int>(new int[] {5, 10, 5, 10, 20, 10, 5, 10, 5, 10, 20, 10});
			m_symbols_in = new List<int>(new int[] {4, 2, 3, 2, 3, 2});

			eventSign ("/event/slot/bonus/turn/offer", onBonusTurnOffer);
			eventSign ("/event/slot/bonus/turn/make", onBonusTurnMake);

			eventSign ("/event/slot/bonus/gamble/init", onBonusInit);
		}

		protected void onBonusInit(LGEvent e)
		{
			int id = (int)e.m_data;
			if (m_id == id) {
				initBonus ();
			}
		}

		protected override void onRetire()
		{
			eventUnsign ("/event/slot/bonus/turn/offer", onBonusTurnOffer);
			eventUnsign ("/event/slot/bonus/turn/make", onBonusTurnMake);
			eventUnsign ("/event/slot/turn/offer/end", onTurnOffer);
			eventUnsign ("/event/slot/bonus/gamble/init", onBonusInit);

			CancelInvoke ();
			base.onRetire();
		}

		public void initBonus()
		{
			LGES.LogWarning ("initBonus EVRONIASlotBonusFreespinAndMultiOnRouletteAsymmetrical");
			LGES.LogWarning ("m_handle: " + m_handle);
			m_send_step = 0;
			m_valueOnReelOut = 0;
			m_valueOnReelIn = 0;

			m_symbolReelIndex = 0;
			m_symbolReelIndex_in = 0;

			soundPlay = 0;
			soundPlayDelay = 0;
			soundPlayDelayPrev = 0;
			soundPlayDelayMulty = 1;

			m_reel.localEulerAngles = Vector3.zero;
			m_reelMin.localEulerAngles = Vector3.zero;

			// Random.Range with int bounds excludes 12, so the outer wheel starts on one of 12
			// segment angles from 0 to 330 and the inner on a multiple of 60 from 0 to 660.
			angle = UnityEngine.Random.Range (0, 12) * 30;
			angle_in = UnityEngine.Random.Range (0, 12) * 60;

			m_reel.localEulerAngles = new Vector3 (0, 0, angle);
			m_reelMin.localEulerAngles = new Vector3 (0, 0, angle_in);

			speed = 2;
			speed_in = 2;

			m_btnSpin.enable (false);
			m_btnStop.enable (false);

			if (m_bgBonus != null) {
				m_bgBonus.gameObject.SetActive (true);
			}

			m_info.text = "";

			show ();

			m_slot.m_sounds.playBonusLoop (0.4f);
		}




		public void spin()
		{
			m_symbolReelIndex = 0;
			m_symbolReelIndex_in = 0;

			m_valueOnReelOut = m_winFreespins;
			m_valueOnReelIn = m_winMulty;

			m_info.text = localizable("slots." + m_handle + ".multir_press_stop");

			m_slot.m_sounds.playBonusSuperLoop (0.4f);

			m_btnSpin.enable (false);
			m_btnStop.enable (true);

			//get symboll in m_symbolReelIndex
			for (int i = 0; i < m_symbols.Count; i++) {
				if (m_symbols [i] == m_valueOnReelOut) {
					m_symbolReelIndex = i;
					break;
				}
			}

			//get symboll in m_symbolReelIndex_in
			for (int j = 0; j < m_symbols_in.Count; j++) {
				if (m_symbols_in [j] == m_valueOnReelIn) {
					m_symbolReelIndex_in = j;
					break;
				}
			}



			// The index divided by Count is integer division of a smaller number, so it gives 0
			// and v0 is 0.31 degrees per millisecond.
			v0 = 0.31f + m_symbolReelIndex / m_symbols.Count * 0.1f;
			// This deceleration brings v0 to zero over exactly 360 degrees, since v0 squared over
			// 2a equals 360.
			a = v0 * v0 / (360 * 2);
			// For the outer value 20 (index 4): t1 = 480, t2 = 838, and the wheel snaps to 120,
			// which is 840 taken modulo 360.
			t1 = 360 + 30 * m_symbolReelIndex;
			t2 = 718 + 30 * m_symbolReelIndex;
			timeBraking = 0f;

			v0_in = 0.31f + m_symbolReelIndex_in / m_symbols_in.Count * 0.1f;
			a_in = v0_in * v0_in / (360 * 2);
			// For the inner value 3 (index 2): t1_in = 840, t2_in = 1198, and the wheel snaps to
			// 120, which is 1200 modulo 360.
			t1_in = 360 * 2 + 60 * m_symbolReelIndex_in;
			t2_in = 1078 + 60 * m_symbolReelIndex_in;
			timeBraking_in = 0f;

			m_isSpin = true;
			m_isSpinMin = true;
		}


		void Update ()
		{
			//lerp big
			if (m_isSpin) {
				// Time is converted to milliseconds to match the velocity unit of degrees per
				// millisecond.
				float delta = Time.deltaTime * 1000;
				if (angle < t1 || speed == 2) {
					angle += delta * v0;
					m_reel.localEulerAngles = new Vector3 (0, 0, angle);
				} else if (angle < t2) {
					timeBraking += delta;
					v = v0 - a * timeBraking;

					// The floor keeps the wheel moving, so the angle still reaches t2 and the
					// wheel snaps to its segment.
					if (v <= 0) {
						v = v0 / 10;
					}

					angle += delta * v;
					m_reel.localEulerAngles = new Vector3 (0, 0, angle);
				} else {
					angle = 30 * m_symbolReelIndex;
					m_reel.localEulerAngles = new Vector3 (0, 0, angle);
					m_isSpin = false;



				}
			}

			//lerp small
			if (m_isSpinMin) {
				float delta = Time.deltaTime * 1000;
				// Braking for the inner wheel starts at 720 or more, one turn later than the outer
				// wheel. Because clickStop jumps both wheels to their t1, both still brake over
				// 358 degrees.
				if (angle_in < t1_in || speed_in == 2) {
					angle_in += delta * v0_in;
					m_reelMin.localEulerAngles = new Vector3 (0, 0, angle_in);
				} else if (angle_in < t2_in) {
					timeBraking_in += delta;
					v_in = v0_in - a_in * timeBraking_in;

					if (v_in <= 0) {
						v_in = v0_in / 10;
					}

					angle_in += delta * v_in;
					m_reelMin.localEulerAngles = new Vector3 (0, 0, angle_in);
				} else {
					// Only the inner wheel's stop shows the result and schedules gameEnd, so the
					// flow to the end of the bonus depends on this branch being reached.
					angle_in = 60 * m_symbolReelIndex_in;
					m_reelMin.localEulerAngles = new Vector3 (0, 0, angle_in);
					m_isSpinMin = false;

					m_info.text = localizable("slots." + m_handle + ".multir_spin") + " " + m_winFreespins.ToString() + ", "  + localizable("slots." + m_handle + ".multir_multy") + m_winMulty.ToString();

					Invoke("gameEnd", 3.0f);



				}


			}

			if (m_isSpin || m_isSpinMin)
			{
				// Counting down only while braking makes the gaps between ticks grow. With
				// soundPlayDelayPrev at 1, ticks fall on frames 1, 3, 6, 10 and so on. While speed
				// is 2, soundPlay stays 0, so a tick plays every frame.
				if (speed == 1)
				{
					soundPlay--;

					if (soundPlay < 0)
					{
						soundPlay = soundPlayDelay;
						soundPlayDelay = soundPlayDelayPrev * soundPlayDelayMulty;
						soundPlayDelayMulty++;
					}
				}

				if (soundPlay == 0)
				{
					m_slot.m_sounds.playRoulette ();
				}
			}











		}









		protected void onBonusTurnMake(LGEvent e)
		{
			LGData bonus = e.m_data as LGData;
			if (bonus.attrInt ("id") != VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
				return;

			LGES.LogWarning("onBonusTurnMake <turn_make_bonus>" + bonus.toString() + "</turn_make_bonus>");

			m_action								= bonus.attrStr ("turn.action");
			m_stepBonus								= bonus.attrInt ("turn.step_bonus");
			// Step 1 carries the free-spin win and step 2 the multiplier. The spin button is
			// enabled only after the multiplier arrives, so spin has both target values.
			if (m_action == "select" && m_stepBonus == 1) {
				m_winFreespins 							= bonus.attrInt ("turn.win_freespins");
				m_pos 									= bonus.attrInt ("turn.pos");
			}
			if (m_action == "select" && m_stepBonus == 2) {
				m_winMulty 							= bonus.attrInt ("turn.win_multiplicator");
				m_pos 									= bonus.attrInt ("turn.pos");
				m_btnSpin.enable (true);
			}
		}



		protected void onBonusTurnOffer(LGEvent evt)
		{
			m_bonus = evt.m_data as LGData;
			if (m_bonus.attrInt ("id") != VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
				return;

			LGES.LogWarning("onBonusTurnOffer <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
			// Offers for other bonus ids were already filtered out above, so this prompt belongs
			// only to this wheel game.
			if (m_bonus.attrStr ("turn.game") == "start") {
				m_info.text = localizable("slots." + m_handle + ".multir_press_spin");

			}

			m_actions 						= m_bonus.attrStr ("turn.actions");
			m_stepBonus						= m_bonus.attrInt ("turn.step_bonus");

			// Each select step is answered at once with position 1, so the player never picks
			// anything. m_send_step counts these replies.
			m_isFeespin 					= m_actions == "select" && m_stepBonus == 1;
			m_isMulty 						= m_actions == "select" && m_stepBonus == 2;

			if (m_isFeespin) {
				m_send_step++;

				LGData bonus_turn = LGData.lgData ("turn");
				bonus_turn.attrAddInt ("place", 1);
				bonus_turn.attrAddStr ("action", "select");
				bonus_turn.attrAddInt ("pos", 1);
				eventSend(m_lgaSlot.eventTurnSend, bonus_turn);
			}

			if (m_isMulty) {
				m_send_step++;

				LGData bonus_turn = LGData.lgData ("turn");
				bonus_turn.attrAddInt ("place", 1);
				bonus_turn.attrAddStr ("action", "select");
				bonus_turn.attrAddInt ("pos", 1);
				eventSend(m_lgaSlot.eventTurnSend, bonus_turn);
			}

			if (m_actions == "continue") {
				LGData bonus_turn = LGData.lgData ("turn");
				bonus_turn.attrAddInt ("place", 1);
				bonus_turn.attrAddStr ("action", "continue");
				eventSend(m_lgaSlot.eventTurnSend, bonus_turn);
				return;
			}


			// A count other than 2 means this session did not send both selects, as when the bonus
			// is resumed. The results are then read from the history fields at index 1 and 2, and
			// both wheels are jumped straight into braking.
			if (m_actions == "end" && m_send_step != 2) {
				String[] his = m_bonus.attrStr ("turn.history").Split (';');
				m_winFreespins = LGCommon.stringToInt(his[1]);
				m_winMulty = LGCommon.stringToInt(his[2]);

				spin ();
				clickStop ();
			}


		}





		public void clickSpin()
		{
			speed = 2;
			speed_in = 2;

			m_btnSpin.enable (false);
			m_btnStop.enable (true);

			spin ();

			// If the player never presses stop, the wheels start braking on their own after 10
			// seconds.
			Invoke("clickStop", 10f);
		}

		public void clickStop()
		{
			// Stops the pending automatic stop so that it cannot fire again after a manual stop.
			CancelInvoke ("clickStop");

			speed = 1;
			speed_in = 1;

			// Jumping to t1 starts braking at once, and the whole braking distance is kept, so the
			// final position is the same.
			angle = t1;
			angle_in = t1_in;

			soundPlayDelayPrev = 1;

			m_btnSpin.enable (false);
			m_btnStop.enable (false);
		}

		protected void gameEnd()
		{
			LGES.LogWarning ("!!!!!!!!!!!!!!!!!!!!!gameEnd!!!!");
			// The subscription is made before the end turn is sent so that the reply to it reaches
			// onTurnOffer.
			eventSign ("/event/slot/turn/offer/end", onTurnOffer);

			LGData turn = LGData.lgData ("turn");
			turn.attrAddInt ("place", 1);
			turn.attrAddStr ("action", "end");
			eventSend (m_lgaSlot.eventTurnSend, turn);
		}

		protected void onTurnOffer(LGEvent e)
		{
			// Stops any pending clickStop or gameEnd before the bonus is torn down.
			CancelInvoke ();

			m_slot.m_sounds.stopBonusLoop ();

			// Only one end reply is handled; after that the next bonus must go through gameEnd
			// again to subscribe.
			eventUnsign ("/event/slot/turn/offer/end", onTurnOffer);

			// The result always carries 0 together with this bonus id.
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult (m_id, 0);
			eventSend ("/event/slot/bonus/end", result);

			if (m_bgBonus != null) {
				m_bgBonus.gameObject.SetActive (false);
			}

			hide ();
		}








	}
}
