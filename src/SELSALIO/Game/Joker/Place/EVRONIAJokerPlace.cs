/*
 * Shows another player's seat. On start it builds a fanned hand and a trick pile from that seat's
 * card model. On player enter or leave and at the end of a round or a game, it refreshes the game,
 * round and order score labels. On destroy it removes the card views it created.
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
    public class EVRONIAJokerPlace : EVRONIAGamePlace, ILGVJokerPlace
    {
        #region LGView: private methods

        protected override void onSetModel(VELDETOGamePlace model)
        {
            base.onSetModel(model);
        }

        protected override void onStart()
        {
            // m_joker is assigned before base.onStart(); the hand and trick views are built after
            // it, from m_joker's hand and trick sets.
            m_joker = m_model as VELDETOJokerPlace;
            base.onStart();

            m_hand = EVRONIACardHandFan.handFan(m_joker.hand(), m_game as EVRONIAGame, this);
            // Moving the hand to the first sibling draws it behind the seat's other UI children.
            m_hand.transform.SetAsFirstSibling();
            m_trick = EVRONIACardTrick.trick(m_joker.trick(), m_game as EVRONIAGame, this, "Trash");
        }

        protected override void onDestroy()
        {
            // The hand and trick views are destroyed and cleared before the base teardown, and the
            // null checks let this run safely even if onStart never ran.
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

        /// <summary>
        /// Each label is optional and is skipped when it is not assigned.
        /// </summary>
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
                // A negative order score is shown as an empty label, not as a number.
                m_scoreOrderLabel.text = m_model.m_scoreOrder < 0 ? "" : m_model.m_scoreOrder.ToString();
            }
        }

        #endregion

        /// <summary>
        /// These are runtime links made in onStart, so they are marked NonSerialized to keep Unity
        /// from saving them.
        /// </summary>
        [System.NonSerialized] public EVRONIACardHandFan m_hand;
        [System.NonSerialized] public EVRONIACardTrick m_trick;
        [System.NonSerialized] public VELDETOJokerPlace m_joker;
    }
}
