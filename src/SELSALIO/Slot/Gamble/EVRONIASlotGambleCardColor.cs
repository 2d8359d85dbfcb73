/*
 * Runs a red-or-black card gamble inside a slot. onGambleTurnOffer stores the offered actions and
 * bet and enables the RED, BLACK and TAKE buttons. onRed, onBlack and onTake send a turn request
 * through the slot context's eventTurnSend. onGambleTurnMake then shows the dealt card and records
 * the win, and nextStep, called two seconds after a pick, moves that card into the history row. A
 * zero win or a take subscribes a one-shot listener for the offer-end event, which schedules
 * gambleExit to report m_lastWin and hide the panel; m_actions and m_lastWin carry state between
 * these handlers.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Slot.Gamble
{
    public class EVRONIASlotGambleCardColor : EVRONIAObject, ILGVSlotGamble
    {

        /// <summary>
        /// Values double as indices into m_cards; onGambleTurnMake casts a 0 to 3 result to this
        /// type, and BACK (4) is the face-down sprite used to reset the history.
        /// </summary>
        public enum SUIT { PIKI = 0, TREFI = 1, BUBNI = 2, CHERVI = 3, BACK = 4 };

        public LGGameButton m_red;
        public LGGameButton m_black;
        public LGGameButton m_take;
        [SerializeField]
        protected Sprite[] m_cards;
        [SerializeField]
        protected Image[] m_history;
        [SerializeField]
        protected Image m_card;
        [SerializeField]
        protected Animator m_animator;
        [SerializeField]
        protected Text m_txt_bet;
        [SerializeField]
        protected Text m_txt_win;
        [SerializeField]
        protected Text m_txt_info;

        /// <summary>
        /// Action list from the latest offer, searched for the substrings "deal" and "exit"; null
        /// or a single character disables all buttons in initGamble.
        /// </summary>
        protected string m_actions;
        protected string m_action;
        /// <summary>
        /// Win from the last turn-make event; nextStep plays "anim" only when it is positive, and
        /// gambleExit reports it and then zeroes it.
        /// </summary>
        protected long m_lastWin;
        /// <summary>
        /// Fixed at 2 in onCreate; onGambleInit reacts only to that id, and gambleExit sends it
        /// back in the result.
        /// </summary>
        protected int m_id;

        protected LGWSlot m_slot;

        SUIT m_suit;

        private LGASlotTemplate m_lgaSlot;

        private LGData m_bonus;

        /// <summary>
        /// Set by the last colour button; it picks the animator trigger in onTake and the suit
        /// shown for cards 53 and 54.
        /// </summary>
        private bool m_isTurnBlack = false;

        protected override void onCreate()
        {
            base.onCreate();

            // Searches from this object upward, then from the parent and the grandparent, stopping
            // at the first hit.
            if (m_slot == null)
                m_slot = GetComponentInParent<LGWSlot>();
            if (m_slot == null)
                m_slot = transform.parent.GetComponentInParent<LGWSlot>();
            if (m_slot == null)
                m_slot = transform.parent.parent.GetComponentInParent<LGWSlot>();

            m_id = 2;

            m_lgaSlot = m_context as LGASlotTemplate;

            eventSign("/event/slot/bonus/turn/offer", onGambleTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onGambleTurnMake);

            // Runs while m_actions is still null, so all three buttons start disabled and no loop
            // sound plays.
            initGamble(false);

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
            // The event data must be a boxed int; any other id belongs to another gamble and is
            // ignored.
            int id = (int)e.m_data;
            if (m_id == id)
            {
                initGamble(true);
            }
        }

        public void initGamble(bool isSoundOn)
        {
            // For example, "deal,exit" enables all three buttons, "deal" only the colour buttons
            // and "exit" only TAKE.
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
                {
                    m_take.enable(true);
                }
                else
                {
                    m_take.enable(false);
                }
            }
            else
            {
                buttonsEnable(false);
            }
            
            show();
            if (isSoundOn)
            {
                m_slot.m_sounds.playDoubleLoop();
            }
            
            // Hides the dealt card and turns every history slot face down, so a new round starts
            // blank.
            m_card.gameObject.SetActive(false);
            for (int i = 0; i < m_history.Length; i++)
            {
                m_history[i].sprite = m_cards[4];
            }

            m_animator.SetTrigger("red");
            m_animator.SetTrigger("black");
        }

        public void onRed()
        {
            m_isTurnBlack = false;
            buttonsEnable(false);

            m_animator.SetTrigger("red");

            // Turn request: place 1 and a deal of type color with suit 3; onBlack sends the same
            // request with suit 1.
            LGData d = LGData.lgData("turn");

            d.attrAddInt("place", 1);
            d.attrAddStr("action", "deal");
            d.attrAddStr("type", "color");
            d.attrAddInt("suit", 3);

            eventSend(m_lgaSlot.eventTurnSend, d);

            m_slot.m_sounds.playDoubleClick();

            // Gives the turn-make reply time to set m_card before nextStep copies it into the
            // history.
            Invoke("nextStep", 2.0f);
        }
        public void onBlack()
        {
            m_isTurnBlack = true;
            buttonsEnable(false);

            m_animator.SetTrigger("black");

            LGData d = LGData.lgData("turn");

            d.attrAddInt("place", 1);
            d.attrAddStr("action", "deal");
            d.attrAddStr("type", "color");
            d.attrAddInt("suit", 1);

            eventSend(m_lgaSlot.eventTurnSend, d);

            m_slot.m_sounds.playDoubleClick();

            Invoke("nextStep", 2.0f);
        }

        protected void nextStep()
        {
            
            m_card.gameObject.SetActive(false);
            // Shifts from the end so each sprite is copied before it is overwritten; with three
            // slots, slot 2 takes slot 1, slot 1 takes slot 0, then slot 0 takes the new card.
            for (int i=m_history.Length-1; i>=1; i--)
            {
                m_history[i].sprite = m_history[i-1].sprite;
            }
            m_history[0].sprite = m_card.sprite;
            if (m_lastWin > 0)
            {
                m_animator.SetTrigger("anim");
            }
        }

        public void buttonsEnable(bool status)
        {
            m_black.enable(status);
            m_red.enable(status);
            m_take.enable(status);
        }

        public void onTake()
        {
            if (m_isTurnBlack)
            {
                m_animator.SetTrigger("black");
            }
            else
            {
                m_animator.SetTrigger("red");
            }
            
            // Subscribed before the exit request is sent, so the offer-end event that follows
            // schedules gambleExit after half a second.
            eventSign("/event/slot/turn/offer/end", onTurnOffer);

            LGData d = LGData.lgData("turn");
            d.attrAddInt("place", 1);
            d.attrAddStr("action", "exit");

            eventSend(m_lgaSlot.eventTurnSend, d);

            buttonsEnable(false);
        }

        protected void onTurnOfferIfLose(LGEvent e)
        {
            // Unsubscribes itself so it fires once per loss; the longer delay leaves the losing
            // card and sound on screen.
            eventUnsign("/event/slot/turn/offer/end", onTurnOfferIfLose);
            Invoke("gambleExit", 2.5f);
        }

        protected void onTurnOffer(LGEvent e)
        {
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            Invoke("gambleExit", 0.5f);
        }

        protected void onGambleTurnOffer(LGEvent e)
        {
            m_bonus = e.m_data as LGData;
            // Offers for other gamble types are ignored and leave m_actions unchanged.
            if (m_bonus.attrInt("id") != VELDETOSlotModel.GAMBLE_TYPE_COLOR_SUIT)
            {
                return;
            }
            m_actions = m_bonus.attrStr("turn.actions");
            int bet = m_bonus.attrInt("turn.bet");
            m_txt_bet.text = VELDETOSlotUtil.points(bet, false);
            // The win line shows double the stake; a bet of 50 shows 50 and 100.
            bet *= 2;
            m_txt_win.text = VELDETOSlotUtil.points(bet, false);

            // With both deal and exit, the buttons appear after half a second; with deal only, at
            // once; without deal, no buttons are enabled here.
            if (m_actions.IndexOf("deal") >= 0)
            {
                if (m_actions.IndexOf("exit") >= 0)
                {
                    Invoke("turnOfferShow", 0.5f);
                }
                else
                {
                    turnOfferShow();
                }
            }
            
        }

        private void turnOfferShow()
        {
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
            LGData d = e.m_data as LGData;
            LGES.Log("<turn_make_bonus>" + d.toString() + "</turn_make_bonus>");
            if (d.attrInt("id") != VELDETOSlotModel.GAMBLE_TYPE_COLOR_SUIT)
            {
                return;
            }
            m_action = d.attrStr("turn.action");
            // An exit reply needs no card, because the exit flow runs through the listener set in
            // onTake.
            if (m_action == "exit")
            {
                return;
            }
            // Cards 1 to 52 map in blocks of 13 to 1..4; card 14 gives ceil(1.08) = 2, then index
            // 1. Cards 53 and 54 use 3 after a black pick and 1 after a red one, giving index 2 or
            // 0.
            float card = d.attrInt("turn.card");
            int suit = Mathf.CeilToInt(card / 13.0f);
            if (card == 53 || card == 54)
            {
                suit = m_isTurnBlack ? 3 : 1;
            }
            suit--;
            int win = d.attrInt("turn.win");

            m_suit = (SUIT)suit;
            m_card.gameObject.SetActive(true);
            m_card.sprite = m_cards[(int)m_suit];

            m_lastWin = win;
            // A zero win ends the round: texts and buttons are cleared, and a one-shot listener
            // waits for the offer-end event before leaving after 2.5 seconds.
            if (win == 0)
            {
                m_slot.m_sounds.playDoubleLose();
                m_slot.m_sounds.stopDoubleLoop(false);
                m_txt_bet.text = "";
                m_txt_win.text = "";
                m_txt_info.text = "";
                buttonsEnable(false);
                eventSign("/event/slot/turn/offer/end", onTurnOfferIfLose);
            }
            else
            {
                buttonsEnable(false);
                float duration = m_slot.m_sounds.playDoubleWin();
                m_slot.m_sounds.continueDoubleLoop(duration);
            }
            
        }
        protected void gambleExit()
        {
            m_slot.m_sounds.stopDoubleLoop(true);
            // Drops any pending nextStep or turnOfferShow so that nothing runs on the hidden
            // panel.
            CancelInvoke();
            VELDETOSlotBonusOrGambleResult r = new VELDETOSlotBonusOrGambleResult(m_id, m_lastWin, null);
            eventSend("/event/slot/gamble/end", r);
            // Clearing m_actions makes the next initGamble disable all buttons until a fresh offer
            // arrives.
            m_actions = null;
            m_lastWin = 0;
            hide();
        }

        

    }//Class
}//Namespace
