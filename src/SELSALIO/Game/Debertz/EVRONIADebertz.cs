/*
 * Drives the Unity scene for a Debertz table, on top of the shared EVRONIAGame view. onSetModel
 * keeps a typed handle to the VELDETODebertz model. Each of the waiter, player and watcher entry
 * handlers builds six card views: field, fres, deck, two trump views and trash. Each view is bound
 * to the model pile of the same name. onDestroy destroys and nulls them, and onPlaceOrder rebuilds
 * only the field. Clicks and swipes on cards go to the local place's turnWithCard before the base
 * handler runs. The show methods open the bet and replace modals, and the round-end and game-end
 * modals close those first.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Debertz.Context;
using SELSALIO.Game.Debertz.Modal;
using SELSALIO.Game.Debertz.Place;
using UnityEngine;

namespace SELSALIO.Game.Debertz {
    public class EVRONIADebertz : EVRONIAGame, ILGVDebertz {
        // view
        [SerializeField] protected EVRONIAObject m_modalDebertzBetMakePrefab;
        [SerializeField] protected EVRONIAObject m_modalDebertzBetPassPrefab;
        [SerializeField] protected EVRONIAObject m_modalDebertzReplacePrefab;
        
        // model
        [NonSerialized] public VELDETODebertz m_debertz;
        
        // card
        [NonSerialized] public EVRONIACardField m_field;
        /// <summary>
        /// Card views created in the onEnterAs handlers from the model piles of the same name; each
        /// may be null before entry and after onDestroy.
        /// </summary>
        [NonSerialized] public EVRONIACardField m_fres;
        [NonSerialized] public EVRONIACardDeck m_deck;
        [NonSerialized] public EVRONIACardTrump m_trumpCard;
        [NonSerialized] public EVRONIACardTrump m_trumpSuit;
        [NonSerialized] public EVRONIACardTrash m_trash;

        // event
        protected override void onSetModel(VELDETOGame model) {
            base.onSetModel(model);
            
            // The as cast leaves m_debertz null when the model is not a VELDETODebertz; the
            // view-building methods below read the model piles through it.
            m_debertz = m_model as VELDETODebertz;
        }
        
        protected override void onCreate() {
            base.onCreate();
        }

        protected override void onDestroy() {
            // Each view is destroyed and its field nulled, so a later call such as the one from
            // onEnterAsPlayer skips views already gone; base.onDestroy runs only after all six
            // card views.
            if (m_field != null) {
                m_field.destroy();
                m_field = null;
            }
            if (m_fres != null) {
                m_fres.destroy();
                m_fres = null;
            }
            if (m_deck != null) {
                m_deck.destroy();
                m_deck = null;
            }
            if (m_trash != null) {
                m_trash.destroy();
                m_trash = null;
            }
            if (m_trumpCard != null) {
                m_trumpCard.destroy();
                m_trumpCard = null;
            }
            if (m_trumpSuit != null) {
                m_trumpSuit.destroy();
                m_trumpSuit = null;
            }

            base.onDestroy();
        }

        protected override void onOptionChange() {
            // Every place view is cast to ILGVDebertzPlace and told to refresh its Debertz
            // display, so each place view must implement that interface.
            foreach (EVRONIAGamePlace place in m_places.Values) {
                (place as ILGVDebertzPlace).updateDebertz();
            }
        }

        protected override void onContext(VELDETOGameContext context) {
            base.onContext(context);
        }
        
        protected sealed override void onPlaceOrder(Dictionary<int, int> order) {
            // Only the field view is rebuilt when the place order changes; the old one is
            // destroyed first so only one field view exists at a time.
            if (m_field != null) {
                m_field.destroy();
                m_field = null;
            }
            m_field = EVRONIACardFieldRound.field(m_debertz.m_field, this, "Field", 1);
        }
        
        protected override void onEnterAsCreator() {
        }

        protected override void onLeaveAsCreator() {
        }

        protected override void onEnterAsWaiter() {
            if (LGApplication.app().isPortrait()) {
                m_field = EVRONIACardFieldRound.field(m_debertz.m_field, this, "Field", 1);    
            } else {
                m_field = EVRONIACardFieldRound.field(m_debertz.m_field, this, "Field", 1);    
            }
            // The views are built in the same order and with the same arguments in all three
            // onEnterAs handlers; m_straight is set on the fres field only, not on the round
            // field.
            m_fres = EVRONIACardField.field(m_debertz.m_fres, this, "Fres", 1);
            m_fres.m_straight = true;
            m_deck = EVRONIACardDeck.deck(m_debertz.m_deck, this, "Deck");
            // The two trump views bind to separate model piles, m_trumpCard and m_trumpSuit, with
            // different flag sets, and their game objects are renamed so the two can be told apart
            // in the scene hierarchy.
            m_trumpCard = EVRONIACardTrump.trump(m_debertz.m_trumpCard, this, "Trump3", "Suit", true, false, false);
            m_trumpCard.gameObject.name = "Trump Card";
            m_trumpSuit = EVRONIACardTrump.trump(m_debertz.m_trumpSuit, this, "Trump2", "Suit", false, true, false);
            m_trumpSuit.gameObject.name = "Trump Suit";
            m_trash = EVRONIACardTrash.trash(m_debertz.m_trash, this, "Trash", true);
        }

        protected override void onLeaveAsWaiter() {
        }

        protected override void onEnterAsPlayer() {
            // Views built while waiting are destroyed before they are built again.
            onDestroy();
            if (LGApplication.app().isPortrait()) {
                m_field = EVRONIACardFieldRound.field(m_debertz.m_field, this, "Field", 1);    
            } else {
                m_field = EVRONIACardFieldRound.field(m_debertz.m_field, this, "Field", 1);    
            }
            m_fres = EVRONIACardField.field(m_debertz.m_fres, this, "Fres", 1);
            m_fres.m_straight = true;
            m_deck = EVRONIACardDeck.deck(m_debertz.m_deck, this, "Deck");
            m_trumpCard = EVRONIACardTrump.trump(m_debertz.m_trumpCard, this, "Trump3", "Suit", true, false, false);
            m_trumpCard.gameObject.name = "Trump Card";
            m_trumpSuit = EVRONIACardTrump.trump(m_debertz.m_trumpSuit, this, "Trump2", "Suit", false, true, false);
            m_trumpSuit.gameObject.name = "Trump Suit";
            m_trash = EVRONIACardTrash.trash(m_debertz.m_trash, this, "Trash", true);
        }

        protected override void onLeaveAsPlayer() {
        }

        protected override void onEnterAsWatcher() {
            if (LGApplication.app().isPortrait()) {
                m_field = EVRONIACardFieldRound.field(m_debertz.m_field, this, "Field", 1);    
            } else {
                m_field = EVRONIACardFieldRound.field(m_debertz.m_field, this, "Field", 1);    
            }
            m_fres = EVRONIACardField.field(m_debertz.m_fres, this, "Fres", 1);
            m_fres.m_straight = true;
            m_deck = EVRONIACardDeck.deck(m_debertz.m_deck, this, "Deck");
            m_trumpCard = EVRONIACardTrump.trump(m_debertz.m_trumpCard, this, "Trump3", "Suit", true, false, false);
            m_trumpCard.gameObject.name = "Trump Card";
            m_trumpSuit = EVRONIACardTrump.trump(m_debertz.m_trumpSuit, this, "Trump2", "Suit", false, true, false);
            m_trumpSuit.gameObject.name = "Trump Suit";
            m_trash = EVRONIACardTrash.trash(m_debertz.m_trash, this, "Trash", true);
        }

        protected override void onLeaveAsWatcher() {
        }

        protected override void onRoundBegin(bool begin) {
        }

        protected override void onRoundEnd(VELDETOGameRoundResult result) {
        }

        protected override void onGameEnd(VELDETOGameResult result) {
        }

        //
        public override bool onSwipe(EVRONIAGameObject obj, int direction) {
            // The local place is cast to VELDETODebertzPlaceMy and the object to EVRONIACard, so a
            // swipe is taken as playing that card; turnWithCard runs first and the base handler's
            // result is returned.
            VELDETODebertzPlaceMy placeMy = m_model.placeMy() as VELDETODebertzPlaceMy;

            EVRONIACard card = obj as EVRONIACard;
            placeMy.turnWithCard(card.m_model);

            return base.onSwipe(obj, direction);
        }

        public override bool onClick(EVRONIAGameObject obj) {
            // Same path as onSwipe: the clicked card's model goes to the local place's
            // turnWithCard, then the base click handler decides the return value.
            VELDETODebertzPlaceMy placeMy = m_model.placeMy() as VELDETODebertzPlaceMy;
            
            EVRONIACard card = obj as EVRONIACard;
            placeMy.turnWithCard(card.m_model);

            return base.onClick(obj);
        }

        // modal
        protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result) {
            // The bet and replace modals are closed before the round result is built so none stays
            // open over it; a null base modal means nothing is shown and null is returned.
            modalDestroy("EVRONIADebertzBetMake");
            modalDestroy("EVRONIADebertzReplace");
            modalDestroy("EVRONIADebertzBetPass");
            
            EVRONIAGameModal modal = base.modalRoundEnd(result);
            if (modal == null) {
                return null;
            }
            
            // The round result is shown with 1.5 as the first argument, where the game end and the
            // bet and replace modals use 0.01.
            modal.showModal(1.5f, 10f);
            
            return modal;
        }
        
        protected override EVRONIAGameModal modalGameEnd(VELDETOGameResult result) {
            modalDestroy("EVRONIADebertzBetMake");
            modalDestroy("EVRONIADebertzReplace");
            modalDestroy("EVRONIADebertzBetPass");
            
            EVRONIAGameModal modal = base.modalGameEnd(result);
            if (modal == null) {
                return null;
            }
            // When a round result modal is still found, modalHideAll gets this game end modal's
            // class name before this modal is shown.
            if (modalFind("EVRONIAGameRoundResult") != null) {
                modalHideAll(modal.className());
            }
            
            modal.showModal(0.01f, 10f);

            return modal;
        }

        protected override EVRONIAGameModal modalGameMenu() {
            // Passes the base menu through; the as cast yields null if the base result is not an
            // EVRONIAGameMenu.
            return base.modalGameMenu() as EVRONIAGameMenu;
        }

        public void showBetMake(VELDETODebertzPlaceMy place, int s1, int s2, int s3) {
            EVRONIADebertzBet modal;
            
            // m_data is set to the place before update(s1, s2, s3) runs; the second showModal
            // argument is totalTime capped at 60, so 90 gives 60 and 45 stays 45.
            modal = modalCreate(m_modalDebertzBetMakePrefab, this, true) as EVRONIADebertzBet;
            modal.m_data = place;
            modal.update(s1, s2, s3);
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }

        public void showBetPass(VELDETODebertzPlaceMy place, int s1, int s2, int s3) {
            EVRONIADebertzBet modal;
            
            // Same steps as showBetMake but with the pass prefab; both cast the created modal to
            // EVRONIADebertzBet.
            modal = modalCreate(m_modalDebertzBetPassPrefab, this, true) as EVRONIADebertzBet;
            modal.m_data = place;
            modal.update(s1, s2, s3);
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }

        public void showReplace(VELDETODebertzPlaceMy place) {
            EVRONIADebertzReplace modal;
            
            // Same timing cap as the bet modals; update takes no arguments here.
            modal = modalCreate(m_modalDebertzReplacePrefab, this, true) as EVRONIADebertzReplace;
            modal.m_data = place;
            modal.update();
            modal.showModal(0.01f, place.totalTime() > 60 ? 60 : place.totalTime());
        }
    }
}
