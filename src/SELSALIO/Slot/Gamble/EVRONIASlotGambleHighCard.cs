/*
 * Runs the high-card double-up game. A matching init event shows the table with face-down cards at
 * step 1. A select offer deals the cards and enables the card buttons, selectCard sends the chosen
 * position, and the make reply reveals all cards and sets the win. A deal offer brings up the
 * continue panel: continueGame asks for a new deal, and exitGame ends the game through the server,
 * while a zero win ends it locally after three seconds. Both endings report the last win and hide
 * the table, while flash cycles an outline over the enabled cards.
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
    public class EVRONIASlotGambleHighCard : EVRONIAObject, ILGVSlotGamble
    {
        /// <summary>
        /// Amount reported when the game ends: the offered bet on a deal offer, then the win from
        /// each reveal.
        /// </summary>
        private int m_lastWin;
        /// <summary>
        /// 1-based position of the chosen card; m_buttons[m_pos - 2] and m_cards[m_pos - 1] assume
        /// the first card has no button, so button k belongs to card k + 1.
        /// </summary>
        private int m_pos = 0;
        private int m_step = 0;
        private string m_actions;
        private string m_action;
        private LGASlotTemplate m_lgaSlot;
        private LGData m_bonus;
        private LGWSlot m_slot;
        [SerializeField]
        protected Image m_bgGamble;
        [SerializeField]
        protected EVRONIASlotCard[] m_cards;
        [SerializeField]
        protected Text m_txtBet;
        [SerializeField]
        protected Text m_txtWin;
        [SerializeField]
        protected Text m_txtStep;
        [SerializeField]
        protected Text m_txtInfo;
        [SerializeField]
        protected GameObject m_panelContinue;
        [SerializeField]
        protected LGGameButton m_btnYes;
        [SerializeField]
        protected LGGameButton m_btnNo;
        [SerializeField]
        protected Text m_txtContinue;
        /// <summary>
        /// Buttons of the cards that have one, in card order; a card without a button is skipped,
        /// which shifts the later indexes.
        /// </summary>
        protected List<LGGameButton> m_buttons;
        private int m_id;
        protected override void onCreate()
        {
            base.onCreate();
            // Looks for the slot from this object up, then from the parent and the grandparent up.
            if (m_slot == null)
            {
                m_slot = transform.GetComponentInParent<LGWSlot>();
            }
            if (m_slot == null)
            {
                m_slot = transform.parent.GetComponentInParent<LGWSlot>();
            }
            if (m_slot == null)
            {
                m_slot = transform.parent.parent.GetComponentInParent<LGWSlot>();
            }
            m_lgaSlot = m_context as LGASlotTemplate;
            eventSign("/event/slot/bonus/turn/offer", onGambleTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onGambleTurnMake);
            if (m_bgGamble != null)
            {
                m_bgGamble.gameObject.SetActive(false);
            }
            m_buttons = new List<LGGameButton>();
            for (int i = 0; i < m_cards.Length; i++)
            {
                LGGameButton button = m_cards[i].GetComponent<LGGameButton>();
                if (button != null)
                {
                    m_buttons.Add(button);
                }
            }
            m_id = VELDETOSlotModel.GAMBLE_TYPE_HIGH_CARD;
            if (m_txtStep != null)
            {
                m_txtStep.text = "";
            }
            if (m_txtInfo != null)
            {
                m_txtInfo.text = localizable("slots.double_high_card");
            }
            if (m_txtContinue != null)
            {
                m_txtContinue.text = localizable("slots.double_continue");
            }
            // flash runs every 0.4 seconds for as long as the object lives and returns at once
            // while the game is hidden; CancelInvoke in onRetire stops it.
            InvokeRepeating("flash", 0.4f, 0.4f);
            eventSign("/event/slot/bonus/gamble/init", onGambleInit);
        }
        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onGambleTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onGambleTurnMake);
            eventUnsign("/event/slot/bonus/gamble/init", onGambleInit);
            CancelInvoke();
            base.onRetire();
        }
        protected void onGambleInit(LGEvent e)
        {
            int id = (int)e.m_data;
            if (m_id != id)
            {
                return;
            }
            initGamble();
        }
        /// <summary>
        /// Resets the table to face-down, disabled cards and step 1; cards are dealt only when a
        /// select offer arrives.
        /// </summary>
        public void initGamble()
        {
            if (m_bgGamble != null)
            {
                m_bgGamble.gameObject.SetActive(true);
            }
            show();
            showCards(null);
            btnEnable(false);
            m_panelContinue.SetActive(false);
            m_step = 1;
            if (m_txtStep != null)
            {
                m_txtStep.text = m_step.ToString();
            }
            m_slot.m_sounds.playDoubleLoop();
        }
        protected void flash()
        {
            if (!isShow())
            {
                return;
            }
            // While the pointer is over a card, only that card keeps its outline and the cycle
            // pauses.
            for (int i = 0; i < m_buttons.Count; i++)
            {
                LGGameButton cardButton = m_buttons[i];
                if (cardButton.isPointerEnter())
                {
                    // Other button outline disable
                    for (int j = 0; j < m_buttons.Count; j++)
                    {
                        cardButton = m_buttons[j];
                        if (j != i)
                        {
                            cardButton.GetComponent<Outline>().enabled = false;
                        }
                    }
                    return;
                }
            }

            // Clears the outline of the enabled card that is lit now and moves it to the next
            // enabled card, wrapping to the start; with four enabled buttons and button 1 lit,
            // button 2 is lit next.
            int pos = 0;
            int posEnable = -1;
            for (int i = 0; i < m_buttons.Count; i++)
            {
                LGGameButton cardButton = m_buttons[i];
                if (cardButton.isEnable())
                {
                    if (cardButton.GetComponent<Outline>().enabled)
                    {
                        cardButton.GetComponent<Outline>().enabled = false;
                        pos = i;
                        break;
                    }
                }
            }

            // If no outline was lit, pos stays 0, so the search starts at button 1 and button 0 is
            // not chosen on that tick.
            for (int i = pos + 1; i < m_buttons.Count; i++)
            {
                if (m_buttons[i].isEnable())
                {
                    posEnable = i;
                    break;
                }
            }
            if (posEnable == -1)
            {
                for (int i = 0; i < pos; i++)
                {
                    if (m_buttons[i].isEnable())
                    {
                        posEnable = i;
                        break;
                    }
                }
            }

            // If no card is enabled, posEnable stays -1 and the outlines are left as they are.
            if (posEnable >= 0)
            {
                for (int i = 0; i < m_buttons.Count; i++)
                {
                    if (i != posEnable)
                    {
                        m_buttons[i].GetComponent<Outline>().enabled = false;
                    }
                }
                m_buttons[posEnable].GetComponent<Outline>().enabled = true;
            }
        }
        protected void onGambleTurnOffer(LGEvent e)
        {
            m_bonus = e.m_data as LGData;
            if (m_bonus.attrInt("id") != VELDETOSlotModel.GAMBLE_TYPE_HIGH_CARD)
            {
                return;
            }
            LGES.LogWarning("EVRONIASlotGambleHighCard <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
            m_actions = m_bonus.attrStr("turn.actions");

            // The win field shows double the bet, so a bet of 50 shows the points for 100.
            int bet = m_bonus.attrInt("turn.bet");
            m_txtBet.text = VELDETOSlotUtil.points(bet);
            bet *= 2;
            m_txtWin.text = VELDETOSlotUtil.points(bet);
            // select must match exactly, while deal only has to appear somewhere in the actions
            // string.
            if (m_actions == "select")
            {
                string[] cards = m_bonus.attrStr("turn.cards").Split(',');
                showCards(cards);
                btnEnable(true);
            }
            if (m_actions.Contains("deal"))
            {
                btnEnable(false);
                // Relights the card picked before the deal offer; at the start m_pos is 0 and
                // nothing is lit.
                if (m_pos >= 2)
                {
                    m_buttons[m_pos - 2].GetComponent<Outline>().enabled = true;
                }
                m_lastWin = m_bonus.attrInt("turn.bet");
                // showWinContinue is called by name through Invoke.
                Invoke("showWinContinue", 2.0f);
            }
        }
        protected void btnEnable(bool e)
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].setTint(false);
                m_buttons[i].enable(e);
            }
        }
        /// <summary>
        /// With no list, every card goes to face 0 with its outline off; otherwise card i shows the
        /// value parsed from entry i, so the list must not be longer than m_cards.
        /// </summary>
        protected void showCards(string[] cards=null)
        {
            if (cards == null)
            {
                for (int i = 0; i < m_cards.Length; i++)
                {
                    EVRONIASlotCard imageCard = m_cards[i];
                    imageCard.showCard(0);
                    Outline outline = imageCard.GetComponent<Outline>();
                    if (outline != null)
                    {
                        outline.enabled = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    int pos = LGCommon.stringToInt(cards[i]);
                    m_cards[i].showCard(pos);
                }
            }
        }
        protected void showCardsWithFlip(string[] cards,int posWithoutFlip)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                int nCard = LGCommon.stringToInt(cards[i]);
                EVRONIASlotCard card = m_cards[i];
                // A card whose m_id is 0 is flipped with flipToFace(false), except the player's
                // card at the 1-based posWithoutFlip, which selectCard has already flipped.
                if (card.m_id == 0)
                {
                    if (i+1 != posWithoutFlip)
                    {
                        card.flipToFace(false);
                    }
                }
                card.showCard(nCard);
            }
        }
        protected void showWinContinue()
        {
            m_panelContinue.SetActive(true);
            m_btnYes.enable(true);
            m_btnNo.enable(true);
        }
        public void selectCard(int pos)
        {
            // Disables all cards, lights the chosen one, sends select with the position, then
            // flips that card; for pos 3 this lights button 1 and flips card 2.
            m_pos = pos;
            btnEnable(false);
            m_buttons[m_pos - 2].GetComponent<Outline>().enabled = true;
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "select");
            data.attrAddInt("pos", pos);
            eventSend(m_lgaSlot.eventTurnSend, data, 0);
            m_cards[m_pos - 1].flipToFace();
        }
        public void continueGame()
        {
            m_panelContinue.SetActive(false);
            // Cards are reset face down before the deal request; the step counter rises only when
            // a deal make event comes back.
            showCards(null);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "deal");
            eventSend(m_lgaSlot.eventTurnSend, data, 0);
            m_slot.m_sounds.playDoubleContinue();
        }
        public void exitGame()
        {
            // The reply handler is registered before exit is sent and removed in onTurnOffer,
            // which reports m_lastWin.
            eventSign("/event/slot/turn/offer/end", onTurnOffer);
            m_panelContinue.SetActive(false);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "exit");
            eventSend(m_lgaSlot.eventTurnSend, data, 0);
            m_slot.m_sounds.playDoubleExit();
        }
        /// <summary>
        /// Ends a lost game without a server round trip, reporting m_lastWin, which is 0 on this
        /// path.
        /// </summary>
        protected void endGame()
        {
            VELDETOSlotBonusOrGambleResult bonus = new(VELDETOSlotModel.GAMBLE_TYPE_HIGH_CARD, m_lastWin);
            eventSend("/event/slot/gamble/end", bonus);
            m_slot.m_sounds.stopDoubleLoop();
            if (m_bgGamble != null)
            {
                m_bgGamble.gameObject.SetActive(false);
            }
            hide();
        }
        protected void onTurnOffer(LGEvent e)
        {
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            VELDETOSlotBonusOrGambleResult bonus = new(VELDETOSlotModel.GAMBLE_TYPE_HIGH_CARD, m_lastWin);
            eventSend("/event/slot/gamble/end", bonus);
            m_slot.m_sounds.stopDoubleLoop();
            if (m_bgGamble != null)
            {
                m_bgGamble.gameObject.SetActive(false);
            }
            hide();
        }
        protected void onGambleTurnMake(LGEvent e)
        {
            LGData bonus = e.m_data as LGData;
            // Logged before the id check, so make events of every type are logged here.
            LGES.LogWarning("<turn_make_bonus>" + bonus.toString() + "</turn_make_bonus>");
            if(bonus.attrInt("id") != VELDETOSlotModel.GAMBLE_TYPE_HIGH_CARD)
            {
                return;
            }
            // A make event with turn.pos is a card reveal, and its turn.win becomes the amount to
            // report.
            if (bonus.isAttr("turn.pos"))
            {
                m_pos = bonus.attrInt("turn.pos");
                string[] cards = bonus.attrStr("turn.cards").Split(',');
                showCardsWithFlip(cards, m_pos);
                m_lastWin = bonus.attrInt("turn.win"); ;
                // A nonzero win only plays a sound; the game then goes on through the server's
                // next offer.
                if (m_lastWin == 0)
                {
                    m_txtBet.text = "";
                    m_txtWin.text = "";
                    Invoke("endGame", 3.0f);
                    m_slot.m_sounds.playDoubleLose();
                }
                else
                {
                    m_slot.m_sounds.playDoubleWin();
                }
            }
            // Each deal make event advances the step shown, which initGamble set to 1.
            if (bonus.isAttr("turn.action")&& bonus.attrStr("turn.action") == "deal")
            {
                m_step++;
                if (m_txtStep != null)
                {
                    m_txtStep.text = m_step.ToString();
                }
            }
        }
    }
}
