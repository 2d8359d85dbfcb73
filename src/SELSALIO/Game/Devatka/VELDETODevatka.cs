/*
 * Game model for Devatka. It takes the deck size (36, 40 or 52) from the convention, builds a
 * four-row field with one slot per card plus a deck, and rebuilds hands and board from a server
 * context when a game is already running. Every played card, local or remote, goes through
 * turnWithCard. That method moves the turn pointer around the places, logs each step (passes as
 * card 0) into m_history, marks the card as used by its player and drops it into its fixed field
 * slot. myTurnWithCard sends the local card to the server before applying it, and serialize
 * exports the position as JSON with each candidate card treated as already played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;
using SELSALIO.Game.Devatka.Convention;
using SELSALIO.Game.Devatka.Place;
using SELSALIO.Game.Devatka.Context;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Result;

namespace SELSALIO.Game.Devatka
{
    public class VELDETODevatka : VELDETOGame
    {
        // playing cards 
        public VELDETOCardDeck m_deck;
        // cards at table 
        public VELDETOCardField m_field;

        // 36 - 36, 40 - Belarus, 52 - poker
        public int m_deckSize;

        public static bool g_mspanish;
        /// <summary>
        /// Each entry holds "player" and "card". "player" is the mover's seat counted from the
        /// local player, who is 1. "card" is the card id, or 0 for a pass.
        /// </summary>
        public List<Dictionary<string, object>> m_history = new List<Dictionary<string, object>>();

        /// <summary>
        /// m_turn counts every logged step, passes included; m_prev is the place id of the last
        /// mover, and 0 before the first card of a game.
        /// </summary>
        public int m_turn;
        public int m_prev;

        public sealed override VELDETOGamePlace placeNew(VELDETOPlace place) 
        {
            VELDETOGamePlace gamePlace;
            // A null place still gets a plain place with id 0 and no user. The local player's
            // place gets the My subclass, which later casts rely on when they branch on isMyPlace.
            if (place == null) 
            {
                gamePlace = new VELDETODevatkaPlace(0, place, null);
            }
            else if (place.isMyPlace())
            {
                gamePlace = new VELDETODevatkaPlaceMy(place.m_id, place, place.m_user);
            }
            else
            {
                gamePlace = new VELDETODevatkaPlace(place.m_id, place, place.m_user);
            }

            gamePlace.m_game = this;
            return gamePlace;
        }

        protected sealed override bool onCreate() 
        {
            return base.onCreate();
        }

        protected override void onEnterAsPlayer(VELDETOGameContext c) 
        {
            base.onEnterAsPlayer(c);

            // An already valid size means setup ran before, so entering again keeps the current
            // deck, field and card orders.
            if (m_deckSize == 52 || m_deckSize == 40 || m_deckSize == 36) return;

            // Convention deck 1 gives 52 cards, 2 gives 40, and any other value 36.
            m_deckSize = (m_convention as VELDETODevatkaConvention).m_deck==1 ? 52 : (m_convention as VELDETODevatkaConvention).m_deck==2 ? 40 : 36;

            // Suit and value orders are set through static calls on VELDETOCard, so they apply
            // class-wide. The 36-card order ranks A last; the others put A first.
            VELDETOCard.setSuitsOrder("3,2,4,1");

            if (m_deckSize == 36) VELDETOCard.setValuesOrder("2,3,4,5,6,7,8,9,10,J,Q,K,A");
            else VELDETOCard.setValuesOrder("A,2,3,4,5,6,7,8,9,10,J,Q,K");

            // cards at table
            m_field = VELDETOCardField.field();
            m_field.m_rows = 4;

            // playing cards
            m_deck = VELDETOCardDeck.deck(m_deckSize);
            m_deck.m_nullify = true;

            clear();
        }

        protected override void onContext(VELDETOGameContext context)
        {
            // Unlike onEnterAsPlayer, every context rebuilds size, orders, field and deck from
            // scratch before any state is restored.
            m_deckSize = (m_convention as VELDETODevatkaConvention).m_deck==1 ? 52 : (m_convention as VELDETODevatkaConvention).m_deck==2 ? 40 : 36;

            VELDETOCard.setSuitsOrder("3,2,4,1");

            if (m_deckSize == 36) VELDETOCard.setValuesOrder("2,3,4,5,6,7,8,9,10,J,Q,K,A");
            else VELDETOCard.setValuesOrder("A,2,3,4,5,6,7,8,9,10,J,Q,K");

            // cards at table
            m_field = VELDETOCardField.field();
            m_field.m_rows = 4;

            // playing cards
            m_deck = VELDETOCardDeck.deck(m_deckSize);
            m_deck.m_nullify = true;

            clear();

            // Outside a running game only this empty setup is kept.
            if (!m_adapterHelper.isGameRun()) {
                return;
            }

            // fill a deck
            {
                VELDETODevatkaContext ctx = context as VELDETODevatkaContext;
                foreach (VELDETOGamePlace place in m_places) {
                    // Places with no entry, or with null data, keep empty hands.
                    if (ctx.m_dataUsers.ContainsKey(place.m_id)) {
                        LGData data = ctx.m_dataUsers[place.m_id];
                        if (data!=null) {
                            // where is cards
                            List<VELDETOCard> cards = VELDETOCard.cards(data.attrStr("cards.deal"));

                            // what I have
                            foreach(VELDETOCard card in cards) {
                                // The exact type test separates other places from the local My
                                // place, matching what placeNew created.
                                if (place.GetType()==typeof(VELDETODevatkaPlace)) {
                                    card.move(((place as VELDETODevatkaPlace).m_hand));
                                }
                                else {
                                    card.move(((place as VELDETODevatkaPlaceMy).m_hand));
                                }
                            }
                        }
                    }
                }

                // fill a deck from not dealt
                m_deck.fill(0);
                
                // field
                m_field.fill(m_deckSize);

                // Board cards arrive per suit from the context, and setMake puts them into their
                // fixed field slots.
                List<VELDETOCard> x;
                
                // real field
                x = VELDETOCard.cards(ctx.m_dataDevatka.attrStr("board.spades"));
                setMake(x).move(m_field);

                x = VELDETOCard.cards(ctx.m_dataDevatka.attrStr("board.clubs"));
                setMake(x).move(m_field);

                x = VELDETOCard.cards(ctx.m_dataDevatka.attrStr("board.diamonds"));
                setMake(x).move(m_field);
                
                x = VELDETOCard.cards(ctx.m_dataDevatka.attrStr("board.hearts"));
                setMake(x).move(m_field);

            }
        }

        /// <summary>
        /// Maps each card to a field slot with four slots per rank, ordered by suit and shifted so
        /// each deck size starts at 0. For 52 cards an ace (14) becomes 2 and a king 14, so the ace
        /// of suit 1 lands in slot 0 and kings in 48 to 51. For 36 cards a 6 of suit 1 gives
        /// (6-2)*4-16 = 0 and aces 32 to 35. For 40 cards an ace becomes 2, then 5, giving 12-12 =
        /// 0, and kings land in 36 to 39.
        /// </summary>
        public VELDETOCardSet setMake(List<VELDETOCard> cards)
        {
            VELDETOCardSet set = VELDETOCardSet.set();
            
            int shift = (m_deckSize == 36) ? -16 : (m_deckSize == 40) ? -12 : 0;

            foreach (VELDETOCard card in cards) 
            {
                // Cards with id 0 are skipped and left out of the set.
                if (card.m_id != 0) {

                    int v = (int)card.m_value;
                    
                    // A
                    if (m_deckSize != 36) {
                        if (v == 14) v = 2;
                        else v++;

                        if (m_deckSize == 40 && v < 10) v+=3;
                        
                    }

                    int n = (v - 2) * 4 + (int)card.m_suit -1 + shift;
                    set.cardSet(card, n);
                }
            }
            return set;
        }

        protected override void onClear()
        {
            // While a round runs, field and deck are kept as they are.
            if (isRoundRun()) return;

            m_field.clean();
            m_deck.clean();
        }

        protected sealed override void onGameBegin(bool begin)
        {
            base.onGameBegin(begin);

            // Deck and field are refilled to the full count for the deck size. Turn pointer,
            // history and every place's used list are reset, so a new game starts with no moves.
            m_deck.clean();
            m_deck.fill(m_deckSize);

            m_field.clean();
            m_field.fill(m_deckSize);

            m_turn = 0;
            m_prev = 0;

            m_history.Clear();

            foreach (VELDETOGamePlace place in m_places)
            {
                if (place.isMyPlace()) {
                    (place as VELDETODevatkaPlaceMy).m_used.Clear();
                }
                else {
                    (place as VELDETODevatkaPlace).m_used.Clear();
                }
            }
        }

        protected sealed override void onGameEnd(VELDETOGameResult result) 
        {
            clear(1.0f);
        }

        protected sealed override void onRoundEnd(VELDETOGameRoundResult result) 
        {
            clear(1.0f);
        }

        protected sealed override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {
            clear();
        }

        public void turnWithCard(VELDETOCard card, int p = 0)
        {
            // An empty field is only logged; the card is still placed.
            if (m_field.cardCount() == 0) logErr("DAMAGED FIELD!!!!!!!!!!!!");

            // First card of a game: the mover simply becomes m_prev and is logged, with no passes
            // before it.
            if (m_prev == 0)
            {
                m_prev = p;
                m_turn++;

                // add into history
                VELDETODevatkaPlaceMy m = placeMy() as VELDETODevatkaPlaceMy;
                if (m != null)
                {
                    // Seat example: with 4 places, local id 2 and mover 3, (3+4-2)%4+1 = 2; the
                    // local player always comes out as 1.
                    Dictionary<string, object> turn = new Dictionary<string, object> { { "player", (m_prev + m_places.Count - m.m_id) % m_places.Count + 1}, { "card", card.m_id} };
                    m_history.Add(turn);

                    // mark as used
                    if (m.m_id == m_prev) {
                        m.m_used.Add(card.m_id);
                    }
                    else
                    {
                        ((placeById(m_prev)) as VELDETODevatkaPlace).m_used.Add(card.m_id);
                    }
                }
            }
            
            // Walks from the last mover to p, wrapping past the highest id to 1; each seat passed
            // logs card 0 and only p's step logs the card. With 3 places, m_prev 2 and p 1, seat 3
            // logs a pass, then seat 1 logs the card. If p already equals a nonzero m_prev,
            // nothing is logged or marked.
            while (m_prev != p)
            {
                m_prev++;
                m_turn++;

                if (m_prev > m_places.Count) m_prev = 1;

                VELDETODevatkaPlaceMy m2 = placeMy() as VELDETODevatkaPlaceMy;
                Dictionary<string, object> turn = new Dictionary<string, object> { { "player", (m_prev + m_places.Count - m2.m_id) % m_places.Count + 1}, { "card", (m_prev == p) ? card.m_id : 0} };
                m_history.Add(turn);

                // it's my
                if (m_prev == p)
                {
                    // mark as used
                    if (m2.m_id == m_prev)
                    {
                        m2.m_used.Add(card.m_id);
                    }
                    else
                    {
                        (placeById(m_prev) as VELDETODevatkaPlace).m_used.Add(card.m_id);
                    }
                }
            }
        
            // This is the same slot mapping as setMake, so a played card lands where a restored
            // board card of that rank and suit would.
            int shift = (m_deckSize == 36) ? -16 : (m_deckSize == 40) ? -12 : 0;
            
            int v = (int)card.m_value;
            
            if (m_deckSize != 36) {
                if (v == 14) v = 2;
                else v++;

                if (m_deckSize == 40 && v < 10) v+=3;
            }

            int n = (v - 2) * 4 + (int)card.m_suit -1 + shift;                
            
            card.move(m_field, n);
            LGApplication.app().sounds().playCardPut(0f, 1f);
            VELDETOCardSet set = VELDETOCardSet.set();
            set.cardAdd(card);
            // Only the newly placed card is highlighted.
            m_field.m_view.cardsPropertyHighlighted(set, true, true);

            if (card.m_view != null) (card.m_view as EVRONIACard).bringToFront();

            // checkup ended place
            foreach (VELDETOGamePlace place in m_places) {
                if (place.isMyPlace()) {
                    VELDETODevatkaPlaceMy myplace = place as VELDETODevatkaPlaceMy;
                    myplace.m_scoreRound = myplace.m_hand.cardCount();

                    if (myplace.m_hand.cardCount()==0) {
                        myplace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
                        myplace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                        myplace.m_view.update();
                    }
                }
                else
                {
                    VELDETODevatkaPlace aiplace = place as VELDETODevatkaPlace;
                    aiplace.m_scoreRound = aiplace.m_hand.cardCount();

                    if (aiplace.m_hand.cardCount()==0) {
                        aiplace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
                        aiplace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                        aiplace.m_view.update();
                    }
                }
            }
        }

        public void myTurnWithCard(VELDETOCard card)
        {
            // send turn to server
            LGData turn = LGData.lgData("turn");
            // The server gets the card id under "set", and the turn is applied locally right away.
            turn.attrAddInt("set", card.m_id);

            (m_adapterHelper as LGADevatka).gameTurnMake(turn);

            VELDETODevatkaPlaceMy my = placeMy() as VELDETODevatkaPlaceMy;

            turnWithCard(card, my.m_id);
            
            // A white light is set only while cards remain, so an emptied hand keeps the blue
            // light from turnWithCard.
            if (my.m_hand.cards().Count > 0)
            (placeMy() as VELDETODevatkaPlaceMy).m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

            (placeMy() as VELDETODevatkaPlaceMy).m_hand.m_view.cardsPropertyActive(null, false, true);
            (placeMy() as VELDETODevatkaPlaceMy).m_hand.m_view.cardsPropertyShadowed(null, false, true);
        }

        public void onOptions()
        {}

        public override void serialize(string turn, string path)
        {
            // turn holds comma-separated candidate card ids. Each one becomes its own game entry
            // sharing the current hands, used lists and history.
            string[] arr = turn.Split(',');
            
            Dictionary<string, object> dict = new  Dictionary<string, object>
            { 
                { "name", "sevens." + m_places.Count.ToString() + "." + m_deckSize.ToString()}
            };
            
            List<object> games = new  List<object>();
            dict.Add("games", games);

            foreach (string s in arr)
            {
                int x = LGCommon.stringToInt(s);

                // The entry's turn counts full rounds: m_turn 9 with 4 places gives 9/4+1 = 3.
                Dictionary<string, object> game = new Dictionary<string, object>() {
                    {"id", x},
                    {"name", "sevens." + m_places.Count.ToString() + "." + m_deckSize.ToString()},
                    {"context", x.ToString()},
                    {"turn", m_turn / m_places.Count + 1},
                    {"convention", new Dictionary<string, object> {
                        { "deck_size", m_deckSize },
                        { "player_count", m_places.Count }}
                    }
                };

                games.Add(game);

                List<object> field = new List<object>();
                
                foreach (VELDETOCard card in m_field.cards())
                {
                    if (card.m_id > 0) field.Add(card.m_id);
                }
                
                field.Add(x);

                // players
                List<object> players = new List<object>();
                game.Add("players", players);
                
                for (int i=1;i<m_places.Count+1;i++)
                {
                    // Seats run down from the local place with wrap-around. With 4 places and
                    // local id 2, i = 1 to 4 gives ids 2, 1, 4, 3, so the local place is always
                    // written first, with id 1.
                    VELDETOGamePlace place = placeById((m_places.Count + placeMy().m_id - i ) % m_places.Count + 1);
                    
                    Dictionary<string, object> p = new Dictionary<string, object>();
                    
                    // cards of player
                    if (place.isMyPlace()) 
                    {
                        VELDETODevatkaPlaceMy placemy = place as VELDETODevatkaPlaceMy;

                        p.Add("id", 1);
                        p.Add("type", "ai");

                        Dictionary<string, object> cards = new Dictionary<string, object>();
                        
                        // cards what I have
                        List<object> have = new List<object>();
                        // The candidate x counts as already played: it is left out of the hand,
                        // appended to used and, below, logged as the local player's last move.
                        foreach (VELDETOCard card in placemy.m_hand.cards()) 
                        {
                            // trick!
                            if (card.m_id != x) have.Add(card.m_id); 
                        }

                        // cards what are used
                        List<object> used = new List<object>();
                        foreach (int id in placemy.m_used) 
                        {
                            used.Add(id);
                        }
                        used.Add(x);

                        cards.Add("have", have);
                        cards.Add("used", used);
                        p.Add("cards", cards);
                    }
                    else 
                    {
                        VELDETODevatkaPlace placeai = place as VELDETODevatkaPlace;

                        // Other places take their loop position i as id, matching the seat order
                        // above.
                        p.Add("id", i);
                        p.Add("type", "human");
                        
                        Dictionary<string, object> cards = new Dictionary<string, object>();

                        // cards what I have
                        List<object> have = new List<object>();
                        foreach (VELDETOCard card in placeai.m_hand.cards()) 
                        {
                            have.Add(card.m_id);
                        }

                        // cards what are used
                        List<object> used = new List<object>();
                        foreach (int id in placeai.m_used) 
                        {
                            used.Add(id);
                        }

                        cards.Add("have", have);
                        cards.Add("used", used);
                        p.Add("cards", cards);
                    }
                    
                    players.Add(p);
                }

                List<object> history = new List<object>();
                foreach (Dictionary<string, object> turn1 in m_history) 
                {
                    history.Add(turn1);
                }


                // my turn
                Dictionary<string, object> turn2 = new Dictionary<string, object> { { "player", 1 }, { "card", x} };
                // The candidate is logged under seat 1, the local player.
                history.Add(turn2);

                game.Add("history", history);
            }

            // The whole export is JSON-encoded with Unity's MiniJson and passed to the base class
            // together with the path.
            base.serialize(UnityEngine.Purchasing.MiniJson.JsonEncode(dict), path);
        }

        public override void onSerialize(string turn)
        {
            // The turn string is parsed as a card id, looked up in the local hand and played as a
            // normal local move, server send included.
            myTurnWithCard((placeMy() as VELDETODevatkaPlaceMy).m_hand.cardFind(LGCommon.stringToInt(turn)));
        }
    }
}
