/*
 * Runs a server-driven bonus round with two concentric wheels: an outer reel of twelve point
 * values set 30 degrees apart and an inner reel of six multipliers set 60 degrees apart. A
 * matching gamble/init event resets and shows the round. After that, turn offers record the bet
 * and the offered action, and a "start" offer runs a 3-2-1 countdown before the turn request is
 * sent. Each turn-make reply carries points and a multiplier, which spin turns into target angles.
 * Update then animates both wheels at constant speed and then with braking, until they snap onto
 * those segments. When the inner wheel stops, the result is shown and the next turn or the end is
 * requested, and a game-end reply or a later bet offer leads to the bonus end event that carries
 * the win.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Slot.Slots;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Bonus
{
	/// <summary>
	/// The bonus handlers compare the incoming id with VELDETOSlotModel.BONUS_MULTI_ROULETTE and
	/// ignore every other bonus; onTurnOffer is the only handler without that check.
	/// </summary>
	public class EVRONIASlotBonusMultiRoulette : EVRONIAObject, ILGVSlotBonus
	{
		[SerializeField]
		protected Image m_bgBonus;

		[SerializeField]
		protected Transform m_reel;

		[SerializeField]
		protected Transform m_reelMin;

		protected bool m_isSpin = false;

		protected bool m_isSpinMin = false;

		/// <summary>
		/// Used only as the total in the "spin N of M" text; how many turns are actually played
		/// depends on the offered actions.
		/// </summary>
		[SerializeField]
		protected int m_attempts = 3;

		[SerializeField]
		protected Button m_btnSpin;

		[SerializeField]
		protected Text m_info;

		[SerializeField]
		protected Text m_bet;

		[SerializeField]
		protected Text m_win;

		/// <summary>
		/// Points and multiplier of the latest turn; zero points makes the stop text report a loss
		/// instead of a win.
		/// </summary>
		protected int m_currentPoints = 0;
		
		protected int m_currentMulti = 0;

		/// <summary>
		/// Set either from the summed history times the bet or directly from turn.win; it is
		/// displayed when a wheel stops and carried in the bonus end result.
		/// </summary>
		protected int m_winSize = 0;

		protected int m_betCurrent = 0;

		protected bool m_isReplace = false;

		/// <summary>
		/// Segment values in wheel order: the segment at index i sits at i*30 degrees on the outer
		/// reel and i*60 degrees on the inner one. Values repeat, and spin always uses the first
		/// match, so a value always lands on the same segment.
		/// </summary>
		protected List<int> m_symbols;

		protected List<int> m_symbols_in;

		protected int m_symbolReelIndex;
		protected int m_symbolReelIndex_in;

		/// <summary>
		/// Values the next spin must land on; a value missing from the symbol list leaves its index
		/// at 0.
		/// </summary>
		protected int m_valueOnReelOut;
		
		protected int m_valueOnReelIn;
		
		protected float timeCurrent; // current time of animation
		
		protected float timeBraking; // time of equation of part with braking

		protected float v0; // initial speed of reel

		protected float v; // current speed of reel

		protected float a; // a - accelerated reel

		/// <summary>
		/// t1 and t2 are angles in degrees, not times: the reel turns at full speed until it
		/// reaches t1, brakes until t2, and then snaps.
		/// </summary>
		protected float t1; // init spin with point

		protected float t2; // spin with braking

		protected float t3; // stop spin with point

		protected float angle; // angle current		
		
		protected float timeCurrent_in; // current time of animation
		
		protected float timeBraking_in; // time of equation of part with braking

		protected float v0_in; // initial speed of reel

		protected float v_in; // current speed of reel

		protected float a_in; // a - accelerated reel

		protected float t1_in; // init spin with point

		protected float t2_in; // spin with braking

		protected float t3_in; // stop spin with point

		protected float angle_in; // angle current

		/// <summary>
		/// Set once the end is known, from a game-end reply or from a resumed "end" offer. It also
		/// stops Update from sending a second end.
		/// </summary>
		private bool m_isGameEnd;
		private bool m_isActionBet;
		protected int m_attemptCurrent = 0; // current step
		private List<int> m_historyPoints;
		private List<int> m_historyMulti;
		
		protected int m_id;
		protected string m_action;
		protected string m_actions;
		protected LGASlotTemplate m_lgaSlot;
		protected LGData m_bonus;

		[SerializeField]
		protected LGWSlot m_slot;

		protected List<LGGameButton> m_buttons;

		protected bool m_isFeespin;

		protected bool m_isMulty;

		protected string m_handle;

		private VELDETOSlotModel m_model;

		protected override void onCreate()
		{
			base.onCreate();

			m_lgaSlot = m_context as LGASlotTemplate;

			if ( m_slot == null ) {
				// Falls back to the nearest LGWSlot above this object when none is assigned in the
				// inspector.
				m_slot = GetComponentInParent<LGWSlot>();
			}
			m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();
			m_model = m_slot.m_modelSlot;
			m_id = VELDETOSlotModel.BONUS_MULTI_ROULETTE;
			m_actions = "";
			m_symbols = new List<int>() { 0, 1, 2, 5, 0, 2, 5, 10, 0, 5, 10, 50 };
			m_symbols_in = new List<int>() { 1, 2, 4, 1, 2, 4 };
			
			eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
			eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
			// The regular turn-offer handler stays subscribed from creation on; initBonus adds the
			// one-shot first-offer handler and the turn-offer-end handler for each round.
			eventSign("/event/slot/bonus/gamble/init", onBonusInit);
		}

		protected void onBonusInit(LGEvent e)
		{
			// The init payload is a plain int id, and only this bonus's id starts the round.
			int n = (int)e.m_data;
			if ( m_id == n ){
				initBonus();
			}

		}
		protected override void onRetire()
		{
			LGES.LogWarning("#### onRetire");
			eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
			eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
			eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
			eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
			eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
			// Drops pending countdown, spin and end invokes, so none of them run after retire.
			CancelInvoke();
			base.onRetire();
		}

		public void initBonus()
		{
			LGES.LogWarning("#### initBonus");
			eventSign("/event/slot/turn/offer/end", onTurnOffer);
			
			m_actions = "";
			m_valueOnReelOut = 0;
			m_valueOnReelIn = 0;
			m_symbolReelIndex = 0;
			m_symbolReelIndex_in = 0;
			m_currentPoints = 0;
			m_currentMulti = 0;
			m_isGameEnd = false;
			m_isActionBet = false;
			m_attemptCurrent = 0;
			m_reel.localEulerAngles = Vector3.zero;
			m_reelMin.localEulerAngles = Vector3.zero;
			m_isSpin = false;
			m_isSpinMin = false;
			// Range(0, 12) with ints gives 0..11, so the start angles are whole segments: 0–330
			// degrees outer and 0–660 degrees inner.
			angle = UnityEngine.Random.Range(0, 12) * 30;
			angle_in = UnityEngine.Random.Range(0, 12) * 60;
			m_reel.localEulerAngles = new Vector3(0f, 0f, angle);
			m_reelMin.localEulerAngles = new Vector3(0f, 0f, angle_in);

			if (m_btnSpin != null) {
				m_btnSpin.gameObject.SetActive(false);
			}
			m_historyPoints = new List<int>();
			m_historyMulti = new List<int>();
			if (m_bgBonus != null) {
				m_bgBonus.gameObject.SetActive(true);
			}
			m_bet.text = "";
			m_info.text = "";
			m_win.text = "0";
			show();

			// Handles only the first offer after init; the handler unsubscribes itself when it
			// runs.
			eventSign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
		}

		public void spin()
		{
			if (m_btnSpin != null) {
				m_btnSpin.gameObject.SetActive(false);
			}
			m_symbolReelIndex = 0;
			m_symbolReelIndex_in = 0;
			for (int i = 0; i < m_symbols.Count; i++)
			{
				if (m_symbols[i] == m_valueOnReelOut)
				{
					m_symbolReelIndex = i;
					break;
				}
			}
			for (int i = 0; i < m_symbols_in.Count; i++)
			{
				if (m_symbols_in[i] == m_valueOnReelIn)
				{
					m_symbolReelIndex_in = i;
					break;
				}
			}
			// init out
			v0 = 0.31f + m_symbolReelIndex / m_symbols.Count * 0.1f;
			// With a = v0²/720, the braking distance v0²/(2a) is exactly 360 degrees; for v0 =
			// 0.31, a ≈ 0.000133 and braking takes about 2300 ms.
			a = v0*v0 / 720f;
			// Example: landing on 10 gives index 7, so t1 = 570, t2 = 928, and the final snap puts
			// the wheel at 210 degrees, which is 928 − 720 less the 2-degree gap.
			t1 = 360 + 30 * m_symbolReelIndex;
			t2 = 718 + 30 * m_symbolReelIndex;
			timeBraking = 0f;
			// init In
			v0_in = 0.31f + m_symbolReelIndex_in / m_symbols_in.Count * 0.1f;
			a_in = v0_in*v0_in / 720f;
			t1_in = 720 + 60 * m_symbolReelIndex_in;
			t2_in = 1078 + 60 * m_symbolReelIndex_in;
			// Outer indices above 6 make the inner wheel's full-speed and braking phases start 180
			// degrees later.
			if (m_symbolReelIndex>6 ) {
				t1_in=t1_in+180;
				t2_in=t2_in+180;
			}
			timeBraking_in = 0f;
			m_slot.m_sounds.playRoulette();
			m_isSpin = true;
			m_isSpinMin = true;
		}

		private void Update()
		{

			if (m_isSpin) {
				float dt = Time.deltaTime*1000;
				// x(t) = t*v0 - t*t*a/2
				// v(t) = v0 - a*t | v(t)=0 ==> t=v0/a ==> x(t)=v0*v0/a - v0*v0/a*v0/a*a/2 = v0*v0/2/a
				if (angle < t1)
				{
					angle = angle + dt * v0;
					m_reel.localEulerAngles = new Vector3(0, 0, angle);
				}
				else if (angle < t2)
				{
					
					timeBraking = timeBraking + dt;
					v = v0 - timeBraking * a;
					// Once the computed speed reaches zero before t2, the reel creeps at a tenth
					// of v0 so that it still reaches t2.
					if (v <= 0){
						v = v0 / 10;
					}
					angle = angle + dt * v;
					m_reel.localEulerAngles = new Vector3(0, 0, angle);
				}
				else
				{
					// t2 = 718 + 30*idx is within about two degrees of 30*idx modulo 360, so the
					// snap barely moves the visible wheel.
					angle =  30 * m_symbolReelIndex;
					m_reel.localEulerAngles = new Vector3(0, 0, angle);
					m_isSpin = false;
				}
			}
			if (m_isSpinMin) {
				float dt = Time.deltaTime*1000;
				// x(t) = t*v0 - t*t*a/2
				// v(t) = v0 - a*t | v(t)=0 ==> t=v0/a ==> x(t)=v0*v0/a - v0*v0/a*v0/a*a/2 = v0*v0/2/a
				if (angle_in < t1_in && (angle_in+dt*v0)>=t1_in)
				{
					m_slot.m_sounds.stopRoulette();
				}
				if (angle_in < t1_in)
				{
					angle_in = angle_in + dt * v0;
					m_reelMin.localEulerAngles = new Vector3(0, 0, angle_in);
				}
				else if (angle_in < t2_in)
				{
					
					timeBraking_in = timeBraking_in + dt;
					v_in = v0_in - timeBraking_in * a_in;
					if (v_in <= 0){
						v_in = v0_in / 10;
					}
					angle_in = angle_in + dt * v_in;
					// playHit fires when the remainder modulo 60 drops between the two compared
					// angles, meaning a segment boundary lies between them.
					float prevangle = (angle_in-dt)%60;
					float curangle = angle_in%60;
					if ( curangle<prevangle) {
						m_slot.m_sounds.playHit();
					}
					m_reelMin.localEulerAngles = new Vector3(0, 0, angle_in);
					
				}
				else
				{
					// The result text and the next request are handled only when the inner wheel
					// stops.
					angle_in =  60 * m_symbolReelIndex_in;
					m_reelMin.localEulerAngles = new Vector3(0, 0, angle_in);
					m_isSpinMin = false;
					if (m_currentPoints>0)
					{
						// Example: 10 points, multiplier 4 and bet 100 show "10*4*100 = " followed
						// by 4000 formatted by VELDETOSlotUtil.points.
						m_info.text =localizable( "slots.slots_gusar.multir_spin" ) + " " + m_attemptCurrent.ToString() + " "
						+ localizable("slots.from") + " " + m_attempts.ToString() + ". "
						
						+ localizable("slots.slots_gusar.multir_win") + " " + m_currentPoints.ToString() + "*" + m_currentMulti.ToString()+"*" + m_betCurrent.ToString() + " = " + VELDETOSlotUtil.points( m_currentPoints*m_currentMulti*m_betCurrent, true ) + " points";
						m_slot.m_sounds.playBonusWin(0, false);
					}
					else
					{
						m_info.text = localizable( "slots.slots_gusar.multir_spin" ) + " " + m_attemptCurrent.ToString() + " " 
						+ localizable("slots.from")+" " + m_attempts.ToString() + " "
						+ localizable("slots.slots_gusar.lose");
						m_slot.m_sounds.playBonusZero(0, false);
					}
					m_win.text = VELDETOSlotUtil.points( m_winSize, false );
					// "end" in the offered actions means this was the last spin, so the end is
					// sent instead of asking for another turn, unless a resumed round already sent it.
					if (m_actions=="end") {
						if (!m_isGameEnd) {
							Invoke("sendEnd", 1.5f);
						}
					}
					else {
						// Any action other than "end" asks for the next turn, echoing the current
						// m_actions string.
						Invoke("callNextSpin", 2.0f);
					} 
					
				}
			}
		}

		protected void onBonusTurnMake(LGEvent e)
		{
			LGData data = e.m_data as LGData;
			if ( data.attrInt("id") != VELDETOSlotModel.BONUS_MULTI_ROULETTE ) {
				return;
			}
			LGES.LogWarning( "onBonusTurnMake <turn_make_bonus_on>" + data.toString() + "</turn_make_bonus_on>" );
			string action = data.attrStr("turn.action");
			// The info text is overwritten with the spin counter 0.2 s after the wheels start.
			if ((action == "start") || (action == "continue"))
			{
				m_currentPoints = data.attrInt("turn.points");
				m_currentMulti = data.attrInt("turn.multi");
				m_valueOnReelOut = m_currentPoints;
				m_valueOnReelIn = m_currentMulti;
				spin();
				
				Invoke("infoUpdate", 0.2f);
			}
			// Checked separately from the action, so one reply can both spin the wheels and
			// schedule the end; gameEnd runs 2 s later and adds its own delay.
			if (data.attrStr("turn.game") == "end" )
			{
				m_attemptCurrent++;
				m_winSize = data.attrInt("turn.win");
				LGES.LogWarning("Invoke GameEnd");
				Invoke("gameEnd", 2.0f);
			}
		}
		protected void infoUpdate()
		{
			m_info.text =localizable( "slots.slots_gusar.multir_spin" ) + " " + m_attemptCurrent.ToString() + " " 
						+ localizable("slots.from") + " " + m_attempts.ToString();
						
		}
		protected void onBonusTurnOffer(LGEvent e)
		{
			LGES.LogWarning("!!!!! onBonusTurnOffer !!!!!!");
			// Runs on every offer, including the first one after init, which onBonusTurnOfferFirst
			// also receives.
			m_bonus = e.m_data as LGData;
			if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_MULTI_ROULETTE)
			{
				return;
			}
			m_betCurrent = m_model.bet();
			m_bet.text = VELDETOSlotUtil.points( m_betCurrent, false );
			m_actions= m_bonus.attrStr("turn.actions");
			// The countdown runs 3, 2, 1 at one-second steps through sec2 and sec1, then sends the
			// turn; returning here leaves m_attemptCurrent unchanged.
			if (m_bonus.attrStr("turn.actions") == "start")
			{
				m_info.text = "3";
				m_slot.m_sounds.playHit();
				Invoke("sec2", 1.0f);
				return;
			}
			if ((m_bonus.attrStr("turn.actions") == "continue") || (m_bonus.attrStr("turn.actions") == "end")) 
			{
				if (m_bonus.isAttr("turn.history"))
				{
					LGES.LogWarning("history <history>" + m_bonus.attrStr("turn.history") + "</history>");
					// The history is comma-separated points:multi pairs. Example: "5:2,10:4" sums
					// 5*2 + 10*4 = 50, so a bet of 100 gives m_winSize 5000.
					string[] x = m_bonus.attrStr("turn.history").Split(',');
					
					m_historyPoints = new List<int>();
					m_historyMulti = new List<int>();
					int win=0;
					int points=0;
					int multi=0;
					for (int i = 0; i < x.Length; i++)
					{
						var val = x[i];
						points = LGCommon.stringToInt(val.Split(':')[0]);
						multi = LGCommon.stringToInt(val.Split(':')[1]);
						m_historyPoints.Add(points);
						m_historyMulti.Add(multi);
						win= win + points*multi;
					}
					m_winSize = win*m_betCurrent;
					
					
					// The last pair becomes the current result and the reel targets.
					m_valueOnReelOut = points;
					m_valueOnReelIn = multi;
					m_currentMulti=multi;
					m_currentPoints = points;
				}
				Debug.LogWarning("GOTO SPIN!!!! m_attemptCurrent=" + m_historyPoints.Count.ToString() );
			}
			if ((m_historyPoints!=null) && (m_historyPoints.Count>0))
			{
				// The attempt number is the count of history pairs, or 1 when there is no history.
				m_attemptCurrent = m_historyPoints.Count;
			}
			else
			{
				m_attemptCurrent = 1;
			}
		}
		protected void sec2()
		{
			m_info.text = "2";
			m_slot.m_sounds.playHit();
			Invoke("sec1", 1.0f);
		}
		protected void sec1()
		{
			m_info.text = "1";
			m_slot.m_sounds.playHit();
			Invoke("callNextSpin", 1.0f);
		}
		public void clickSpin()
		{
			if (m_btnSpin != null) {
				m_btnSpin.gameObject.SetActive(false);
			}
			callNextSpin();
		}
		public void callNextSpin()
		{
			// Sends the offered actions string back as the chosen action, so "start" and
			// "continue" are echoed as they arrived.
			LGData spin = LGData.lgData("turn");
			spin.attrAddInt("place", 1);
			spin.attrAddStr("action", m_actions);
			LGES.LogWarning( "CALL NEXT SPIN!!!! tm_action=" + m_actions + " tm_attemptCurrent=" + m_attemptCurrent.ToString()  );
			eventSend(m_lgaSlot.eventTurnSend, spin);
		}
		protected void onBonusTurnOfferFirst(LGEvent e)
		{
			LGES.LogWarning("@@@@@ onBonusTurnOfferFirst @@@@@");
			// Unsubscribes before the id check, so a first offer for another bonus also ends this
			// handler's subscription.
			eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOfferFirst);
			m_bonus = e.m_data as LGData;
			if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_MULTI_ROULETTE)
			{
				return;
			}
			if ((m_bonus.attrStr("turn.actions") == "continue") || (m_bonus.attrStr("turn.actions") == "end")) 
			{
				if (m_bonus.isAttr("turn.history"))
				{
					LGES.LogWarning("history <history>" + m_bonus.attrStr("turn.history") + "</history>");
					string[] x = m_bonus.attrStr("turn.history").Split(',');
					
					m_historyPoints = new List<int>();
					m_historyMulti = new List<int>();
					int win=0;
					int points=0;
					int multi=0;
					for (int i = 0; i < x.Length; i++)
					{
						var val = x[i];
						LGES.LogWarning("val <history>" + LGCommon.stringToInt(val.Split(':')[0]).ToString() + "</history>");
						points = LGCommon.stringToInt(val.Split(':')[0]);
						multi = LGCommon.stringToInt(val.Split(':')[1]);
						m_historyPoints.Add(points);
						m_historyMulti.Add(multi);
						win= win + points*multi;
					}
					m_winSize = win*m_betCurrent;
					
					
					m_valueOnReelOut = points;
					m_valueOnReelIn = multi;
					m_currentMulti=multi;
					m_currentPoints = points;
				}
				// Spins straight to the last history result, restoring a resumed round's wheels
				// without sending a request.
				spin();
			}
			if (m_bonus.attrStr("turn.actions") == "end")
			{
				// Marking the end first keeps Update from sending the end a second time after this
				// spin stops.
				m_isGameEnd=true;
				sendEnd();
			}
		}
		protected void gameEnd()
		{
			m_isGameEnd=true;
			LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!!gameEnd!!!! m_isGameEnd="+ m_isGameEnd.ToString() + " m_isActionBet=" + m_isActionBet.ToString() );
			// The "slots_gusar" handle waits 4.5 s before finishing instead of 0.5 s.
			if ( m_model.handle() == "slots_gusar" ) {
				Invoke("gameEndAndEventSend", 4.5f);
			}
			else {
				Invoke("gameEndAndEventSend", 0.5f);
			}
		}
		protected void onTurnOffer(LGEvent e)
		{
			string actions = ( e.m_data as LGData ).attrStr("turn.actions");
			// The first offer whose actions contain "bet" marks the base game as ready and stops
			// further listening.
			if ((actions != null) && ( actions.IndexOf("bet") >= 0 )) {
				m_isActionBet = true;
				eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
				LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!!onTurnOffer!!!! m_isGameEnd="+ m_isGameEnd.ToString() + " m_isActionBet=" + m_isActionBet.ToString() );
			}
			if (m_isGameEnd && m_isActionBet) {
				// Finishes only once the game end is also known, whichever of the two arrives
				// last.
				Invoke( "gameEndAndEventSend", 1.0f );
			}
		}
		protected void sendEnd()
		{
			LGData spin = LGData.lgData("turn");
			spin.attrAddInt("place", 1);
			spin.attrAddStr("action", "end");
			Debug.LogWarning("send end");
			eventSend(m_lgaSlot.eventTurnSend, spin);
		}
		protected void gameEndAndEventSend() {
			// CancelInvoke removes every pending invoke on this object, so a second scheduled call
			// of this method from the other end path does not run.
			CancelInvoke();
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, m_winSize);
			m_slot.m_sounds.stopBonusLoop();
			m_slot.m_sounds.playBonusEnd(false);
			hide();
			
			if (m_bgBonus != null) {
				m_bgBonus.gameObject.SetActive(false);
			}
			eventSend("/event/slot/bonus/end", result);
		}
	}
}
