/*
 * The view for a Joker table: it builds card views from the model's field, deck and trump when
 * this client enters, opens the bid and joker panels and the trump dialog when the model asks, and
 * turns button taps into calls on the asking seat. m_asking records which own seat a panel was
 * opened for, and answer reads it, hides every panel and then sends, so one tap answers once. A
 * card tap plays a card only while tricks are played. Round and game ends hide the panels and tip
 * and close the trump dialog before the result dialogs show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Joker.Modal;
using SELSALIO.Game.Joker.Place;

namespace SELSALIO.Game.Joker
{
    /// <summary>
    /// Table view for Joker: card views for the deck, trick field and trump, the trump dialog, and
    /// the bid and joker panels of the table prefab. Bid button i bids i tricks. A leading joker
    /// asks for the highest card of a suit (codes 11..14, spades..hearts) or takes with a suit
    /// (21..24); a following joker plays high (1) or low (2). The same codes come back as tips.
    /// </summary>
    public class EVRONIAJoker : EVRONIAGame, ILGVJoker
    {
        /// <summary>
        /// The following-joker answers stay below jokerWant, so high, low, want and take codes
        /// never overlap.
        /// </summary>
        public const int jokerHigh = 1;
        public const int jokerLow = 2;
        public const int jokerWant = 10;
        public const int jokerTake = 20;

        /// <summary>
        /// Instantiated by showTrump each time the model asks this seat to name trump.
        /// </summary>
        [SerializeField] protected EVRONIAObject m_modalJokerTrumpPrefab;
        [SerializeField] protected GameObject m_betPanel;
        /// <summary>
        /// Indexed by bid: a button sends its own index as the bid, and showBetMake shows and
        /// enables buttons by that same index.
        /// </summary>
        [SerializeField] protected Button[] m_betButtons;
        [SerializeField] protected GameObject m_jokerPanel;
        /// <summary>
        /// Ordered from spades upward, one button per suit; the index is added to the spades value
        /// to form the code.
        /// </summary>
        [SerializeField] protected Button[] m_jokerWantButtons;
        [SerializeField] protected Button[] m_jokerTakeButtons;
        [SerializeField] protected GameObject m_jokerAddPanel;
        [SerializeField] protected Button m_jokerHighButton;
        [SerializeField] protected Button m_jokerLowButton;
        [SerializeField] protected Text m_jokerTip;

        [NonSerialized] public VELDETOJoker m_jokerModel;
        [NonSerialized] public EVRONIACardField m_field;
        [NonSerialized] public EVRONIACardDeck m_deck;
        [NonSerialized] public EVRONIACardTrump m_trump;

        /// <summary>
        /// The own seat a panel is open for; each show method sets it, hidePanels clears it, and
        /// answer reads it once.
        /// </summary>
        [NonSerialized] private VELDETOJokerPlaceMy m_asking;

        protected override void onSetModel(VELDETOGame model)
        {
            base.onSetModel(model);
            // createCards and onPlaceOrder take their card holders from this model.
            m_jokerModel = m_model as VELDETOJoker;
        }

        protected override void onAwake()
        {
            base.onAwake();

            for (int i = 0; m_betButtons != null && i < m_betButtons.Length; i++)
            {
                // Copied on each pass so every lambda keeps its own value; capturing i would make
                // all buttons send the final loop count.
                int bet = i;
                m_betButtons[i].onClick.AddListener(() => answer(p => p.bet(0f, bet)));
            }
            for (int i = 0; m_jokerWantButtons != null && i < m_jokerWantButtons.Length; i++)
            {
                // For the third button (i = 2) the code is jokerWant plus the spades value plus 2,
                // two suits above spades.
                int code = jokerWant + (int)LGCardSuit.LGCardSuitSpades + i;
                m_jokerWantButtons[i].onClick.AddListener(() => answer(p => p.turnWithJoker(code)));
            }
            for (int i = 0; m_jokerTakeButtons != null && i < m_jokerTakeButtons.Length; i++)
            {
                int code = jokerTake + (int)LGCardSuit.LGCardSuitSpades + i;
                m_jokerTakeButtons[i].onClick.AddListener(() => answer(p => p.turnWithJoker(code)));
            }
            if (m_jokerHighButton != null)
                m_jokerHighButton.onClick.AddListener(() => answer(p => p.turnWithJoker(jokerHigh)));
            if (m_jokerLowButton != null)
                m_jokerLowButton.onClick.AddListener(() => answer(p => p.turnWithJoker(jokerLow)));

            // Panels start hidden so nothing shows until the model asks; this also clears
            // m_asking.
            hidePanels();
            hideJokerTip();
        }

        protected override void onDestroy()
        {
            // Each card view is destroyed and nulled before the base teardown runs.
            if (m_field != null)
            {
                m_field.destroy();
                m_field = null;
            }
            if (m_deck != null)
            {
                m_deck.destroy();
                m_deck = null;
            }
            if (m_trump != null)
            {
                m_trump.destroy();
                m_trump = null;
            }

            base.onDestroy();
        }

        protected override void onOptionChange()
        {
            foreach (EVRONIAGamePlace place in m_places.Values)
            {
                (place as ILGVJokerPlace).updateJoker();
            }
        }

        /// <summary>
        /// The trick field is laid out by seat order, so it is rebuilt when the order changes.
        /// </summary>
        protected sealed override void onPlaceOrder(System.Collections.Generic.Dictionary<int, int> order)
        {
            if (m_field != null)
            {
                m_field.destroy();
                m_field = null;
            }
            m_field = EVRONIACardFieldRound.field(m_jokerModel.m_field, this, "Field", 1);
        }

        private void createCards()
        {
            // m_field marks that the views exist, so entering as waiter, player or watcher again
            // builds nothing new.
            if (m_field != null)
                return;
            m_field = EVRONIACardFieldRound.field(m_jokerModel.m_field, this, "Field", 1);
            m_deck = EVRONIACardDeck.deck(m_jokerModel.m_deck, this, "Deck");
            m_trump = EVRONIACardTrump.trump(m_jokerModel.m_trump, this, "Trump", "Suit", true, false, false);
        }

        protected override void onEnterAsWaiter()
        {
            createCards();
        }

        protected override void onEnterAsPlayer()
        {
            createCards();
        }

        protected override void onEnterAsWatcher()
        {
            createCards();
        }

        protected override void onRoundEnd(VELDETOGameRoundResult result)
        {
            // Hidden before the base handler so no bid or joker panel from the ended round stays
            // open.
            hidePanels();
            hideJokerTip();
            base.onRoundEnd(result);
        }

        /// <summary>
        /// A tap on a card of the own hand plays it while tricks are played.
        /// </summary>
        public override bool onClick(EVRONIAGameObject obj)
        {
            VELDETOJokerPlaceMy placeMy = m_model.placeMy() as VELDETOJokerPlaceMy;
            EVRONIACard card = obj as EVRONIACard;
            // A card is played only in stateGame and only if it is in the own hand; the tap still
            // reaches the base handler either way.
            if (placeMy != null && card != null && m_jokerModel.m_state == VELDETOJoker.stateGame &&
                placeMy.hand().cardFind(card.m_model.m_id) != null)
            {
                placeMy.turnWithCard(card.m_model);
            }

            return base.onClick(obj);
        }

        public override bool onSwipe(EVRONIAGameObject obj, int direction)
        {
            // A swipe on a card is handled like a tap, then passed to the base swipe handler.
            onClick(obj);
            return base.onSwipe(obj, direction);
        }

        protected override EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
        {
            // Closes any open trump dialog so it does not outlive the round.
            modalDestroy("EVRONIAJokerTrump");

            EVRONIAGameModal modal = base.modalRoundEnd(result);
            if (modal == null)
                return null;
            // The 1.5 here equals the delay the model passes to clear at round end.
            modal.showModal(1.5f, 10f);
            return modal;
        }

        protected override EVRONIAGameModal modalGameEnd(VELDETOGameResult result)
        {
            modalDestroy("EVRONIAJokerTrump");

            EVRONIAGameModal modal = base.modalGameEnd(result);
            if (modal == null)
                return null;
            // When a round result dialog is still present, modalHideAll is called with this
            // dialog's class name before it shows almost at once.
            if (modalFind("EVRONIAGameRoundResult") != null)
                modalHideAll(modal.className());
            modal.showModal(0.01f, 10f);
            return modal;
        }

        // ILGVJoker

        /// <summary>
        /// Bids min to max, except the one that would make the bids add up to the cards dealt.
        /// </summary>
        public void showBetMake(VELDETOJokerPlaceMy place, int min, int max, int forbidden)
        {
            // hidePanels runs first, so only this panel is open and m_asking then points at this
            // place.
            hidePanels();
            m_asking = place;
            for (int i = 0; m_betButtons != null && i < m_betButtons.Length; i++)
            {
                // With min 0, max 3 and forbidden 2, buttons 0 to 3 show with 2 greyed out and
                // higher buttons hide; a forbidden value outside the range disables none.
                m_betButtons[i].gameObject.SetActive(i >= min && i <= max);
                m_betButtons[i].interactable = i != forbidden;
            }
            if (m_betPanel != null)
                m_betPanel.SetActive(true);
        }

        public void showTrump(VELDETOJokerPlaceMy place)
        {
            // If creation fails or gives another type, nothing shows and m_asking is left as it
            // was.
            EVRONIAJokerTrump modal = modalCreate(m_modalJokerTrumpPrefab, this, true) as EVRONIAJokerTrump;
            if (modal == null)
                return;
            modal.m_data = place;
            modal.update();
            // The display time is capped at 60: a totalTime of 90 gives 60, one of 45 gives 45.
            modal.showModal(0.01f, place.totalTime() > 60f ? 60f : place.totalTime());
        }

        public void showJoker(VELDETOJokerPlaceMy place)
        {
            hidePanels();
            m_asking = place;
            if (m_jokerPanel != null)
                m_jokerPanel.SetActive(true);
        }

        public void showJokerAdd(VELDETOJokerPlaceMy place)
        {
            hidePanels();
            m_asking = place;
            if (m_jokerAddPanel != null)
                m_jokerAddPanel.SetActive(true);
        }

        public void showJokerTip(int tip)
        {
            if (m_jokerTip == null)
                return;
            // The tip code picks the text key, so tip 12 reads "joker.game.joker_tip_12".
            m_jokerTip.text = localizable("joker.game.joker_tip_" + tip.ToString(), "");
            m_jokerTip.gameObject.SetActive(true);
        }

        public void hideJokerTip()
        {
            if (m_jokerTip != null)
                m_jokerTip.gameObject.SetActive(false);
        }

        private void answer(Action<VELDETOJokerPlaceMy> send)
        {
            // Read before hidePanels, which clears m_asking; a second tap after that finds null
            // and sends nothing.
            VELDETOJokerPlaceMy place = m_asking;
            hidePanels();
            if (place != null)
                send(place);
        }

        private void hidePanels()
        {
            // Clearing the seat here means any answer arriving after the panels close is dropped.
            m_asking = null;
            if (m_betPanel != null)
                m_betPanel.SetActive(false);
            if (m_jokerPanel != null)
                m_jokerPanel.SetActive(false);
            if (m_jokerAddPanel != null)
                m_jokerAddPanel.SetActive(false);
        }
    }
}
