/*
 * Runs a red-or-black card gamble round, with two flows meeting in shared state. Events subscribed
 * in onCreate deliver turn offers and results, while the red, black and take buttons send turn
 * requests through the slot's turn event. onGambleTurnOffer stores the allowed actions and shows
 * the stake, and turnOfferShow enables the buttons those actions permit. onGambleTurnMake reveals
 * the dealt card, pushes its suit into the history row, then either plays win sounds or arms the
 * exit after a loss. gambleExit reports m_id and the last win on the gamble end event, and a timer
 * started in initGamble cycles an outline highlight across enabled buttons until CancelInvoke
 * stops it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Gamble
{
	public class EVRONIASlotGambleCardColorNovomatic : EVRONIAObject, ILGVSlotGamble
	{
		/// <summary>
		/// The suit index taken from a dealt card is cast to this enum and also indexes m_cards and
		/// m_suits, so both sprite arrays must follow this order; BACK is the face-down sprite used
		/// for history slots.
		/// </summary>
		public enum SUIT { PIKI, TREFI, BUBNI, CHERVI, BACK };

		public LGGameButton m_red; 
		public LGGameButton m_black;
		public LGGameButton m_take; 
		/// <summary>
		/// Action list text from the last matching turn offer, searched with IndexOf for "deal" and
		/// "exit"; it is null before the first offer and after gambleExit.
		/// </summary>
		protected string m_actions;
		protected string m_action;
		/// <summary>
		/// Win from the latest dealt card: zero marks a loss, nextStep checks it before replaying
		/// the card animation, and gambleExit reports it.
		/// </summary>
		protected long m_lastWin;
		/// <summary>
		/// Set to 2 in onCreate; init events carrying another id are ignored, and the result event
		/// carries this id back.
		/// </summary>
		protected int m_id;
		protected int m_suit_now;

		private SUIT m_suit;

		[SerializeField] protected Sprite[] m_cards;
		[SerializeField] protected Sprite[] m_suits;
		[SerializeField] protected Image[] m_history;
		[SerializeField] protected Image m_card;
		[SerializeField] protected Animator m_animator;
		[SerializeField] protected Text m_txt_bet;
		[SerializeField] protected Text m_txt_win;
		[SerializeField] protected Text m_txt_info;
		[SerializeField] protected List<LGGameButton> m_buttons;
		[SerializeField] protected Image m_black_big;
		[SerializeField] protected Image m_red_big;

		private LGWSlot m_slot;
		private LGASlotTemplate m_lgaSlot;
		private LGData m_bonus;
		/// <summary>
		/// Set by onRed and onBlack; it picks the animation onTake replays and the suit code given
		/// to the two special card values in onGambleTurnMake.
		/// </summary>
		private bool m_isTurnBlack;

		protected void boxEnable(bool e = true)
		{
			for (int i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].enable(e);
				m_buttons[i].m_image.color = Color.white;
			}
		}
		  
		/// <summary>
		/// Runs every 0.3 s from the timer started in initGamble and moves the outline highlight to
		/// the next enabled button, wrapping to the front of the list.
		/// </summary>
		protected void flash()
		{
			if (!isShow())
				return;
			int li, ln;
			// While the pointer is over a button, every other outline is cleared and the cycle
			// pauses on that button.
			for (int i = 0; i < m_buttons.Count; i++) {
				LGGameButton button = m_buttons [i];
				if (button.isPointerEnter ()) {
					for (int j = 0; j < m_buttons.Count; j++) {
						button = m_buttons [j];
						if (j != i)
							button.GetComponent<Outline> ().enabled = false;
					}
					return;
				}
			}

			// Finds the lit enabled button and turns it off; if none is lit, li stays 0, so the
			// forward search starts at index 1.
			li = 0; ln = -1;
			for (int i = 0; i < m_buttons.Count; i++) {
				LGGameButton b = m_buttons [i];
				if (b.isEnable () && b.GetComponent<Outline> ().enabled) {
					b.GetComponent<Outline> ().enabled = false;
					li = i;
					break;
				}
			}
			for (int i = li + 1; i < m_buttons.Count; i++) {
				if (m_buttons [i].isEnable ()) {
					ln = i;
					break;
				}
			}
			// Wrap-around case: with four buttons and button 3 lit, the forward search finds
			// nothing and the scan restarts from index 0.
			if (ln == -1) {
				for (int i = 0; i < li; i++) {
					if (m_buttons [i].isEnable ()) {
						ln = i;
						break;
					}
				}
			}
			// ln stays -1 when no other enabled button is found, and then no outline is switched
			// on this tick.
			if (ln >= 0) {
				for (int i = 0; i < m_buttons.Count; i++) {
					if (i != ln) {
						m_buttons [i].GetComponent<Outline> ().enabled = false;
					}
				}
				m_buttons [ln].GetComponent<Outline> ().enabled = true;
			}
		}

        protected override void onCreate()
		{
			base.onCreate ();
			// Searches upward from this object, then from its parent and grandparent if the result
			// is still null; m_slot supplies the sounds used throughout.
			if (m_slot == null)
				m_slot = this.transform.GetComponentInParent<LGWSlot>();
			if (m_slot == null)
				m_slot = this.transform.parent.GetComponentInParent<LGWSlot>();
			if (m_slot == null)
				m_slot = this.transform.parent.parent.GetComponentInParent<LGWSlot>();
			m_id = 2;
			m_lgaSlot = m_context as LGASlotTemplate;
			eventSign ("/event/slot/bonus/turn/offer", onGambleTurnOffer);
			eventSign ("/event/slot/bonus/turn/make", onGambleTurnMake);
			Debug.LogWarning("EVRONIASlotGambleCardColorNovomatic onCreate");
			// This runs before the init subscription, so the panel is shown silently at creation
			// and its flash timer starts.
			initGamble(false);
            eventSign("/event/slot/bonus/gamble/init", onGambleInit);
        }

		protected override void onRetire()
		{
			eventUnsign ("/event/slot/bonus/turn/offer", onGambleTurnOffer);
			eventUnsign ("/event/slot/bonus/turn/make", onGambleTurnMake);
			eventUnsign ("/event/slot/bonus/gamble/init", onGambleInit);
			// Stops the flash timer and any pending nextStep or gambleExit so that none of them
			// fires after retire.
			CancelInvoke (); 
			base.onRetire ();
		}

        protected void onGambleInit(LGEvent e)
        {
            int  id = (int)e.m_data;
            if (m_id == id)
                initGamble(true);
        }

        /// <summary>
        /// Enables red and black only if the stored actions contain deal, and take only if they
        /// contain exit; with no actions stored, all buttons are disabled. It then hides the
        /// highlights and card and resets every history slot to the back sprite.
        /// </summary>
        public void initGamble(bool isSoundOn)
        {
			// Each call starts another repeating flash; gambleExit and onRetire cancel it through
			// CancelInvoke.
			InvokeRepeating("flash", 0.3f, 0.3f);
			Debug.LogWarning("EVRONIASlotGambleCardColorNovomatic initGamble isSoundOn="  + isSoundOn + " m_actions=" + m_actions);
			if (m_actions != null && m_actions.Length > 1)
			{
				if (m_actions.IndexOf("deal") >= 0)
				{
					m_black.enable(true);
					m_red.enable(true);
				}
				else
				{
					m_black.enable(false);
					m_red.enable(false);
				}
				if (m_actions.IndexOf("exit") >= 0)
					m_take.enable(true);
				else
					m_take.enable(false);
			}
			else
			{
				buttonsEnable(false);
			}
			m_black_big.gameObject.SetActive(false);
			m_red_big.gameObject.SetActive(false);
			show();
            if(isSoundOn)
			    m_slot.m_sounds.playDoubleLoop(0.5f);
            m_card.gameObject.SetActive(false);
			for (int i = 0; i < m_history.Length; i++)
				m_history[i].sprite = m_suits[(int)SUIT.BACK];
			m_animator.Play ("card_color", -1, 0.0f);
		}

		public void onRed()
		{
			// Records the pick, locks the buttons and sends a color deal with suit code 3; the
			// reveal arrives later in onGambleTurnMake, and nextStep clears the highlight after 2
			// s.
			m_isTurnBlack = false;
			buttonsEnable(false);
			m_red_big.gameObject.SetActive(true);
			m_animator.Play ("red", -1, 0.0f);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "color");
			turn.attrAddInt("suit", 3);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();

			Invoke("nextStep", 2.0f);
		}

		public void onBlack()
		{
			m_isTurnBlack = true;
			buttonsEnable(false);
			m_black_big.gameObject.SetActive(true);
			m_animator.Play ("black", -1, 0.0f);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "color");
			// Black sends suit code 1, where red sends 3.
			turn.attrAddInt("suit", 1);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();

			Invoke("nextStep", 2.0f);
		}

		/// <summary>
		/// Runs 2 s after a pick and replays card_color only when the stored win is positive, using
		/// the value onGambleTurnMake left if the result has already arrived.
		/// </summary>
		protected void nextStep()
		{
			m_card.gameObject.SetActive(false);
			if(m_lastWin > 0)
				m_animator.Play("card_color", -1,0.0f);
			m_black_big.gameObject.SetActive(false);
			m_red_big.gameObject.SetActive(false);
		}

		public void buttonsEnable(bool status)
		{
			m_black.enable(status);
			m_red.enable(status);
			m_take.enable(status);
		}

		public void onTake()
		{
			Debug.LogWarning("onTake");
			if (m_isTurnBlack)
				m_animator.Play("black", -1, 0.0f);
			else
				m_animator.Play("red", -1, 0.0f);
			// The subscription comes before the exit turn is sent so that the reply reaches
			// onTurnOffer, which closes the gamble 0.5 s later.
			eventSign ("/event/slot/turn/offer/end", onTurnOffer);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place", 1);
			turn.attrAddStr("action", "exit");
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			buttonsEnable(false);
		}

		protected void onTurnOfferIfLose(LGEvent e)
		{
			// Armed only after a loss; it unsubscribes itself so the exit is scheduled once, 2.5 s
			// after the offer ends.
			eventUnsign("/event/slot/turn/offer/end", onTurnOfferIfLose);
			Invoke("gambleExit", 2.5f);
		}

		protected void onTurnOffer(LGEvent e)
		{
			eventUnsign ("/event/slot/turn/offer/end", onTurnOffer);
			Invoke ("gambleExit", 0.5f);
		}

		protected void onGambleTurnOffer(LGEvent e)
		{
			m_bonus = e.m_data as LGData;
			LGES.LogWarning("<turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
			// Offers for other gamble types are ignored. The win label shows twice the bet, so a
			// bet of 50 shows 100.
			if (m_bonus.attrInt ("id") != VELDETOSlotModel.GAMBLE_TYPE_COLOR_SUIT)
				return;
			m_actions = m_bonus.attrStr("turn.actions");
			int bet = m_bonus.attrInt ("turn.bet");
			m_txt_bet.text = VELDETOSlotUtil.points (bet, false);
			bet *= 2;
			m_txt_win.text = VELDETOSlotUtil.points(bet, false);
			// With deal and exit both allowed, the buttons appear after 0.5 s; with deal alone
			// they appear at once; without deal nothing is enabled here.
			if (m_actions.IndexOf("deal") >= 0)
			{
				if (m_actions.IndexOf("exit") >= 0)
					Invoke("turnOfferShow", 0.5f);
				else
					turnOfferShow();
			}
		}

		private void turnOfferShow()
		{
			Debug.LogWarning("turnOfferShow m_actions=" + m_actions);
			if (m_actions.IndexOf("exit") >= 0)
			{
				buttonsEnable(true);
				m_txt_info.text = "Choose RED or BLACK or TAKE WIN";
			}
			else
			{
				m_txt_info.text = "Guess the color of ace. RED or BLACK?";
				m_black.enable(true);
				m_red.enable(true);
				m_take.enable(false);
			}
		}

		protected void onGambleTurnMake(LGEvent e)
		{
			LGData turn = e.m_data as LGData;
			LGES.Log("<turn_make_bonus>" + turn.toString() + "</turn_make_bonus>", false);
			if (turn.attrInt("id") != VELDETOSlotModel.GAMBLE_TYPE_COLOR_SUIT)
				return;
			m_action = turn.attrStr("turn.action");
			// Exit results return early because closing is driven by the offer-end subscription
			// made in onTake.
			if (m_action == "exit")
				return;
			// card is a float, so the division keeps its fraction: card 14 gives about 1.08,
			// ceiling 2, minus 1 gives index 1 (TREFI), and card 13 gives index 0. Values 53 and
			// 54 take code 3 after a black pick and 1 otherwise, which is index 2 or 0.
			float card = turn.attrInt("turn.card");
			int suit = Mathf.CeilToInt (card/13);
			if (card == 13*4 + 1 || card == 13 * 4 + 2)
				suit = m_isTurnBlack ? 3 : 1;
			suit--;

			int win = turn.attrInt("turn.win");
			m_suit = (SUIT)(suit);
			m_card.gameObject.SetActive(true);
			m_card.sprite = m_cards[(int)m_suit];
			m_suit_now = (int)m_suit;
			drawHistory();

			m_lastWin = win;

			// On a loss the labels clear and onTurnOfferIfLose is armed for the next offer-end
			// event; on a win the buttons stay locked until the next offer re-enables them through
			// turnOfferShow.
			if (win == 0)
			{
				m_slot.m_sounds.playDoubleLose();
				m_slot.m_sounds.stopDoubleLoop(false);
				m_txt_bet.text = "";
				m_txt_win.text = "";
				m_txt_info.text = "";
				buttonsEnable(false);
				eventSign ("/event/slot/turn/offer/end", onTurnOfferIfLose);
			}
			else
			{
				buttonsEnable(false);
				float t = m_slot.m_sounds.playDoubleWin();
				m_slot.m_sounds.continueDoubleLoop(t);
			}
		}

		protected void drawHistory()
		{
			// Shifts history sprites one slot right, dropping the last one, then puts the new suit
			// in slot 0; this needs at least one history image.
			for (int i = m_history.Length - 1; i >= 1; i--)
			{
				m_history[i].sprite = m_history[i - 1].sprite;
			}
			m_history [0].sprite = m_suits [m_suit_now];
		}

		/// <summary>
		/// Cancels every pending Invoke, including the flash timer, and reports m_id and the last
		/// win. Clearing the actions makes a later initGamble disable all buttons until an offer
		/// arrives.
		/// </summary>
		protected void gambleExit()
		{
			m_slot.m_sounds.stopDoubleLoop(true);
			CancelInvoke();
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, m_lastWin, null);
			eventSend("/event/slot/gamble/end", result, 0);
			m_actions = null;
			m_lastWin = 0;
			hide();
		}
	}
}
