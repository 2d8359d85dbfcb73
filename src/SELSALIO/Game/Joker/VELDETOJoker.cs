using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Joker.Context;
using SELSALIO.Game.Joker.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Joker
{
    /// <summary>
    /// Model for one Joker table: the 36-card deck, the trick field (one slot per seat), the trump
    /// card and the stage of the deal. m_state follows the server: 1 searching the dealer's ace,
    /// 2 choosing trump, 3 bidding, 4 playing tricks. The server numbers the 36 cards 1..36 by
    /// suit, six to ace; the client cards use the standard 52-card ids.
    /// </summary>
    public class VELDETOJoker : VELDETOGame
    {
        public const int stateNone = 0;
        public const int stateAce = 1;
        public const int stateTrump = 2;
        public const int stateBid = 3;
        public const int stateGame = 4;

        private const int s_localPieces = 9;

        public int m_state;
        public bool m_needTrump;
        public bool m_bulletEnd;
        /// <summary>
        /// Standard ids of the cards held back from the local hand until trump is named.
        /// </summary>
        public string m_cardSet;

        public VELDETOCardDeck m_deck;
        public VELDETOCardField m_field;
        public VELDETOCardTrump m_trump;

        public ILGVJoker m_joker;

        public VELDETOJoker()
        {
            m_state = stateNone;
        }

        public override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            VELDETOGamePlace gamePlace;
            if (place == null)
                gamePlace = new VELDETOJokerPlace(0, place, null);
            else if (place.isMyPlace())
                gamePlace = new VELDETOJokerPlaceMy(place.m_id, place, place.m_user);
            else
                gamePlace = new VELDETOJokerPlace(place.m_id, place, place.m_user);

            gamePlace.m_game = this;
            return gamePlace;
        }

        protected override void onSetView(ILGVGame view)
        {
            base.onSetView(view);
            m_joker = m_view as ILGVJoker;
        }

        protected override bool onCreate()
        {
            m_field = VELDETOCardField.field();
            m_field.m_id = 10001;
            m_field.m_rows = 1;

            m_deck = VELDETOCardDeck.deck(36);
            m_deck.m_id = 10002;
            m_deck.m_nullify = true;

            m_trump = VELDETOCardTrump.trump();
            m_trump.m_id = 0;

            clear();
            return true;
        }

        /// <summary>
        /// Server card number (1..36, suit by suit from six to ace) to the standard card id; 0, a
        /// hidden card, stays 0.
        /// </summary>
        public int cardLocalToStandard(int local)
        {
            if (local <= 0)
                return 0;
            int suit = (local - 1) / s_localPieces;
            int value = (int)LGCardValue.LGCardValue6 + (local - 1) % s_localPieces;
            return suit * VELDETOCard.piecesInSuit + value - (int)LGCardValue.LGCardValue2 + 1;
        }

        public int cardStandardToLocal(int standard)
        {
            if (standard <= 0)
                return 0;
            int suit = (standard - 1) / VELDETOCard.piecesInSuit;
            int value = (int)LGCardValue.LGCardValue2 + (standard - 1) % VELDETOCard.piecesInSuit;
            return suit * s_localPieces + value - (int)LGCardValue.LGCardValue6 + 1;
        }

        /// <summary>
        /// The dealer search: the cards dealt until the first ace are laid open on the field, in
        /// the order the server gives them.
        /// </summary>
        public void ace(List<string> cards)
        {
            m_field.clean();
            if (cards.Count == 0)
                return;
            m_deck.cardsUse(string.Join(",", cards)).move(m_deck, m_field, 0.01f);
        }

        /// <summary>
        /// Entering a running deal restores the stage and trump from the joker node and each seat's
        /// hand, bid and tricks from its user node.
        /// </summary>
        protected override void onContext(VELDETOGameContext context)
        {
            VELDETOJokerContext jokerContext = context as VELDETOJokerContext;
            if (jokerContext == null || jokerContext.m_dataJoker == null || !isRoundRun())
                return;

            LGData joker = jokerContext.m_dataJoker;
            m_state = joker.attrInt("state");
            m_needTrump = joker.attrInt("need_trump") == 1;
            m_trump.m_id = m_needTrump ? 0 : cardLocalToStandard(joker.attrInt("trump"));
            if (m_state == stateAce)
                return;

            foreach (VELDETOGamePlace place in m_places)
            {
                LGData dataUser = null;
                if (!context.m_dataUsers.TryGetValue(place.m_id, out dataUser))
                    continue;

                List<string> ids = new List<string>();
                if (dataUser.attrInt("cards.count") > 0)
                {
                    for (int i = 0; i < dataUser.attrInt("cards.count"); i++)
                        ids.Add("0");
                }
                else if (dataUser.isAttr("cards.items"))
                {
                    foreach (string id in dataUser.attrStr("cards.items").Split(','))
                        ids.Add(cardLocalToStandard(LGCommon.stringToInt(id)).ToString());
                }

                ILGMJokerPlace jokerPlace = place as ILGMJokerPlace;
                if (ids.Count > 0)
                    VELDETOCardSet.set(string.Join(",", ids)).move(null, jokerPlace.hand());
                jokerPlace.m_scoreRound = dataUser.attrInt("place.trick");
                jokerPlace.m_scoreOrder = dataUser.isAttr("place.bid") ? dataUser.attrInt("place.bid") : -1;
            }
        }

        protected override void onDestroy()
        {
            clear();
        }

        protected override void onClear()
        {
            if (isRoundRun())
                return;

            m_needTrump = false;
            m_bulletEnd = false;
            m_cardSet = null;

            m_field.clean();
            m_trump.clean();
            m_deck.clean();
            m_deck.fill(36);
        }

        protected override void onRoundEnd(VELDETOGameRoundResult result)
        {
            // The dealer search cards go at once: the next search round starts straight away.
            if (m_state == stateAce)
                m_field.clean();
            clear(1.5f);
        }

        protected override void onGameEnd(VELDETOGameResult result)
        {
            m_state = stateNone;
            clear(1.5f);
        }
    }
}
