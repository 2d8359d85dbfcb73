/*
 * Mirrors the main-hand seat label for the second hand of a split seat, reading m_weightsSplit and
 * m_winBetSplit from the same place model. The update path is the same: onCreate hides the view
 * and draws it through setState, then subscribes eight handlers, which onRetire removes. Hit,
 * stand and double-down act only on the matching seat once it is split. The win display uses two
 * events: the main-hand event always dims this view, while the split event lights the named seat's
 * split hand and shows its win or push tip.
 */
using UnityEngine;
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack
{
    /// <summary>
    /// Same view as EVRONIABlackjackPlaceInfo, but for the split hand. It uses m_weightsSplit and
    /// m_winBetSplit and only reacts when the seat is split.
    /// </summary>
    public class EVRONIABlackjackPlaceInfoSplit : EVRONIAObject
    {
        public Text         m_txt           = null;
        public Text         m_tip           = null;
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
            
            m_model = m_context as VELDETOBlackjack;
            m_tip.text = "";
            
            hide();
            setState();
            
            eventSign("/event/Blackjack/change/state",      onChangeState);
            eventSign("/event/Blackjack/turn/offer/game",   onTurnOfferGame);
            eventSign("/event/Blackjack/hit",               onHit);
            eventSign("/event/Blackjack/stand",             onStand);
            eventSign("/event/Blackjack/double_down",       onDoubleDown);
            eventSign("/event/Blackjack/show/win/place",    onShowWinForPlace);
            eventSign("/event/Blackjack/show/win/place/split",  onShowWinForPlaceSplit);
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
            eventUnsign("/event/Blackjack/show/win/place/split",  onShowWinForPlaceSplit);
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
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_id == (int)e.m_data && place.m_split)
            {
                // Unlike the main view, the split value is written as the raw string without a
                // weight() call, and that same string is tested for a bust over 21.
                m_txt.text = place.m_weightsSplit;

                if(LGCommon.stringToInt(place.m_weightsSplit) > 21)
                {
                    tip(localizable("blackjack.game.bust"));
                }
            }
        }
        
        protected void onStand(LGEvent e)
        {
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_id == (int)e.m_data && place.m_split)
            {
                tip(localizable("blackjack.game.stand"));
            }
        }
        
        protected void onDoubleDown(LGEvent e)
        {
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_id == (int)e.m_data && place.m_split)
            {
                tip(localizable("blackjack.game.double"));
            }
        }
        
        /// <summary>
        /// Same fade sequence as the main view: the text is set, onTipEnd is registered, and alpha
        /// fades to 0; onTipEnd then clears the text and restores alpha.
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
            m_tipObject.alphaTo(1, 0);
        }
        
        /// <summary>
        /// Redraws the split label for the round state. The bet branch clears only m_txt, leaving
        /// m_tip untouched, and makes the image transparent. Unlike the main view, any state other
        /// than bet, game or finish hides the view.
        /// </summary>
        protected void setState()
        {
            VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;
            
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_txt.text = "";
                
                m_image.color = new Color(1, 1, 1, 0);
            }
            else
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                // The view is shown only once the split hand has a value, so unsplit seats stay
                // hidden in the game and finish states.
                if(place != null && place.m_weightsSplit.Length > 0)
                {
                    show();
                    
                    // Full brightness only for the seat in turn, and only while it is playing its
                    // split hand.
                    if(place.m_isTurnGame && place.m_split)
                    {
                        shadow(false);
                        m_txt.text = place.m_weightsSplit;
                    }
                    else
                    {
                        shadow(true);
                        
                        // Seats after the one in turn show the whole split string. The rest show
                        // the part before '/' unless m_weightBlackjack is 1, the same flag the
                        // main view reads.
                        int chooseId = m_model.placeTurnGameId();
                        if(m_id > chooseId)
                        {
                            m_txt.text = place.m_weightsSplit;
                        }
                        else
                        {
                            m_txt.text = place.m_weightsSplit.Split(new char[]{'/'})[0];

                            if(place.m_weightBlackjack == 1)
                            {
                                m_txt.text = place.m_weightsSplit;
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
                if(place != null && place.m_weightsSplit.Length > 0)
                {
                    show();
                    shadow(true);
                    
                    // The finish branch shows only the first '/' part, with no blackjack
                    // exception.
                    m_txt.text = place.m_weightsSplit.Split(new char[]{'/'})[0];
                }
                else
                {
                    hide();
                }
            }
            else
            {
                hide();
            }
        }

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
        
        /// <summary>
        /// A main-hand result is being shown, so every split view is dimmed, including the named
        /// seat's.
        /// </summary>
        protected void onShowWinForPlace(LGEvent e)
        {
            if(m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }
            
            shadow(true);
        }
        
        protected void onShowWinForPlaceSplit(LGEvent e)
        {
            if(m_model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }
            
            // Event data is the id of the seat whose split-hand result is being shown, cast to
            // int.
            int placeId = (int)e.m_data;
            
            shadow(m_id != placeId);
            
            if(placeId == m_id)
            {
                VELDETOBlackjackPlace place = m_model.placeById(m_id) as VELDETOBlackjackPlace;

                // Compared against m_bet: with bet 10, an m_winBetSplit of 25 is a win, 10 is a
                // push, and 0 gives no tip.
                if(place.m_winBetSplit > place.m_bet)
                {
                    tip(localizable("blackjack.game.win"), 1.8f, 0.7f);
                }
                else
                if(place.m_winBetSplit == place.m_bet && place.m_winBetSplit > 0)
                {
                    tip(localizable("blackjack.game.push"), 1.8f, 0.7f);
                }
            }
        }
        
        protected void onShowWinEnd(LGEvent e)
        {
            // Dims the split view again when the win display ends.
            shadow(true);
        }
    }
}
