/*
 * Drives the table view of the Tysacha game. It binds to the VELDETOTysacha model and builds
 * field, deck, trump and trash card views from that model's containers. It turns clicks and swipes
 * on cards into calls on the local player's place model. The waiter, player and watcher entry
 * hooks each build the card views and look up the ZolotoyPanel image, which is shown only while a
 * round runs and m_goldenKon is set. Round and game end close the bet, redeal and pass modals
 * before the base result modal is shown. The show* methods open those modals with a time capped at
 * 60 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Tysacha.Modal;
using SELSALIO.Game.Tysacha.Place;

namespace SELSALIO.Game.Tysacha
{
    public class EVRONIATysacha : EVRONIAGame, ILGVTysacha
    {
        /// <summary>
        /// Prefab for the bet modal that showBetMake opens; a new instance is made through
        /// modalCreate on each call.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_modalTysachaBetMakePrefab = null;
        /// <summary>
        /// Prefab for the bet modal that showBetChange opens; EVRONIATysachaBet uses its change-bet
        /// title and labels when this prefab assigns its Raspisat button.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_modalTysachaBetChangePrefab = null;
        /// <summary>
        /// Prefab for the redeal choice opened by showRedeal.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_modalTysachaRedealPrefab = null;
        /// <summary>
        /// Prefab for the pass-only modal opened by showPass.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject m_modalTysachaPassPrefab = null;

        /// <summary>
        /// Typed copy of m_model, set in onSetModel; the card views and the panel check all read
        /// their data through it.
        /// </summary>
        [System.NonSerialized]
        public VELDETOTysacha m_tysacha = null;
        /// <summary>
        /// The four card views are created by the entry hooks, and the field view is also rebuilt
        /// by onPlaceOrder. Each one is destroyed and set to null in onDestroy, and in
        /// onEnterAsPlayer before it is rebuilt.
        /// </summary>
        [System.NonSerialized]
        public EVRONIACardField m_field = null;
        [System.NonSerialized]
        public EVRONIACardDeck m_deck = null;
        [System.NonSerialized]
        public EVRONIACardTrump m_trump = null;
        [System.NonSerialized]
        public EVRONIACardTrash m_trash = null;

        /// <summary>
        /// Found by name under this view, so it stays null when the scene has no ZolotoyPanel;
        /// every use checks for null first.
        /// </summary>
        [System.NonSerialized]
        public Image m_zolotoyPanel = null;

        protected override void onSetModel(VELDETOGame model)
        {
            base.onSetModel(model);
            // The as cast leaves m_tysacha null when the model is some other VELDETOGame.
            m_tysacha = m_model as VELDETOTysacha;
        }

        protected override void onCreate()
        {
            base.onCreate();
        }

        protected override void onDestroy()
        {
		    // Each view is set to null after destroy, so a second onDestroy skips it.
		    if (m_field != null) { m_field.destroy(); m_field = null; }
		    if (m_deck != null) { m_deck.destroy(); m_deck = null; }
		    if (m_trash != null) { m_trash.destroy(); m_trash = null; }
		    if (m_trump != null) { m_trump.destroy(); m_trump = null; }
		    if (m_zolotoyPanel != null) { Destroy(m_zolotoyPanel); m_zolotoyPanel = null; }

            base.onDestroy();
        }

        /// <summary>
        /// Each place view is cast by whether it is the local player's, so my-place views must be
        /// EVRONIATysachaPlaceMy and others EVRONIATysachaPlace.
        /// </summary>
        protected override void onOptionChange()
        {
            foreach(EVRONIAGamePlace place in m_places.Values)
            {
                if (place.isMyPlace())
                {
                    (place as EVRONIATysachaPlaceMy).updateTysacha();
                }
                else
                {
                    (place as EVRONIATysachaPlace).updateTysacha();
                }
            }
        }

        protected override void onContext(VELDETOGameContext context)
        {
            base.onContext(context);
        }

        protected sealed override void onPlaceOrder(Dictionary<int, int> order)
        {
		    // A place-order change rebuilds only the field view, dropping the old one first; the
		    // deck, trump and trash views are kept as they are.
		    if (m_field != null) { m_field.destroy(); m_field = null; }
            m_field = EVRONIACardFieldRound.field(m_tysacha.m_field, this, "Field");
        }

        protected override void onEnterAsCreator()
        {
            // Entering as creator only drops the panel reference and builds no card views.
            m_zolotoyPanel = null;
        }

        protected override void onLeaveAsCreator()
        {
        }

        protected override void onEnterAsWaiter()
        {
            // Passes the child names "Field", "Deck", "Trump" with "Suit", and "Trash", the same
            // names the player and watcher hooks use.
            m_field = EVRONIACardFieldRound.field(m_tysacha.m_field, this, "Field");
            m_deck = EVRONIACardDeck.deck(m_tysacha.m_deck, this, "Deck");
            m_trump = EVRONIACardTrump.trump(m_tysacha.m_trump, this, "Trump", "Suit");
            m_trash = EVRONIACardTrash.trash(m_tysacha.m_trash, this, "Trash");

            m_zolotoyPanel = find<Image>("ZolotoyPanel");
		    // The panel shows only in a running round with a golden kon; joining between rounds
		    // with m_goldenKon true leaves it hidden.
		    if (m_zolotoyPanel != null) { m_zolotoyPanel.gameObject.SetActive(m_tysacha.isRoundRun() && m_tysacha.m_goldenKon); }
        }

        protected override void onLeaveAsWaiter()
        {
        }

        protected override void onEnterAsPlayer()
        {
            // Views built by an earlier entry hook are destroyed first, so the new set does not
            // sit beside the old one.
            if (m_field != null) { m_field.destroy(); m_field = null; }
            if (m_deck != null) { m_deck.destroy(); m_deck = null; }
            if (m_trash != null) { m_trash.destroy(); m_trash = null; }
            if (m_trump != null) { m_trump.destroy(); m_trump = null; }
            m_field = EVRONIACardFieldRound.field(m_tysacha.m_field, this, "Field");
            m_deck = EVRONIACardDeck.deck(m_tysacha.m_deck, this, "Deck");
            m_trump = EVRONIACardTrump.trump(m_tysacha.m_trump, this, "Trump", "Suit");
            m_trash = EVRONIACardTrash.trash(m_tysacha.m_trash, this, "Trash");

            m_zolotoyPanel = find<Image>("ZolotoyPanel");
		    if (m_zolotoyPanel != null) { m_zolotoyPanel.gameObject.SetActive(m_tysacha.isRoundRun() && m_tysacha.m_goldenKon); }
        }

        protected override void onLeaveAsPlayer()
        {
        }

        protected override void onEnterAsWatcher()    
        {
            m_field = EVRONIACardFieldRound.field(m_tysacha.m_field, this, "Field");
            m_deck = EVRONIACardDeck.deck(m_tysacha.m_deck, this, "Deck");
            m_trump = EVRONIACardTrump.trump(m_tysacha.m_trump, this, "Trump", "Suit");
            m_trash = EVRONIACardTrash.trash(m_tysacha.m_trash, this, "Trash");

            m_zolotoyPanel = find<Image>("ZolotoyPanel");
		    // Same visibility rule as on waiter and player entry.
		    if (m_zolotoyPanel != null) { m_zolotoyPanel.gameObject.SetActive(m_tysacha.isRoundRun() && m_tysacha.m_goldenKon); }
        }

        protected override void onLeaveAsWatcher()    
        {
        }

        protected override void onRoundBegin(bool begin)
        {
            // At round start the panel follows the begin flag, so begin false hides it even in a
            // golden kon.
            if (m_zolotoyPanel != null) { m_zolotoyPanel.gameObject.SetActive(begin && m_tysacha.m_goldenKon); }
        }

        protected override void onRoundEnd(VELDETOGameRoundResult result)
        {
            // The panel ends hidden whatever m_goldenKon holds.
            if (m_zolotoyPanel != null) { m_zolotoyPanel.gameObject.SetActive(m_tysacha.m_goldenKon); m_zolotoyPanel.gameObject.SetActive(false); }
        }
        protected override void onGameEnd(VELDETOGameResult result)
        {
            if (m_zolotoyPanel != null) { m_zolotoyPanel.gameObject.SetActive(m_tysacha.m_goldenKon); m_zolotoyPanel.gameObject.SetActive(false); }
        }

        /// <summary>
        /// Direction 2 on a hand card calls forvCard in stagePrikup or hitCard in stageKon.
        /// Direction 2 on a field card only runs the field hand-over. Direction 1 on a field card
        /// calls backCard. The base handler always runs afterwards, and its result is returned.
        /// </summary>
        public override bool onSwipe(EVRONIAGameObject obj, int direction)
        {
            VELDETOTysacha game = m_model as VELDETOTysacha;
            VELDETOTysachaPlaceMy placeMy = m_model.placeMy() as VELDETOTysachaPlaceMy;

            if (direction == 2)
            {
                EVRONIACard card = obj as EVRONIACard;
                // A card counts as in the hand when its location is the hand itself or a card the
                // hand holds, so cards placed on hand cards also match.
                if (card.m_model.location().m_id == placeMy.hand().m_id || placeMy.hand().cardFind(card.m_model.location().m_id) != null)
                {
                    if (game.m_stage == VELDETOTysacha.stagePrikup)
                    {
                        placeMy.forvCard(0.01f, card.m_model);
                        // The field count is read after forvCard. With two or more non-gap cards
                        // on the field, giveCards gets cardsUseCount(2); with fewer, nothing more
                        // happens.
                        if (game.m_field.cardCountNoGap() >= 2)
                            placeMy.giveCards(0.01f, game.m_field.cardsUseCount(2), true);
                    }
				    else if( game.m_stage == VELDETOTysacha.stageKon)
                    {
                        placeMy.hitCard(0.01f, card.m_model, true);
                    }
                }
                else if (card.m_model.location().m_id == game.m_field.m_id || game.m_field.cardFind(card.m_model.location().m_id) != null)
                {
                    // A field card under direction 2 only triggers the hand-over, with the same
                    // two-card threshold.
                    if (game.m_field.cardCountNoGap() >= 2)
                        placeMy.giveCards(0.01f, game.m_field.cardsUseCount(2), true);
                }
            }
            else if (direction == 1)
            {
                EVRONIACard card = obj as EVRONIACard;
                if (card.m_model.location().m_id == game.m_field.m_id || game.m_field.cardFind(card.m_model.location().m_id) != null)
                {
                    // Hand cards and all other directions do nothing here for direction 1.
                    placeMy.backCard(0.01f, card.m_model);
                }
            }

            return base.onSwipe(obj, direction);
        }

        /// <summary>
        /// A click follows the same path as swipe direction 2: the same hand and field checks, the
        /// same stage split and the same two-card threshold.
        /// </summary>
        public override bool onClick(EVRONIAGameObject obj)
        {
            VELDETOTysacha game = m_model as VELDETOTysacha;
            VELDETOTysachaPlaceMy placeMy = m_model.placeMy() as VELDETOTysachaPlaceMy;
            EVRONIACard card = obj as EVRONIACard;
            if (card.m_model.location().m_id == placeMy.hand().m_id || placeMy.hand().cardFind(card.m_model.location().m_id) != null)
            {
                if (game.m_stage == VELDETOTysacha.stagePrikup)
                {
                    placeMy.forvCard(0.01f, card.m_model);
                    if (game.m_field.cardCountNoGap() >= 2)
                        placeMy.giveCards(0.01f, game.m_field.cardsUseCount(2), true);
                }
                else if (game.m_stage == VELDETOTysacha.stageKon)
                {
                    placeMy.hitCard(0.01f, card.m_model, true);
                }
            }
            else if (card.m_model.location().m_id == game.m_field.m_id || game.m_field.cardFind(card.m_model.location().m_id) != null)
            {
                if (game.m_field.cardCountNoGap() >= 2)
                    placeMy.giveCards(0.01f, game.m_field.cardsUseCount(2), true);
            }

            return base.onClick(obj);
        }

        protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
        {
            // Open Tysacha decision modals are removed so none is left over the round result.
            modalDestroy("EVRONIATysachaBet");
            modalDestroy("EVRONIATysachaRedeal");
            modalDestroy("EVRONIATysachaPass");

            EVRONIAGameModal modal = base.modalRoundEnd(result);
            if (modal == null)
                return null;

            // The second argument is 10 seconds here; the show* methods below pass
            // place.totalTime() in that position.
            modal.showModal(1.5f, 10.0f);
            return modal;
        }

        protected override EVRONIAGameModal modalGameEnd(VELDETOGameResult result)
        {
            modalDestroy("EVRONIATysachaBet");
            modalDestroy("EVRONIATysachaRedeal");
            modalDestroy("EVRONIATysachaPass");

            // The decision modals are removed before the base modal is built, as at round end.
            EVRONIAGameModal modal = base.modalGameEnd(result);
            if (modal == null)
                return null;

		    // When a round result modal is still present, modalHideAll is called with this modal's
		    // class name before it is shown.
		    if (modalFind("EVRONIAGameRoundResult") != null) { modalHideAll(modal.className()); }

	        modal.showModal(0.01f, 10.0f);
            return modal;
        }

	    /// <summary>
	    /// The as cast yields null when the base menu is not an EVRONIAGameMenu.
	    /// </summary>
	    protected override EVRONIAGameModal modalGameMenu() { return (base.modalGameMenu() as EVRONIAGameMenu); }
        

        /// <summary>
        /// m_data must be set before update, because EVRONIATysachaBet.update reads m_mayRaspisat
        /// from it. The time passed is totalTime capped at 60, so 90 gives 60 and 45 gives 45.
        /// </summary>
        public void showBetMake(VELDETOTysachaPlaceMy place, int betMin, int betMax, int betStep)
        {
            EVRONIATysachaBet modal = modalCreate(m_modalTysachaBetMakePrefab, this, true) as EVRONIATysachaBet;
            modal.m_data = place;
            modal.update(betStep, betMin, betMax);
            modal.showModal(0.01f, (place.totalTime() > 60.0f) ? 60.0f : place.totalTime());
        }

        /// <summary>
        /// Opens the pass-only modal for the local place, with the same 60-second cap.
        /// </summary>
        public void showPass(VELDETOTysachaPlaceMy place)
        {
            EVRONIATysachaPass modal = modalCreate(m_modalTysachaPassPrefab, this, true) as EVRONIATysachaPass;
            modal.m_data = place;
            modal.update();
            modal.showModal(0.01f, (place.totalTime() > 60.0f) ? 60.0f : place.totalTime());
        }

        /// <summary>
        /// Same flow as showBetMake, but it uses the change-bet prefab, whose Raspisat button is
        /// shown only when the place's m_mayRaspisat is set.
        /// </summary>
        public void showBetChange(VELDETOTysachaPlaceMy place, int betMin, int betMax, int betStep)
        {
            EVRONIATysachaBet modal = modalCreate(m_modalTysachaBetChangePrefab, this, true) as EVRONIATysachaBet;
            modal.m_data = place;
            modal.update(betStep, betMin, betMax);
            modal.showModal(0.01f, (place.totalTime() > 60.0f) ? 60.0f : place.totalTime());
        }

        /// <summary>
        /// Opens the redeal choice for the local place, with the same 60-second cap.
        /// </summary>
        public void showRedeal(VELDETOTysachaPlaceMy place)
        {
            EVRONIATysachaRedeal modal = modalCreate(m_modalTysachaRedealPrefab, this, true) as EVRONIATysachaRedeal;
            modal.m_data = place;
            modal.update();
            modal.showModal(0.01f, (place.totalTime() > 60.0f) ? 60.0f : place.totalTime());
        }
    }
}
