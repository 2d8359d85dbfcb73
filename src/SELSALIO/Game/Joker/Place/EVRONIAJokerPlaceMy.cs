/*
 * Shows the local player's own seat. On start it builds an interactive hand, which uses clicks on
 * web, Windows and Mac and the other hand type elsewhere, and a trick pile. It then applies any
 * playable-card offer that arrived before the view existed. Score labels refresh on the same
 * player and round events as other seats, and the card views are destroyed with the seat.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

using SELSALIO.Models;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;

using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Joker.Modal;

namespace SELSALIO.Game.Joker.Place
{
    public class EVRONIAJokerPlaceMy : EVRONIAGamePlaceMy, ILGVJokerPlace
    {
        #region LGView: private methods

        protected override void onSetModel(VELDETOGamePlace model)
        {
            base.onSetModel(model);
        }

        protected override void onStart()
        {
            m_joker = m_model as VELDETOJokerPlaceMy;
            base.onStart();
 
            // Web, Windows and Mac get the click-driven hand; every other platform gets
            // EVRONIACardHandActive. Both are placed on the "Player 0 Field" object.
            if (LGApplication.app().isWeb() || 
                LGApplication.app().platformIsWindows() || 
                LGApplication.app().platformIsMac()) 
            {
                m_hand = EVRONIACardHandActiveClick.handActive(m_joker.hand(), m_game as EVRONIAGame, this, "Player 0 Field");
            }
            else 
            {                
                m_hand = EVRONIACardHandActive.handActive(m_joker.hand(), m_game as EVRONIAGame, this, "Player 0 Field");
            }
            // Swiping and dragging are turned on for both hand types.
            m_hand.m_swiping = true;
            m_hand.m_dragging = true;
            m_trick = EVRONIACardTrick.trick(m_joker.trick(), m_game as EVRONIAGame, this, "Trash");

            // VELDETOJokerPlaceMy.offerCards keeps the offered set here when the hand had no view
            // yet. It is applied now as active and not shadowed, then cleared so it is applied
            // only once.
            if (m_joker.m_cardsOffered != null)
            {
                m_hand.cardsPropertyActive(m_joker.m_cardsOffered, true, true);
                m_hand.cardsPropertyShadowed(m_joker.m_cardsOffered, false, true);
                m_joker.m_cardsOffered = null;
            }
        }

        protected override void onDestroy()
        {
            // Both card views are destroyed and nulled before the base teardown; the null checks
            // cover a seat that never started.
            if (m_hand != null) 
            {
                m_hand.destroy();
                m_hand = null;
            }
            if (m_trick != null) 
            {
                m_trick.destroy();
                m_trick = null;
            }    

            base.onDestroy();
        }

        protected override void onPlayerEnter()
        {
            updateJoker();
        }

        protected override void onPlayerLeave()
        {
            updateJoker();
        }

        protected override void onRoundEnd()
        {
            updateJoker();
        }

        protected override void onGameEnd()
        {
            updateJoker();
        }

        #endregion

        #region ILGVGamePlace: member methods

        public void updateJoker()
        {
            if (m_scoreGameLabel != null) 
            {
                m_scoreGameLabel.text = m_model.m_scoreGame.ToString();
            }
            if (m_scoreRoundLabel != null) 
            {
                m_scoreRoundLabel.text = m_model.m_scoreRound.ToString();
            }
            if (m_scoreOrderLabel != null) 
            {
                // A negative order score leaves the label empty.
                m_scoreOrderLabel.text = m_model.m_scoreOrder < 0 ? "" : m_model.m_scoreOrder.ToString();
            }
        }

        #endregion

        [System.NonSerialized] public EVRONIACardHandActive m_hand;
        [System.NonSerialized] public VELDETOJokerPlaceMy m_joker;
        [System.NonSerialized] public EVRONIACardTrick m_trick;
    }
}
