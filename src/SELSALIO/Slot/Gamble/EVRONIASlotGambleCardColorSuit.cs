/*
 * Runs a card gamble where the player guesses either a color or one of four suits, with each pick
 * button sending a deal turn through the slot's turn event. Turn offers and results arrive through
 * events subscribed in onCreate. Dealt cards are laid out in m_history, and m_cards_count points
 * at the next empty slot; each offer refills the row from its history string, and a loss draws the
 * losing card into that slot. Taking the win or losing leads to gambleExit, which reports m_id and
 * the last win on the gamble end event and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;
using System;

namespace SELSALIO.Slot.Gamble
{
	public class EVRONIASlotGambleCardColorSuit : EVRONIAObject, ILGVSlotGamble
	{
		public LGGameButton m_red; 
		public LGGameButton m_black;
		public LGGameButton m_piki;
		public LGGameButton m_trefi;
		public LGGameButton m_bubni;
		public LGGameButton m_chervi;
		public LGGameButton m_take; 
		protected string m_actions;
		protected string m_action;
		protected long m_lastWin;
		protected int m_id;

		/// <summary>
		/// Card number from the latest result, drawn into the next slot after a loss.
		/// </summary>
		protected int m_last_card;
		/// <summary>
		/// Number of filled history slots, and so the index of the slot flipped on the next pick;
		/// it has to stay below m_history.Length for that indexing.
		/// </summary>
		protected int m_cards_count;

		[SerializeField] protected Sprite[] m_cards;
		[SerializeField] protected EVRONIASlotCard[] m_history;
		[SerializeField] protected Text m_txt_bet;
		[SerializeField] protected Text m_txt_win;
		[SerializeField] protected Text m_txt_info;
		[SerializeField] protected Text m_txt_top1;
		[SerializeField] protected Text m_txt_top2;

		protected LGWSlot m_slot;
		private LGASlotTemplate m_lgaSlot;
		private LGData m_bonus;
		/// <summary>
		/// Game handle from the slot model, used to build localization keys such as
		/// slots.&lt;handle&gt;.gamble_choose.
		/// </summary>
		protected string m_handle;

        protected override void onCreate()
		{
			base.onCreate ();
			// Searches upward from this object, then from its parent and grandparent; the slot
			// must be found because the handle lookup right after dereferences it.
			if (m_slot == null)
				m_slot = this.transform.GetComponentInParent<LGWSlot>();
			if (m_slot == null)
				m_slot = this.transform.parent.GetComponentInParent<LGWSlot>();
			if (m_slot == null)
				m_slot = this.transform.parent.parent.GetComponentInParent<LGWSlot>();
			m_id = 2;
			m_lgaSlot = m_context as LGASlotTemplate;
			m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();
			eventSign ("/event/slot/bonus/turn/offer", onGambleTurnOffer);
			eventSign ("/event/slot/bonus/turn/make", onGambleTurnMake);
			// The top and info texts are optional and are set only when assigned.
			if(m_txt_top1 != null)
				m_txt_top1.text = this.localizable("slots."+ m_handle +".gamble_top_text1");
			if(m_txt_top2 != null)
				m_txt_top2.text = this.localizable("slots."+ m_handle +".gamble_top_text2");
			if(m_txt_info != null)
				m_txt_info.text = "";
			eventSign("/event/slot/bonus/gamble/init", onGambleInit);
        }

		protected override void onRetire()
		{
			eventUnsign ("/event/slot/bonus/turn/offer", onGambleTurnOffer);
			eventUnsign ("/event/slot/bonus/turn/make", onGambleTurnMake);
			eventUnsign ("/event/slot/bonus/gamble/init", onGambleInit);
			// Also cancels a pending delayed gambleExit.
			CancelInvoke (); 
			base.onRetire ();
		}

        protected void onGambleInit(LGEvent e)
        {
            int  id = (int)e.m_data;
            if (m_id == id)
                initGamble();
        }

        public void initGamble()
        {
			Debug.LogWarning("==INITGAMBLE= + m_actions=" + m_actions);
			// Resets the card counters and the win. All pick buttons are enabled when the actions
			// contain deal, and take only with exit.
			m_last_card = 0;
			m_cards_count = 0;
			m_lastWin = 0;
			if (m_actions != null && m_actions.Length > 1)
			{
				if (m_actions.IndexOf("deal") >= 0)
					buttonsEnable(true);
				else
					buttonsEnable(false);
				if (m_actions.IndexOf("exit") >= 0)
					m_take.enable(true);
				else
					m_take.enable(false);
			}
			else
			{
				buttonsEnable(false);
			}
			show();
			m_slot.m_sounds.playDoubleLoop(0.2f);
			// Each history card is reset by showing card 0 and then hiding it.
			for (int i = 0; i < m_history.Length; i++)
			{
				m_history [i].showCard (0);
				m_history [i].hideCard ();
			}
		}

		public void onRed()
		{
			buttonsEnable(false);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "color");
			turn.attrAddInt("suit", 3);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();
			// The card in the next empty slot flips face up at once, before the result arrives.
			m_history [m_cards_count].gameObject.SetActive(true);
			m_history [m_cards_count].flipToFace (true);
		}

		public void onBlack()
		{
			buttonsEnable(false);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "color");
			// Black sends color code 1, where red sends 3.
			turn.attrAddInt("suit", 1);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();
			m_history [m_cards_count].gameObject.SetActive(true);
			m_history [m_cards_count].flipToFace (true);
		}

		public void onPiki()
		{
			buttonsEnable(false);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "suit");
			// Suit deals use codes 1 to 4 in the order piki, trefi, bubni, chervi.
			turn.attrAddInt("suit", 1);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();
			m_history [m_cards_count].gameObject.SetActive(true);
			m_history [m_cards_count].flipToFace (true);
		}

		public void onTrefi()
		{
			buttonsEnable(false);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "suit");
			turn.attrAddInt("suit", 2);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();
			m_history [m_cards_count].gameObject.SetActive(true);
			m_history [m_cards_count].flipToFace (true);
		}

		public void onBubni()
		{
			buttonsEnable(false);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "suit");
			turn.attrAddInt("suit", 3);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();
			m_history [m_cards_count].gameObject.SetActive(true);
			m_history [m_cards_count].flipToFace (true);
		}

		public void onChervi()
		{
			buttonsEnable(false);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "deal");
			turn.attrAddStr("type", "suit");
			turn.attrAddInt("suit", 4);
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			m_slot.m_sounds.playDoubleClick();
			m_history [m_cards_count].gameObject.SetActive(true);
			m_history [m_cards_count].flipToFace (true);
		}

		/// <summary>
		/// Covers all six pick buttons plus take; callers that need take in a different state set
		/// it afterwards.
		/// </summary>
		public void buttonsEnable(bool status)
		{
			m_black.enable(status);
			m_red.enable(status);
			m_piki.enable(status);
			m_trefi.enable(status);
			m_bubni.enable(status);
			m_chervi.enable(status);
			m_take.enable(status);
		}

		public void onTake()
		{
			// The subscription comes before the exit turn is sent so that the reply calls
			// onTurnOffer, which closes without delay.
			eventSign ("/event/slot/turn/offer/end", onTurnOffer);
			LGData turn = LGData.lgData("turn");
			turn.attrAddInt("place",1);
			turn.attrAddStr("action", "exit");
			eventSend(m_lgaSlot.eventTurnSend, turn, 0);
			buttonsEnable(false);
			m_slot.m_sounds.playDoubleExit();
		}

		protected void onTurnOfferIfLose(LGEvent e)
		{
			// Armed after a loss; it unsubscribes itself and closes 3 s later.
			eventUnsign("/event/slot/turn/offer/end", onTurnOfferIfLose);
			Invoke("gambleExit", 3.0f);
		}

		protected void onTurnOffer(LGEvent e)
		{
			eventUnsign ("/event/slot/turn/offer/end", onTurnOffer);
			gambleExit ();
		}

		protected void onGambleTurnOffer(LGEvent e)
		{
			m_bonus = e.m_data as LGData;
			LGES.LogWarning("<turn_offer_bonus_step2>" + m_bonus.toString() + "</turn_offer_bonus_step2>");
			// Offers for other gamble types are ignored; the win label shows double the bet, so 25
			// shows 50.
			if (m_bonus.attrInt ("id") != VELDETOSlotModel.GAMBLE_TYPE_COLOR_SUIT)
				return;
			m_actions = m_bonus.attrStr("turn.actions");
			LGES.LogWarning("<turn_offer_m_actions_step3>" + m_actions + "</turn_offer_m_actions_step3>");
			int bet = m_bonus.attrInt ("turn.bet");
			if(m_txt_bet != null)
				m_txt_bet.text = VELDETOSlotUtil.points (bet, false);
			bet *= 2;
			if(m_txt_win != null)
				m_txt_win.text = VELDETOSlotUtil.points (bet, false);
			string history = m_bonus.attrStr ("turn.history");
			if (history != null)
			{
				// The history string is read back to front: "4,17,30" fills slot 0 with 30, slot 1
				// with 17 and slot 2 with 4, and m_cards_count becomes 3, so the next pick flips
				// slot 3.
				string[] arr = history.Split (',');
				List<int> cards = new List<int> ();
				for (int i = arr.Length - 1; i >= 0; i--) {
					cards.Add (LGCommon.stringToInt (arr [i]));
				}

				m_cards_count = 0;
				for (int i = 0; i < cards.Count; i++)
				{
					LGES.LogWarning("<table_item>" + arr[i] + " i="+i+"</table_item>");
					m_history [i].showCard(cards [i]);
					m_cards_count++;
				}
			}
			// The buttons appear after 0.5 s when exit is also allowed, at once with deal alone,
			// and not at all without deal.
			if (m_actions.IndexOf("deal") >= 0)
			{
				if (m_actions.IndexOf("exit") >= 0)
					Invoke("turnOfferShow", 0.5f);
				else
					turnOfferShow();
			}
		}

		/// <summary>
		/// Both branches enable every pick button and then set take by whether exit is allowed; the
		/// info text is localized from the game handle.
		/// </summary>
		private void turnOfferShow()
		{
			Debug.LogWarning("turnOfferShow");
			if (m_actions.IndexOf("exit") >= 0)
			{
				buttonsEnable(true);
				m_txt_info.text = this.localizable("slots."+ m_handle +".gamble_choose_or_take");
				m_take.enable(true);
			}
			else
			{
				m_txt_info.text = this.localizable("slots."+ m_handle +".gamble_choose");
				buttonsEnable(true);
				m_take.enable(false);
			}
		}

		protected void onGambleTurnMake(LGEvent e)
		{
			LGData turn = e.m_data as LGData;
			Debug.LogWarning("<turn_make_bonus>" +turn.toString() + "</turn_make_bonus>");
			if (turn.attrInt("id") != VELDETOSlotModel.GAMBLE_TYPE_COLOR_SUIT)
				return;
			m_action = turn.attrStr("turn.action");
			// Exit results return early because the subscription made in onTake handles closing.
			if (m_action == "exit")
				return;
			m_last_card = turn.attrInt("turn.card");
			int win = turn.attrInt("turn.win");
			m_lastWin = win;
			// On a loss the dealt card is drawn into the next slot and onTurnOfferIfLose is armed;
			// on a win the buttons stay locked and the card appears when the next offer refills
			// the history.
			if (win == 0)
			{
				m_slot.m_sounds.playDoubleLose();
				m_slot.m_sounds.stopDoubleLoop(false);
				if(m_txt_bet != null)
					m_txt_bet.text = "";
				if(m_txt_win != null)
					m_txt_win.text = "";
				m_txt_info.text = "";
				buttonsEnable(false);
				m_take.enable(false);
				eventSign ("/event/slot/turn/offer/end", onTurnOfferIfLose);
				m_history [m_cards_count].showCard (m_last_card);
			}
			else
			{
				buttonsEnable(false);
				float t = m_slot.m_sounds.playDoubleWin();
				m_slot.m_sounds.continueDoubleLoop(t);
			}
		}

		protected void gambleExit()
		{
			Debug.LogWarning("!!! gambleExit !!!");
			// Stops the loop sound, cancels pending invokes, reports m_id with the last win and
			// hides the panel; m_lastWin is reset in initGamble.
			m_slot.m_sounds.stopDoubleLoop(true);
			CancelInvoke();
			VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, m_lastWin, null);
			eventSend("/event/slot/gamble/end", result, 0);
			m_actions = null;
			hide();
		}
	}
}
