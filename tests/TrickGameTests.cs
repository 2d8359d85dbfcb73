using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StandInServer.X;

// Debertz, Devatka, Joker, Preference and Thousand from the program's start: the lobby tile, the room's create with the
// game's own convention form, the begin vote, and the round the server stand-in runs, the other places taken by users on
// their own sockets who answer the server's offers.
[Collection("LGEventManager")]
public class TrickGameTests
{
	// Another user at the table on its own socket: it sits and gets ready, and answers each offer to its place with the turn
	// its game's answer gives (null to wait).
	sealed class Seat : IDisposable
	{
		public readonly Other m_other;
		public readonly string m_path;
		readonly Func<Seat, XElement, XElement> m_answer;
		int m_read;

		public Seat(string handle, int table, int place, Func<Seat, XElement, XElement> answer, Other other = null)
		{
			m_answer = answer;
			m_path = "/" + handle + "/1/" + table + "/";
			m_other = other ?? new Other();
			if (other == null)
				m_other.sit(handle, table, place);
			m_other.send(m_path + "game_ready");
		}

		public XElement send(string what, XElement turn) { return m_other.send(m_path + what, turn); }

		// Reads what has come and answers the offers to its place, in order.
		public void play()
		{
			m_other.got(x => false);
			while (m_read < m_other.m_got.Count)
			{
				XElement m = m_other.m_got[m_read++];
				XElement user = m.Element("user");
				if (!m.A("path").EndsWith("/turn_offer") || user == null || user.I("id") != m_other.m_id)
					continue;
				XElement turn = m_answer(this, user);
				if (turn != null)
					Assert.Null(send("turn_make", turn).Element("error"));
			}
		}

		public void Dispose() { m_other.Dispose(); }
	}

	static List<int> ids(string list) { return (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).Where(i => i > 0).ToList(); }

	static bool run(Func<bool> until, double seconds = 20) { return TestApp.run(until, seconds); }

	// Opens the game's room from its lobby tile, creates a table with the convention form (set as the user sets it), sits the
	// others and accepts the begin vote; the game view once the game runs.
	static T table<T>(string handle, int places, List<Seat> seats, Func<Seat, XElement, XElement> answer, Action<EVRONIAGameConvention> form = null) where T : EVRONIAGame
	{
		TestApp.logon();
		TestApp.createFromTile(handle, convention =>   // the room entered (its competition came), the form's rules set
		{
			Assert.True(run(() => convention?.m_model != null), "no convention form");
			form?.Invoke(convention);
		}, room => room.GetComponentInChildren<EVRONIACompetition>(true)?.m_competition != null);
		T view = null;
		Assert.True(run(() => (view = TestApp.scene().GetComponentInChildren<T>()) != null && view.m_model?.placeMy() != null), "the program did not sit");
		int id = ((VELDETOTable)TestApp.scene().context()).m_id;
		for (int place = 2; place <= places; place++)
			seats.Add(new Seat(handle, id, place, answer));
		SELSALIO.Game.Common.Modal.EVRONIAGameVoteBegin vote = null;
		Assert.True(run(() => (vote = UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Common.Modal.EVRONIAGameVoteBegin>()) != null), "no begin vote");
		vote.onButtonOk();
		foreach (Seat seat in seats)
			seat.m_other.send(seat.m_path + "game_accept");
		Assert.True(run(() => view.m_model.isGameRun()), "the game did not begin");
		return view;
	}

	// The seats' users leave and the program closes, as each test ends.
	static void close(List<Seat> seats)
	{
		foreach (Seat seat in seats)
			seat.Dispose();
		TestApp.close();
	}

	// A choice of the convention form, as a tap on its toggle.
	static void choose(EVRONIASelectableGroup group, string value) { group.m_toggles.First(t => t.m_value == value).m_toggle.isOn = true; }

	// A tap on a card as the player's input gives it: the touch that begins and ends where it lies, twice (the first
	// selects the card, the second lays it).
	static void tap(EVRONIACard card)
	{
		Vector2 touch = (Vector2)card.transform.position / LGApplication.app().scale();
		for (int i = 0; i < 2 && card != null; i++)
		{
			card.touchesBegan(touch);
			card.touchesEnded(touch);
		}
	}

	// Plays on until the game ends: the seats answer their offers, and the program taps the first card of its hand that
	// takes a tap (an offered one), and answers what the game asks after a tap (each); once, first, it taps a card of its
	// hand that isn't offered, which stays there.
	static void playOut(EVRONIAGame view, List<Seat> seats, VELDETOCardCollection hand, Action each = null, double seconds = 60)
	{
		bool refused = false;
		Assert.True(run(() =>
		{
			foreach (Seat seat in seats)
				seat.play();
			each?.Invoke();
			if (!refused && cards(hand).FirstOrDefault(c => !c.m_active) is EVRONIACard closed)
			{
				refused = true;
				tap(closed);
				Assert.NotNull(hand.cardFind(closed.m_model.m_id));
			}
			else if (cards(hand).FirstOrDefault(c => c.m_active) is EVRONIACard offered)
				tap(offered);
			return !view.m_model.isGameRun();
		}, seconds), "the game did not end");
		Assert.True(refused, "no card was refused");
	}

	// The bets moved once the game ended: the program's balance by its cash, the winner's share or its bet lost.
	static void paid(long before, int places)
	{
		Assert.True(run(() => TestApp.session().balance() != before), "the bets did not move");
		long bet = ((VELDETOTable)TestApp.scene().context()).m_bet, cash = TestApp.session().balance() - before;
		Assert.True(cash == -bet || cash > 0 && cash <= bet * (places - 1), "cash " + cash);
	}

	static List<EVRONIACard> cards(VELDETOCardCollection collection) { return collection.cards().Select(c => c.m_view as EVRONIACard).Where(c => c != null).ToList(); }

	// The modal of that class once it shows (and the game is ready for it), the seats answering meanwhile.
	static T modal<T>(List<Seat> seats, Func<bool> ready = null) where T : Component
	{
		T found = null;
		Assert.True(run(() =>
		{
			foreach (Seat seat in seats)
				seat.play();
			return (found = UnityEngine.Object.FindObjectOfType<T>()) != null && ready?.Invoke() != false;
		}), "no " + typeof(T).Name);
		return found;
	}

	// Debertz of two: six cards each and one turned up; the program passes on its suit, the other too, then the program
	// names another suit in the bid dialog and gets three more cards; the tricks follow suit, a card not offered can't be
	// tapped, and the points decide the round and the game.
	[Fact]
	public void DebertzFromTheLobbyTile()
	{
		TestApp.open("debertz");
		var seats = new List<Seat>();
		try
		{
			var view = table<SELSALIO.Game.Debertz.EVRONIADebertz>("debertz", 2, seats, (seat, user) => user.A("turn.suit") is string suits && suits.Length > 0
				? E("turn", At("action", "suit"), At("suit", suits.Split(',').Length == 2 ? "0" : suits.Split(',').First(x => x != "0")))
				: E("turn", At("action", "set_card"), At("set_card", ids(user.A("turn.set_card"))[0])));
			var model = (SELSALIO.Game.Debertz.VELDETODebertz)view.m_model;
			var my = (SELSALIO.Game.Debertz.Place.VELDETODebertzPlaceMy)model.placeMy();
			Assert.True(run(() => my.hand().cardCount() == 6 && model.m_trumpCard.m_id > 0), "no deal");
			long balance = TestApp.session().balance();

			var bet = modal<SELSALIO.Game.Debertz.Modal.EVRONIADebertzBet>(seats);
			Assert.Equal(model.m_trumpCard.m_suit, (LGCardSuit)bet.m_suit);   // the turned-up suit, preselected
			bet.onButtonPassTouch();
			Assert.True(run(() => { foreach (Seat seat in seats) seat.play(); return UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Debertz.Modal.EVRONIADebertzBet>()?.m_suit == 0; }), "no second circle");
			bet = UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Debertz.Modal.EVRONIADebertzBet>();
			bet.onButtonSuit1Touch();
			int trump = bet.m_suit;
			Assert.NotEqual(model.m_trumpCard.m_suit, (LGCardSuit)trump);
			bet.onButtonBetTouch();
			Assert.True(run(() => my.hand().cardCount() == 9 && model.m_trumpSuit.m_suit == (LGCardSuit)trump && my.m_play), "no trump or second deal");

			playOut(view, seats, my.hand());
			paid(balance, 2);
		}
		finally { close(seats); }
	}

	// Joker, the short game of two: nine cards each, the program names trump in the trump dialog having seen three, both
	// bid with the bid buttons (the last not so that the bids add up to nine), then the tricks, a joker asking for the
	// highest of a suit when it leads and taking the trick when it follows.
	[Fact]
	public void JokerFromTheLobbyTile()
	{
		TestApp.open("joker");
		var seats = new List<Seat>();
		try
		{
			var view = table<SELSALIO.Game.Joker.EVRONIAJoker>("joker", 2, seats, (seat, user) =>
			{
				int state = user.I("state.on");
				if (state == 3)
					return E("turn", At("state", 3), At("bid", user.A("turn.bids").Split(',')[0]));
				List<int> offered = ids(user.A("turn.cards"));
				int card = offered.FirstOrDefault(c => c != 1 && c != 10, offered[0]);
				XElement last = seat.m_other.m_got.LastOrDefault(m => m.A("path").EndsWith("/turn_make"));
				bool lead = last == null || !last.Descendants("turn").Any(t => t.Attribute("card") != null) || last.Descendants("place").Any(p => p.Attribute("is_loop_winner") != null);
				return E("turn", At("state", 4), At("card", card), card == 1 || card == 10 ? At("bid", lead ? 11 : 1) : null);
			}, form => choose(TestApp.get<EVRONIASelectableGroup>(form, "m_gameTypeSelectable"), "7"));
			var model = (SELSALIO.Game.Joker.VELDETOJoker)view.m_model;
			var my = (SELSALIO.Game.Joker.Place.VELDETOJokerPlaceMy)model.placeMy();
			Assert.True(run(() => my.hand().cardCount() == 3 && model.m_cardSet.Split(',').Length == 6), "no deal of three, six held back");
			long balance = TestApp.session().balance();

			var trump = modal<SELSALIO.Game.Joker.Modal.EVRONIAJokerTrump>(seats);
			trump.onButtonSuit1Touch();
			trump.onButtonBetTouch();
			Assert.True(run(() => my.hand().cardCount() == 9 && model.m_trump.m_suit == LGCardSuit.LGCardSuitHearts), "no trump or full hand");
			Button[] bids = TestApp.get<Button[]>(view, "m_betButtons");
			Assert.True(run(() => { foreach (Seat seat in seats) seat.play(); return TestApp.get<GameObject>(view, "m_betPanel").activeSelf; }), "no bid buttons");
			Assert.Equal(10, bids.Count(b => b.gameObject.activeSelf));
			bids[1].onClick.Invoke();
			Assert.True(run(() => my.m_scoreOrder == 1), "the bid did not come back");

			playOut(view, seats, my.hand(), () =>
			{
				if (TestApp.get<GameObject>(view, "m_jokerPanel").activeSelf)
					TestApp.get<Button[]>(view, "m_jokerWantButtons")[0].onClick.Invoke();
				if (TestApp.get<GameObject>(view, "m_jokerAddPanel").activeSelf)
					TestApp.get<Button>(view, "m_jokerHighButton").onClick.Invoke();
			});
			Assert.Equal(9, model.m_places.Cast<SELSALIO.Game.Joker.Place.ILGMJokerPlace>().Sum(p => p.m_scoreRound));
			paid(balance, 2);
		}
		finally { close(seats); }
	}

	// Preference of three: ten cards each and two in the widow; the program bids six spades in the bid dialog, which keeps
	// the least bid when asked for one below it, and the others pass; the widow shown goes to the program, which lays two
	// cards away (confirming them in the dialog) and names six spades, the others whist and the ten tricks are played.
	[Fact]
	public void PreferenceFromTheLobbyTile()
	{
		TestApp.open("pref");
		var seats = new List<Seat>();
		try
		{
			var view = table<SELSALIO.Game.Pref.EVRONIAPref>("preference", 3, seats, (seat, user) => user.I("turn.gamestate") switch
			{
				1 => E("turn", At("gamestate", 1), At("set", -1)),
				4 => E("turn", At("gamestate", 4), At("set", -2)),
				7 => E("turn", At("gamestate", 7), At("set", ids(user.A("turn.set"))[0])),
				_ => null,
			});
			var model = (SELSALIO.Game.Pref.VELDETOPref)view.m_model;
			var my = (SELSALIO.Game.Pref.Place.VELDETOPrefPlaceMy)model.placeMy();
			Assert.True(run(() => my.hand().cardCount() == 10 && model.m_deck.cardCountNoGap() == 2), "no deal");
			long balance = TestApp.session().balance();

			var bid = modal<SELSALIO.Game.Pref.Modal.EVRONIAPrefBid>(seats);
			Assert.Equal(SELSALIO.Game.Pref.VELDETOPref.LGPrefOrder.LGPrefOrder1Spades, bid.m_minBid);
			bid.onSuitDownTouch();   // below the least bid: the dialog keeps it
			Assert.Equal(SELSALIO.Game.Pref.VELDETOPref.LGPrefOrder.LGPrefOrder1Spades, TestApp.get<SELSALIO.Game.Pref.VELDETOPref.LGPrefOrder>(bid, "m_bidValue"));
			bid.onBidTouch();

			Assert.True(run(() => { foreach (Seat seat in seats) seat.play(); return my.hand().cardCount() == 12 && cards(my.hand()).All(c => c.m_active); }), "the widow did not come");
			TestApp.run(() => false, 2.2);   // the widow's cards fly into the hand for two seconds
			foreach (EVRONIACard card in cards(my.hand()).Take(2).ToList())
				tap(card);
			modal<SELSALIO.Game.Pref.Modal.EVRONIAPrefVote>(seats).onButton1Touch();   // lay them away
			bid = modal<SELSALIO.Game.Pref.Modal.EVRONIAPrefBid>(seats, () => model.m_state == SELSALIO.Game.Pref.VELDETOPref.LGPrefState.LGPrefStateZakaz);
			Assert.Equal(10, my.hand().cardCount());
			bid.onBidTouch();
			Assert.True(run(() => { foreach (Seat seat in seats) seat.play(); return model.m_state == SELSALIO.Game.Pref.VELDETOPref.LGPrefState.LGPrefStateGame; }), "no whist");
			Assert.Equal(SELSALIO.Game.Pref.VELDETOPref.LGPrefOrder.LGPrefOrder1Spades, model.m_order);

			playOut(view, seats, my.hand());
			Assert.True(my.m_scoreGame == 20 || my.m_scoreGame < 0, "score " + my.m_scoreGame);   // six made is worth 20, a trick short loses 2
			paid(balance, 3);
		}
		finally { close(seats); }
	}

	// Thousand of three: seven cards each and the talon; the program bids the 100 it must, the next raises to 105 and
	// the last passes, the program raises to 110 in the bid dialog and the next passes; the talon shown goes to the
	// program, which gives a card to each (they see theirs), keeps its bid in the dialog and leads the tricks.
	[Fact]
	public void ThousandFromTheLobbyTile()
	{
		TestApp.open("tysacha");
		var seats = new List<Seat>();
		try
		{
			var view = table<SELSALIO.Game.Tysacha.EVRONIATysacha>("thousand", 3, seats, (seat, user) =>
				user.Element("bidding") is XElement bidding ? E("turn", At("type", "bidding"), bidding.I("min_bet") == 105 ? At("bet", 105) : At("pass", 1))
				: user.Element("changebet") is XElement change ? E("turn", At("type", "changebet"), At("bet", change.I("min_bet")))
				: user.Element("turn") is XElement turn ? E("turn", At("type", "kon"), At("card", ids(turn.A("cards"))[0])) : null);
			var model = (SELSALIO.Game.Tysacha.VELDETOTysacha)view.m_model;
			var my = (SELSALIO.Game.Tysacha.Place.VELDETOTysachaPlaceMy)model.placeMy();
			Assert.True(run(() => my.hand().cardCount() == 7 && my.m_scoreOrder == 100), "no deal");
			long balance = TestApp.session().balance();

			var bet = modal<SELSALIO.Game.Tysacha.Modal.EVRONIATysachaBet>(seats);
			Assert.Equal("110", bet.m_bet.text);
			bet.onButtonBetTouch();
			Assert.True(run(() => { foreach (Seat seat in seats) seat.play(); return my.hand().cardCount() == 10 && cards(my.hand()).All(c => c.m_active); }), "the talon did not come");
			List<EVRONIACard> give = cards(my.hand()).Take(2).ToList();
			var given = give.Select(c => c.m_model.m_id + ",0").ToList();   // the next seat sees the card it gets, not the other
			foreach (EVRONIACard card in give)
				tap(card);
			Assert.Equal(8, my.hand().cardCount());
			Assert.True(run(() => seats[0].m_other.got(m => m.A("path").EndsWith("/turn_make") && m.Descendants("turn").Any(t => given.Contains(t.A("cards")))) != null), "the next seat did not get its card");
			bet = modal<SELSALIO.Game.Tysacha.Modal.EVRONIATysachaBet>(seats, () => model.m_stage == SELSALIO.Game.Tysacha.VELDETOTysacha.stageStavka);
			Assert.Equal("110", bet.m_betMin.text);
			bet.onButtonBetTouch();

			playOut(view, seats, my.hand());
			Assert.Contains(my.m_scoreGame, new[] { 110, -110 });   // the bidder's bid made or lost
			paid(balance, 3);
		}
		finally { close(seats); }
	}

	// The stand-in's rules refuse what a seat was not offered: a move out of turn, a bid below the least one, a card laid
	// away that is not in hand, and in the tricks a card the led suit (or the trump) rules out; the round goes on with the
	// offered moves to its end. Three users on their own sockets at a Preference table.
	[Fact]
	public void MovesNotOfferedAreRefused()
	{
		TestApp.open("pref");
		var seats = new List<Seat>();
		try
		{
			var first = new Other();
			int t = first.table("preference", At("places", 3));
			for (int place = 1; place <= 3; place++)
				seats.Add(new Seat("preference", t, place, null, place == 1 ? first : null));
			foreach (Seat seat in seats)
				Assert.NotNull(seat.m_other.wait(m => m.A("path").EndsWith("/game_offer")));
			foreach (Seat seat in seats)
				seat.send("game_accept", null);
			var hands = seats.Select(seat => ids(seat.m_other.wait(m => m.A("path").EndsWith("/round_begin")).Element("users").Elements().First(u => u.I("id") == seat.m_other.m_id).A("cards.onhands"))).ToList();
			int[] seen = new int[3];
			Func<int, List<XElement>> offers = i => { seats[i].m_other.got(x => false); return seats[i].m_other.m_got.Where(m => m.A("path").EndsWith("/turn_offer") && m.Element("user").I("id") == seats[i].m_other.m_id).ToList(); };
			// the seat whose offer is not yet answered, and that offer's turn node
			Func<(int seat, XElement turn)> next = () =>
			{
				int i = -1;
				Assert.True(run(() => (i = Enumerable.Range(0, 3).FirstOrDefault(x => offers(x).Count > seen[x], -1)) >= 0), "no offer");
				return (i, offers(i)[seen[i]++].Element("user").Element("turn"));
			};
			Func<int, object[], int> make = (i, turn) => seats[i].send("turn_make", E("turn", turn)).I("error");

			var (bidder, offer) = next();
			Assert.Equal((0, 1), (bidder, offer.I("min_order")));
			Assert.Equal(9002025, make(1, new object[] { At("gamestate", 1), At("set", 1) }));   // not its turn
			Assert.Equal(0, make(0, new object[] { At("gamestate", 1), At("set", 1) }));
			Assert.Equal(2, next().turn.I("min_order"));
			Assert.Equal(9001008, make(1, new object[] { At("gamestate", 1), At("set", 1) }));   // below the least bid
			Assert.Equal(0, make(1, new object[] { At("gamestate", 1), At("set", -1) }));
			next();
			Assert.Equal(0, make(2, new object[] { At("gamestate", 1), At("set", -1) }));
			Assert.NotNull(next().turn.Attribute("pulling"));   // the widow, shown in the last pass
			hands[0].AddRange(ids(seats[0].m_other.m_got.Last(m => m.A("path").EndsWith("/turn_make")).Descendants("turn").First().A("widow")));
			Assert.Equal(9001008, make(0, new object[] { At("gamestate", 2), At("set", hands[0][0] + "," + hands[1][0]) }));   // not its card
			Assert.Equal(0, make(0, new object[] { At("gamestate", 2), At("set", hands[0][0] + "," + hands[0][1]) }));
			hands[0].RemoveRange(0, 2);
			next();
			Assert.Equal(0, make(0, new object[] { At("gamestate", 3), At("set", 1) }));
			for (int i = 1; i <= 2; i++)
			{
				next();
				Assert.Equal(0, make(i, new object[] { At("gamestate", 4), At("set", -2) }));
			}

			// the tricks: each seat lays its first offered card, once trying first one of its cards that isn't offered
			bool refused = false;
			for (int move = 0; move < 30; move++)
			{
				var (i, turn) = next();
				List<int> offered = ids(turn.A("set"));
				int closed = hands[i].FirstOrDefault(c => !offered.Contains(c));
				if (!refused && closed != 0)
				{
					refused = true;
					Assert.Equal(9001008, make(i, new object[] { At("gamestate", 7), At("set", closed) }));
				}
				Assert.Equal(0, make(i, new object[] { At("gamestate", 7), At("set", offered[0]) }));
				hands[i].Remove(offered[0]);
			}
			Assert.True(refused, "no card of another suit was tried");
			Assert.NotNull(seats[0].m_other.wait(m => m.A("path").EndsWith("/game_end")));
		}
		finally { close(seats); }
	}

	// Devatka of three: the whole 36-card deck dealt, the table showing its deck's label; the nine of diamonds opens and the
	// places lay by rank beside the field, a seat that can't being passed by; a card not offered can't be tapped; the first
	// out wins the round and the game, and the bets move in the balance.
	[Fact]
	public void DevatkaFromTheLobbyTile()
	{
		TestApp.open("devatka");
		var seats = new List<Seat>();
		try
		{
			var view = table<SELSALIO.Game.Devatka.EVRONIADevatka>("devatka", 3, seats, (seat, user) => E("turn", At("set", ids(user.A("turn.set"))[0])),
				form => choose(TestApp.get<EVRONIASelectableGroup>(form, "m_deckSelectable"), "0"));
			var my = (SELSALIO.Game.Devatka.Place.VELDETODevatkaPlaceMy)view.m_model.placeMy();
			Assert.True(run(() => my.m_hand.cardCount() == 12), "no deal");
			Text[] labels = view.m_field.transform.parent.GetComponentsInChildren<Text>(true);
			Assert.Equal(new[] { true, false, false }, labels.Take(3).Select(t => t.gameObject.activeSelf));
			long balance = TestApp.session().balance();
			playOut(view, seats, my.m_hand);
			paid(balance, 3);
		}
		finally { close(seats); }
	}

	// Devatka joined from the room: the program takes the second place of a table the others opened, and the third user sits
	// as soon as the creator hears of the program's seat, so its seat's push comes with the program's own reply, before the
	// table's seat views start; each seat is entered once, and the game is played to its result dialog, which names each seat's
	// player.
	[Fact]
	public void DevatkaJoinedAsTheLastSeatSits()
	{
		TestApp.open("devatka");
		Other a = new Other(), b = new Other();
		var seats = new List<Seat>();
		Func<Seat, XElement, XElement> answer = (seat, user) => E("turn", At("set", ids(user.A("turn.set"))[0]));
		try
		{
			int t = a.table("devatka", At("places", 3), At("bet", 2500), At("turntime", 20), At("roundtime", 60), At("deck", 0));
			TestApp.logon();
			TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == "devatka").onButtonPress();
			LGSRoomQuick room = null;
			Assert.True(run(() => (room = TestApp.scene() as LGSRoomQuick) != null && room.m_room.m_tables.ContainsKey(t)), "the room did not list the table");
			room.GetComponentsInChildren<EVRONIAQuickTableCell>().First(c => (c.getItem() as VELDETOTable)?.m_id == t).onCellTouch();
			room.onJoin();
			Assert.True(run(() => a.got(m => m.A("path").EndsWith("/table_update") && m.I("player_add.user.id") is int id && id != 0 && id != a.m_id) != null), "the program did not sit");
			b.sit("devatka", t, 3);
			seats.Add(new Seat("devatka", t, 1, answer, a));
			seats.Add(new Seat("devatka", t, 3, answer, b));
			modal<SELSALIO.Game.Common.Modal.EVRONIAGameVoteBegin>(seats).onButtonOk();
			foreach (Seat seat in seats)
				seat.m_other.send(seat.m_path + "game_accept");
			var view = TestApp.scene().GetComponentInChildren<SELSALIO.Game.Devatka.EVRONIADevatka>();
			var my = (SELSALIO.Game.Devatka.Place.VELDETODevatkaPlaceMy)view.m_model.placeMy();
			Assert.True(run(() => view.m_model.isGameRun() && my.m_hand.cardCount() == 12), "no deal");
			playOut(view, seats, my.m_hand);
			var result = modal<SELSALIO.Game.Common.Modal.EVRONIAGameResult>(seats);
			// each row names its player: the one seated before the program, the program and the one after it
			string[] nicks = { a.m_nick, VELDETOUser.lgMe().m_nick, b.m_nick };
			Func<string[]> rows = () => TestApp.get<SELSALIO.Game.Common.Modal.EVRONIAGameResultElement[]>(result, "Player").Where(r => r.gameObject.activeSelf).Select(r => r.Nick.text).OrderBy(n => n).ToArray();
			Assert.True(run(() => rows().SequenceEqual(nicks.OrderBy(n => n))), "the result names " + string.Join(",", rows()));
		}
		finally { close(seats); a.Dispose(); b.Dispose(); }
	}
}
