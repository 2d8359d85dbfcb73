/*
 * Unity view side of the Devatka game. When the local client enters as a player or watcher, it
 * builds deck and field views from the VELDETODevatka model and reveals the text matching the deck
 * size. It passes card clicks and swipes back to the model as turns, and destroys its child
 * objects when leaving. The model reference also works as a built-once guard: onDestroy nulls it,
 * so a later entry builds the views again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using System;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Common.Modal;

namespace SELSALIO.Game.Devatka 
{
    public class EVRONIADevatka : EVRONIAGame
    {
        [NonSerialized]
        public EVRONIACardDeck m_deck;
        [NonSerialized]
        public EVRONIACardField m_field;
        [NonSerialized]
        public VELDETODevatka m_devatka;

        protected sealed override void onEnterAsCreator() 
        {}
        protected sealed override void onLeaveAsCreator() 
        {}

        protected sealed override void onEnterAsWaiter()
        {}

        protected sealed override void onLeaveAsWaiter() 
        {
            onDestroy();
        }

        protected sealed override void onEnterAsPlayer()
        {
            // A non-null model means an earlier entry already built the views; only onDestroy
            // resets it.
            if (m_devatka != null) return;
            
            // model
            m_devatka = m_model as VELDETODevatka;

            // deck will see only players
            m_deck = EVRONIACardDeck.deck(m_devatka.m_deck, this, "Deck");
            m_field = EVRONIADevatkaField.fieldD(m_devatka.m_field, this, "Field");

            // Inactive Text children are included (true) so hidden ones are found. The code
            // expects at least three of them, in the order 36, 40, 52, and shows none for any
            // other deck size.
            Text[] texts = m_field.transform.parent.GetComponentsInChildren<Text>(true);

            if (m_devatka.m_deckSize == 36)
            {
                texts[0].gameObject.SetActive(true);
            }
            else if (m_devatka.m_deckSize == 40)
            {
                texts[1].gameObject.SetActive(true);
            }
            else if (m_devatka.m_deckSize == 52)
            {
                texts[2].gameObject.SetActive(true);
            }
        }

        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected sealed override void onEnterAsWatcher()
        {
            // This is the same one-time setup as for a player, so a watcher sees the same deck,
            // field and deck-size text.
            if (m_devatka != null) return;
            
            // model
            m_devatka = m_model as VELDETODevatka;

            // deck will see only players
            m_deck = EVRONIACardDeck.deck(m_devatka.m_deck, this, "Deck");
            m_field = EVRONIADevatkaField.fieldD(m_devatka.m_field, this, "Field");
                
            Text[] texts = m_field.transform.parent.GetComponentsInChildren<Text>(true);

            if (m_devatka.m_deckSize == 36)
            {
                texts[0].gameObject.SetActive(true);
            }
            else if (m_devatka.m_deckSize == 40)
            {
                texts[1].gameObject.SetActive(true);
            }
            else if (m_devatka.m_deckSize == 52)
            {
                texts[2].gameObject.SetActive(true);
            }
        }

        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        protected sealed override void onGameBegin(bool begin) 
        {
        }

        protected sealed override void onDestroy() 
        {
            m_devatka = null;

            { // cards gc
                // Every descendant transform except this object is removed, which takes the card
                // views created under it away along with the model reference.
                Transform[] all = this.GetComponentsInChildren<Transform>();
                foreach (Transform content in all) {
                    // Detaching before Destroy takes the child out of the hierarchy at once, since
                    // Unity's Destroy only takes effect at the end of the frame.
                    if (content != this.transform) {
                        content.SetParent(null);
                        GameObject.Destroy(content.gameObject);
                    }
                }
            }

            base.onDestroy();
        }

        protected override void onGameEnd(VELDETOGameResult result)
        {
            clear();
        }

        protected override void onClear()
        {
            if (m_deck != null) m_deck.clean();
            if (m_field != null) m_field.clean();
        }

        // callback
        public override bool onSwipe(EVRONIAGameObject obj, int direction)
        {
            EVRONIACard card = obj as EVRONIACard;
            // Only directions 1 and 2 play the card; any other swipe returns false as unhandled.
            if (direction ==1 || direction == 2)
            {
                m_devatka.myTurnWithCard(card.m_model);
                return true;
            }

            return false;
        }

        public override bool onClick(EVRONIAGameObject obj)
        {
            EVRONIACard card = obj as EVRONIACard;
            // A click plays the card with no direction check and always reports it as handled.
            m_devatka.myTurnWithCard(card.m_model);
            return true;
        }

        protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
        {
            // Returning null shows no modal at round end.
            return null;
        }
    }
}
