/*
 * Keeps one seat's main-hand value label and its fading status tip in step with the blackjack
 * model by listening to table events. onCreate caches the model, hides the view and draws it once
 * through setState before subscribing, so a view created mid-round shows the current hand;
 * onRetire removes the same seven handlers. State and turn-offer events redraw the whole view,
 * while hit, stand and double-down events change only the label or tip of the matching seat. In
 * the finish state, win events light one seat at a time and dim it again when the showing ends.
 */
using UnityEngine;
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack
{
    /// <summary>
    /// Shows the hand value and short messages for one seat's main hand. Events only touch it when
    /// their data equals m_id and the seat is not split; split hands are drawn by
    /// EVRONIABlackjackPlaceInfoSplit.
    /// </summary>
    public class EVRONIABlackjackPlaceInfo : EVRONIAObject
    {
        public Text         m_txt           = null;
        public Text         m_tip           = null;
        /// <summary>
        /// Object whose alpha is faded to hide m_tip; tip() starts the fade and onTipEnd resets it.
        /// </summary>
        public EVRONIAObject    m_tipObject     = null;
        public Image        m_image         = null;

        /// <summary>
        /// Seat id compared with the int carried by hit, stand, double-down and win events, and
        /// passed to placeById.
        /// </summary>
        public int          m_id            = 0;
        
        protected VELDETOBlackjack m_model      = null;
        
        protected override void onCreate()
        {
            base.onCreate();
            
            // m_model stays null if the context is not an VELDETOBlackjack, and every handler below
            // then throws on first use.
            m_model = m_context as VELDETOBlackjack;
            m_tip.text = "";
            
            // hide() comes first so that setState only makes the view visible in the game or
            // finish states when the seat already has a hand value; in the bet state it stays
            // hidden.
            hide();
            setState();
            
            eventSign("/event/Blackjack/change/state",      onChangeState);
            eventSign("/event/Blackjack/turn/offer/game",   onTurnOfferGame);
            eventSign("/event/Blackjack/hit",               onHit);
            eventSign("/event/Blackjack/stand",             onStand);
            eventSign("/event/Blackjack/double_down",       onDoubleDown);
            eventSign("/event/Blackjack/show/win/place",    onShowWinForPlace);
            eventSign("/event/Blackjack/show/win/end",      onShowWinEnd);
        }
        
        protected override void onRetire()
        {
            CancelInvoke();
            
            eventUnsign("/event/Blackjack/change/state",    onChangeState);
            eventUnsign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
            eventUnsign("/event/Blackjack/hit",             onHit);
            eventUnsign("/event/Blackjack/stand",           onStand);
            eventUnsign("/event/Blackjack/double_down",     onDoubleDown);
            eventUnsign("/event/Blackjack/show/win/place",  onShowWinForPlace);
            eventUnsign("/event/Blackjack/show/win/end",    onShowWinEnd);
            
            base.onRetire();
        }
        
        protected void onChangeState(LGEvent e)
        {
            setState();
        }
        
        protected void onTurnOfferGame(LGEvent e)
        {
            setState();
        }
        
        protected void onHit(LGEvent e)
        {
            // The place is looked up before the id test, but the short-circuit && reads m_split
            // only when the ids match.
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_id == (int)e.m_data && !place.m_split)
            {
                m_txt.text = place.weight();
                
                // Over 21 counts as a bust; the label is already updated, so the value stays
                // visible under the tip.
                if(LGCommon.stringToInt(place.m_weights) > 21)
                {
                    tip(localizable("blackjack.game.bust"));
                }
            }
        }
        
        protected void onStand(LGEvent e)
        {
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_id == (int)e.m_data && !place.m_split)
            {
                tip(localizable("blackjack.game.stand"));
            }
        }
        
        protected void onDoubleDown(LGEvent e)
        {
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_id == (int)e.m_data && !place.m_split)
            {
                tip(localizable("blackjack.game.double"));
            }
        }
        
        /// <summary>
        /// Shows txt, then fades the tip object to alpha 0 over duration seconds after delay
        /// seconds; onTipEnd clears the text when the fade ends. Win and push tips pass 1.8 and 0.7
        /// to stay longer than the default 1.5 and 0.4.
        /// </summary>
        protected void tip(string txt, float duration = 1.5f, float delay = 0.4f)
        {
            m_tip.text = txt;
            
            m_tipObject.onAlphaEnd = onTipEnd;
            m_tipObject.alphaTo(0, duration, delay);
        }
        
        protected void onTipEnd(EVRONIAObject obj)
        {
            m_tip.text = "";
            // Alpha goes back to 1 with a zero duration argument, so the next tip() starts from a
            // visible object.
            m_tipObject.alphaTo(1, 0);
        }
        
        /// <summary>
        /// Rebuilds the label for the current round state. In the bet state it blanks both texts
        /// and makes the image fully transparent; in the game and finish states it hides the view
        /// when the seat has no hand value. Any other state leaves the view as it was.
        /// </summary>
        protected void setState()
        {
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_tip.text = "";
                m_txt.text = "";
                
                m_image.color = new Color(1, 1, 1, 0);
            }
            else
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                if(place != null && place.m_weights.Length > 0)
                {
                    show();
                    
                    // Only the seat in turn, and only while it is not split, is drawn at full
                    // brightness with the full value from weight().
                    if(place.m_isTurnGame && !place.m_split)
                    {
                        shadow(false);
                        m_txt.text = place.weight();
                    }
                    else
                    {
                        shadow(true);
                        
                        // Seats with a larger id than the seat now in turn keep the full value.
                        // The others show only the part of m_weights before '/', so "7/17" becomes
                        // "7", unless m_weightBlackjack is 1.
                        int chooseId = m_model.placeTurnGameId();
                        if(m_id > chooseId)
                        {
                            m_txt.text = place.weight();
                        }
                        else
                        {
                            m_txt.text = place.m_weights.Split(new char[]{'/'})[0];
                            
                            if(place.m_weightBlackjack == 1)
                            {
                                m_txt.text = place.weight();
                            }
                        }
                    }
                }
                else
                {
                    hide();
                }
            }
            else
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                if(place != null && place.m_weights.Length > 0)
                {
                    show();
                    shadow(true);
                    
                    // At the finish every seat is dimmed and shows the first '/' part, or weight()
                    // for a blackjack; onShowWinForPlace then lifts the dimming for one seat at a
                    // time.
                    m_txt.text = place.m_weights.Split(new char[]{'/'})[0];
                    if(place.m_weightBlackjack == 1)
                    {
                        m_txt.text = place.weight();
                    }
                }
                else
                {
                    hide();
                }
            }
        }

        /// <summary>
        /// true dims the image to 40% grey and the text to grey; false draws both in white.
        /// </summary>
        protected void shadow(bool b = true)
        {
            if(b)
            {
                m_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                m_txt.color = Color.gray;
            }
            else
            {
                m_image.color = Color.white;
                m_txt.color = Color.white;
            }
        }
        
        protected void onShowWinForPlace(LGEvent e)
        {
            if(m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }
            
            int placeId = (int)e.m_data;
            
            // Every instance receives this event, so all the other seats are dimmed while the
            // named seat is lit.
            shadow(m_id != placeId);
            
            if(placeId == m_id)
            {
                VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
                // Example: with bet 10, an m_winBet of 20 gives the win tip, 10 gives the push
                // tip, and 0 gives no tip at all.
                if(place.m_winBet > place.m_bet)
                {
                    tip(localizable("blackjack.game.win"), 1.8f, 0.7f);
                }
                else
                if(place.m_winBet == place.m_bet && place.m_winBet > 0)
                {
                    tip(localizable("blackjack.game.push"), 1.8f, 0.7f);
                }
            }
        }
        
        protected void onShowWinEnd(LGEvent e)
        {
            // Returns every seat to the dimmed finish look once the win display is over.
            shadow(true);
        }
    }
}
