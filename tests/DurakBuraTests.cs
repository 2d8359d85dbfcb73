using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Game.Durak.Place;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static StandInServer.X;

// Durak and Bura from the program's start: the lobby tile, the room's create or join, the begin vote, and the game
// through the program's own table view, seat views and card views, to its end. The rules run in each client and the
// server stand-in relays the packets, so the other seat is another user on its own socket that sends what a client
// would: the moves the program's own rules list for that seat (its cards come through the relayed deal).
[Collection("LGEventManager")]
public class DurakBuraTests
{
	static bool run(Func<bool> until, double seconds = 20) { return TestApp.run(until, seconds); }

	static T game<T>() where T : EVRONIAGame { return TestApp.scene() is LGSGame ? TestApp.scene().GetComponentInChildren<T>(true) : null; }

	// Create in the room of that handle, from its lobby tile: the program sits at place 1 of the table it opened.
	static T create<T>(string handle, Action<SELSALIO.Game.Common.Convention.EVRONIAGameConvention> choose = null) where T : EVRONIAGame
	{
		TestApp.createFromTile(handle, choose);
		Assert.True(run(() => game<T>()?.m_model?.placeMy() != null), "the creator was not seated");
		return game<T>();
	}

	// The other user sits at place 2, both are offered the game and accept it: the program through the begin vote's OK.
	static Seat begin(EVRONIAGame view, Other other)
	{
		var table = (SELSALIO.Models.VELDETOTable)TestApp.scene().context();
		var seat = new Seat(other, table.m_handle, table.m_id, 2);
		EVRONIAGameVoteBegin vote = null;
		Assert.True(run(() => (vote = UnityEngine.Object.FindObjectOfType<EVRONIAGameVoteBegin>()) != null), "no begin vote");
		vote.onButtonOk();
		seat.table("game_accept");
		Assert.True(run(() => view.m_model.isGameRun()), "the game did not begin");
		return seat;
	}

	// The other seat: a user on its own socket that sends its game packets and answers the program's votings.
	sealed class Seat
	{
		public readonly Other m_other;
		public readonly string m_path;
		public readonly int m_place;

		public Seat(Other other, string handle, int id, int place)
		{
			m_other = other;
			m_place = place;
			m_path = "/" + handle + "/1/" + id + "/";
			other.sit(handle, id, place);
			table("game_ready");
		}

		public XElement table(string what, params XElement[] data) { return m_other.send(m_path + what, data); }

		public void send(XElement packet) { table("game", E("data", packet)); }

		// The program's voting reaches this seat; it accepts, as its own rules would (they are the program's).
		public void accept(string subject)
		{
			XElement request = m_other.push(m_path + "voting_request");
			Assert.True(request != null && request.A("user.data.subject") == subject, "no " + subject + " voting came");
			m_other.m_got.Remove(request);
			Assert.Null(table("voting_accept", E("data", At("subject", subject))).Element("error"));
		}

		// Whether the program sent a packet of that name since the last look (a name no packet has: none).
		public bool sent(string name, Func<XElement, bool> which = null)
		{
			XElement m = m_other.got(x => x.A("path") == m_path + "game" && x.Element("data")?.Elements().FirstOrDefault(p => p.Name.LocalName == name && (which == null || which(p))) != null);
			m_other.m_got.RemoveAll(x => x.A("path") == m_path + "game");
			return m != null;
		}
	}

	// What a user does on a card: a tap where it lies, as player/Program.cs tap passes it to the piece.
	static void tap(VELDETOCard card)
	{
		EVRONIACard v = (EVRONIACard)card.m_view;
		Vector2 at = (Vector2)v.transform.position / LGApplication.app().scale();
		v.touchesBegan(at);
		v.touchesEnded(at);
	}

	// A touch on the table where a free place lies, through the game view's pointer handlers (Program.cs touch).
	static void touch(EVRONIAGame view, Component place)
	{
		var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerId = -1, position = place.transform.position };
		view.onPointerDown(pointer);
		view.onPointerUp(pointer);
	}

	// A press on one object let go over another, through the game view's pointer handlers.
	static void slide(EVRONIAGame view, Component from, Component to)
	{
		view.onPointerDown(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerId = -1, position = from.transform.position });
		view.onPointerUp(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerId = -1, position = to.transform.position });
	}

	// The seat's button of that name when it shows.
	static Button button(EVRONIAGame view, string name)
	{
		return view.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == name && b.gameObject.activeInHierarchy);
	}

	// Runs the program until what the table shows stays the same for a moment (packets and the seats' own answers
	// come and go), and tells whether it changed.
	static bool settle(Func<string> state)
	{
		string first = state(), last = first;
		DateTime quiet = DateTime.Now;
		TestApp.run(() =>
		{
			string now = state();
			if (now != last) { last = now; quiet = DateTime.Now; }
			return (DateTime.Now - quiet).TotalSeconds > 0.4;
		}, 15);
		return last != first;
	}

	static List<int> hand(VELDETODurak durak, int place) { return ((VELDETODurakPlace)durak.placeById(place)).m_hand.cards().Select(c => c.m_id).ToList(); }

	static bool gap(VELDETODurak durak) { return durak.m_field.cards().Any(c => c == null || c.m_gap); }

	// A podkidnoy table of 24 cards created from the lobby and played to its end by the program's table: the
	// deal, attacks by a tap (twice: choose, then play on the one free place), a card tapped out of turn that
	// stays in the hand, beats (a tap on the card, a touch on its free place), takes by the red button, passes by
	// the green one, each bout's end (the trash or the taker's hand, hands topped up from the deck), the last
	// pass, the finish voting the other seat accepts, the result dialog and the bet paid out of the balance.
	[Fact]
	public void DurakIsPlayedFromTheLobbyToItsResult()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			TestApp.logon();
			long balance = TestApp.session().balance();
			EVRONIADurak view = create<EVRONIADurak>("durak2_podkidnoy", form =>
			{
				// the 24-card deck: a tap on its option
				TestApp.get<EVRONIASelectableGroup>(form, "m_gameTypeSelectable").setSelected("2");
			});
			Seat seat = begin(view, other);
			var durak = (VELDETODurak)view.m_model;
			int me = durak.placeMy().m_id, it = seat.m_place;
			Assert.True(run(() => hand(durak, me).Count == 6 && hand(durak, it).Count == 6), "no deal");
			Assert.Equal(11, durak.m_deck.cardCount());
			Assert.True(seat.sent("ShuffleDeck"), "the deck was not relayed");

			Func<string> state = () => string.Join(";", durak.current(), durak.next(), durak.takes(), string.Join(",", hand(durak, me)), string.Join(",", hand(durak, it)),
				string.Join(",", durak.m_field.cards().Select(c => c == null || c.m_gap ? 0 : c.m_id)), durak.m_deck.cardCount(), durak.m_trash.cardCount(), durak.isGameRun());
			var done = new HashSet<string>();
			bool refused = false;
			var adapter = (LGADurak)durak.m_adapterHelper;
			VELDETOCardHand held = ((VELDETODurakPlace)durak.placeById(me)).m_hand;
			// a move is done once the table shows it (the packet went round through the server)
			Action<string, Func<bool>> seen = (what, shown) => { if (run(shown, 5)) done.Add(what); };
			for (int step = 0; step < 300 && adapter.m_state != LGADurak.LGADurakState.LGADurakStateAfterEnd; step++)
			{
				settle(state);
				Dictionary<int, List<int>> avail = durak.getAvail();
				bool field = durak.m_field.cardCount() > 0;
				List<int> mine = hand(durak, me).Where(avail.ContainsKey).ToList(), its = hand(durak, it).Where(avail.ContainsKey).ToList();
				if (durak.next() == me && !field && !refused)
				{
					// out of turn: my cards are not active while the other seat is to attack, so a tap plays nothing
					seat.sent("-");
					tap(held.cardAt(0));
					Assert.False(settle(state), "a card tapped out of turn was played");
					Assert.False(seat.sent("Turn"), "a card tapped out of turn was sent");
					refused = true;
				}
				if (durak.next() == me && gap(durak) && durak.takes() == 0)
				{
					// defending: the red button once, then beats where I can (the red shows once my answers are in)
					int beat = mine.FirstOrDefault();
					if ((beat == 0 || !done.Contains("take")) && button(view, "m_buttonRed") is Button red)
					{
						red.onClick.Invoke();
						seen("take", () => durak.takes() == 1);
					}
					else if (beat != 0 && done.Contains("take"))
					{
						tap(held.cardFind(beat));
						if (avail[beat].Count == 1)
							tap(held.cardFind(beat));
						else
							touch(view, ((EVRONIADurakPlaceMy)durak.placeMy().m_view).m_hand.m_availCards[0]);
						seen("beat", () => durak.m_field.cardFind(beat) != null);
					}
				}
				else if (durak.next() != me && durak.current() == me && !field && mine.Count > 0)
				{
					if (!done.Contains("slide") && mine.Count > 1 && mine.Count == held.cardCount())
					{
						// a press on my top card let go over my first is no tap, and the hand still takes the taps that follow:
						// two on the first card play it
						var cards = held.cards().Select(c => (EVRONIACard)c.m_view).OrderBy(v => v.transform.GetSiblingIndex()).ToList();
						int first = cards.First().m_model.m_id;
						slide(view, cards.Last(), cards.First());
						touch(view, cards.First());
						touch(view, cards.First());
						Assert.True(run(() => durak.m_field.cardFind(first) != null, 5), "the hand took no tap after a press let go over another card");
						done.Add("attack");
						done.Add("slide");
						continue;
					}
					// attacking: choose the card, play it on its one place
					tap(held.cardFind(mine[0]));
					tap(held.cardFind(mine[0]));
					seen("attack", () => durak.m_field.cardFind(mine[0]) != null);
				}
				else if (durak.next() != me && field && (!gap(durak) || durak.takes() == 1) && button(view, "m_buttonGreen") is Button green)
				{
					// the other seat beat all or takes: I pass rather than throw in, and the bout ends
					green.onClick.Invoke();
					seen("pass", () => durak.m_field.cardCount() == 0);
				}
				else
				{
					if (durak.next() == it && gap(durak) && durak.takes() == 0)
						seat.send(its.Count > 0 ? turn(avail, its[0], it) : E("Take", At("player", it - 1)));
					else if (durak.next() != it && durak.current() == it && !field && its.Count > 0)
						seat.send(turn(avail, its[0], it));
					else if (durak.next() != it && field && (!gap(durak) || durak.takes() == 1))
						seat.send(E("Pass", At("player", it - 1)));
					else
						continue;
					string before = state();
					run(() => state() != before, 5);
				}
			}
			Assert.True(new[] { "attack", "beat", "take", "pass" }.All(done.Contains), "not every move came up: " + string.Join(",", done));
			Assert.True(refused, "no card was tapped out of turn");

			// the last pass ends the game: the finish voting, the result, the bet paid out
			seat.accept("finish");
			Assert.True(run(() => UnityEngine.Object.FindObjectOfType<EVRONIAGameResult>() != null), "no result dialog");
			// two players: the winner takes both bets, a draw gives each his own back
			int bet = durak.m_convention.m_bet;
			Assert.True(run(() => won().Contains(money(TestApp.session().balance() - balance))), "the bet was not paid out as the result shows");
			long cash = TestApp.session().balance() - balance;
			Assert.Contains(cash, new long[] { 0, bet, -bet });
			Assert.Equal(new[] { money(Math.Abs(cash)), money(-Math.Abs(cash)) }, won());
		}
		finally { TestApp.close(); }
	}

	// A team table (durak2_teams) created from the lobby seats four: the table layout of a team game (key 22) with its
	// four seat templates and the team backs, my seat view at the bottom and a seat view at each of the others', the
	// begin vote of four and the deal of six cards each that the program, at place 1, shuffles for all.
	[Fact]
	public void DurakTeamTableSeatsFourFromTheLobby()
	{
		TestApp.open("durak");
		var others = new[] { new Other(), new Other(), new Other() };
		try
		{
			TestApp.logon();
			EVRONIADurak view = create<EVRONIADurak>("durak2_teams");
			Assert.Equal(4, view.m_model.placeCount());
			Assert.True(view.m_model.m_convention.m_teamplay);
			var table = (SELSALIO.Models.VELDETOTable)TestApp.scene().context();
			var seats = new List<Seat>();
			for (int i = 0; i < 3; i++)
				seats.Add(new Seat(others[i], table.m_handle, table.m_id, i + 2));
			EVRONIAGameVoteBegin vote = null;
			Assert.True(run(() => (vote = UnityEngine.Object.FindObjectOfType<EVRONIAGameVoteBegin>()) != null), "no begin vote");
			vote.onButtonOk();
			foreach (Seat seat in seats)
				seat.table("game_accept");
			var durak = (VELDETODurak)view.m_model;
			Assert.True(run(() => Enumerable.Range(1, 4).All(p => hand(durak, p).Count == 6)), "no deal of six each");
			Assert.Equal(11, durak.m_deck.cardCount());   // and the trump under it

			Transform layout = view.transform.Find("Table_22(Clone)");
			Assert.NotNull(layout);
			Assert.True(TestApp.get<GameObject>(view, "back22P").activeSelf, "the team back is not shown");
			for (int i = 0; i < 4; i++)
			{
				SELSALIO.Views.UI.EVRONIATemplate template = layout.Find("Place" + i).GetComponent<SELSALIO.Views.UI.EVRONIATemplate>();
				Assert.NotNull(template);
			}
			Assert.IsType<EVRONIADurakPlaceMy>(durak.placeMy().m_view);
			Assert.Equal(3, Enumerable.Range(1, 4).Count(p => durak.placeById(p).m_view is EVRONIADurakPlace));
		}
		finally
		{
			TestApp.close();
			foreach (Other other in others)
				other.Dispose();
		}
	}

	// The other seat's packets go through the program's rules as its own do: a card it plays out of turn stays in
	// its hand and off the table, and a claim that the game is over while it runs is declined (the voting closes
	// without a result, the game and the balance stay as they were).
	[Fact]
	public void DurakChecksTheOtherSeatsMovesAndClaims()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			TestApp.logon();
			long balance = TestApp.session().balance();
			EVRONIADurak view = create<EVRONIADurak>("durak2_perevodnoy");
			Seat seat = begin(view, other);
			var durak = (VELDETODurak)view.m_model;
			int me = durak.placeMy().m_id, it = seat.m_place;
			Assert.True(run(() => hand(durak, it).Count == 6), "no deal");
			Func<string> state = () => string.Join(";", durak.current(), durak.next(), string.Join(",", hand(durak, me)), string.Join(",", hand(durak, it)), durak.m_field.cardCount());
			settle(state);

			// the attacker is to play first: a card of the other seat's at the attack's place, out of turn if I attack
			int card = hand(durak, it)[0], attacker = durak.current();
			string before = state();
			seat.send(E("Turn", At("card", card), At("place", attacker == it ? 1 : 0), At("player", it - 1)));
			settle(state);
			Assert.Equal(before, state());
			Assert.Contains(card, hand(durak, it));
			Assert.Equal(0, durak.m_field.cardCount());

			// the end claimed by the other seat: all the pot for it
			int bet = durak.m_convention.m_bet;
			seat.table("voting_request", E("data", At("subject", "finish"), E("result",
				E("user", At("id", other.m_id), At("score", 1), At("win", 2 * bet)), E("user", At("id", TestApp.session().id()), At("score", 0), At("win", 0)))));
			Assert.NotNull(other.push(seat.m_path + "voting_decline"));
			XElement close = other.push(seat.m_path + "voting_close");
			Assert.Equal(0, close.I("data.result"));
			settle(state);
			Assert.True(durak.isGameRun());
			Assert.Null(UnityEngine.Object.FindObjectOfType<EVRONIAGameResult>());
			Assert.Equal(balance, TestApp.session().balance());
		}
		finally { TestApp.close(); }
	}

	// What the result dialog's rows show each player won, highest first (cash in hundredths as "0.00").
	static string[] won()
	{
		EVRONIAGameResult result = UnityEngine.Object.FindObjectOfType<EVRONIAGameResult>();
		return TestApp.get<EVRONIAGameResultElement[]>(result, "Player").Where(r => r.gameObject.activeSelf).Select(r => r.GameResult.text).ToArray();
	}

	static string money(long cash) { return (cash / 100.0).ToString("0.00"); }

	// A Turn packet as the client writes it: the first place the rules list for the card, even places below 11 adding.
	static XElement turn(Dictionary<int, List<int>> avail, int card, int place)
	{
		int at = avail[card][0];
		return E("Turn", At("card", card), At("place", at), At("player", place - 1), at < 11 && at % 2 == 0 ? At("adding", "yes") : null);
	}

	static List<int> hand(VELDETOBura bura, int place) { return ((SELSALIO.Game.Bura.Place.VELDETOBuraPlace)bura.placeById(place)).m_hand.cards().Select(c => c.m_id).ToList(); }

	// A Bura table created from the lobby: the deal, the lead by taps (choose, play) and the answer, the trick to
	// its winner's pile and the hands topped up; a card sent out of turn is refused (the program reloads the saved
	// game); games are played again at the same table until the program's hand comes whole as a combo, which it
	// sends by itself and the rules play on both sides; then the program claims Bura with the green button on its
	// lead, the rules count the claim (no more than 30 points in the tricks: four penalty points, past the table's
	// maximum) and the game ends with the finish voting, the result dialog and the bet paid out.
	[Fact]
	public void BuraIsPlayedFromTheLobbyToAClaimedEnd()
	{
		TestApp.open("bura");
		using Other other = new Other();
		try
		{
			TestApp.logon();
			long balance = TestApp.session().balance();
			EVRONIABura view = create<EVRONIABura>("bura");
			Seat seat = begin(view, other);
			var bura = (VELDETOBura)view.m_model;
			int me = bura.placeMy().m_id, it = seat.m_place;
			Assert.True(run(() => hand(bura, me).Count == 3 && hand(bura, it).Count == 3), "no deal");
			Assert.Equal(29, bura.m_deck.cardCount());
			Func<string> state = () => string.Join(";", bura.current(), bura.next(), string.Join(",", hand(bura, me)), string.Join(",", hand(bura, it)),
				bura.m_field.cardCountNoGap(), bura.m_deck.cardCount(), bura.isGameRun());

			// out of turn: the other seat's card while I lead
			Assert.Equal(me, bura.next());
			int wrong = hand(bura, it)[0];
			seat.sent("TimerAsk");
			seat.send(E("Turn", At("cards", wrong), At("player", it - 1)));
			Assert.True(run(() => seat.sent("TimerAsk")), "the program did not reload the saved game");
			Assert.Equal(0, bura.m_field.cardCountNoGap());
			Assert.Contains(wrong, hand(bura, it));

			// tricks until the program has played a combo of its own and I lead after a trick: I lead a card, the other
			// seat answers with one that does not beat it where it can (and I beat its lead where I can); a hand that
			// comes whole as a combo goes out by itself once the trick's end is shown (three trumps: Bura, the game
			// ends; else the other seat answers its three cards and the trick's points go to its winner); the other
			// seat's combo goes out as its client sends it (I answer it with all my cards). A game that ends is followed
			// by the next at the same table
			var adapter = (LGABura)bura.m_adapterHelper;
			VELDETOCardHand held = ((VELDETOBuraPlace)bura.placeById(me)).m_hand;
			Func<int> piled = () => new[] { me, it }.Sum(p => ((VELDETOBuraPlace)bura.placeById(p)).m_trick.cardCount());
			Func<int> counted = () => new[] { me, it }.Sum(p => bura.placeById(p).m_scoreRound);
			Func<int, bool> combo = p => bura.getAvail().Any(m => m.Count >= 5 && m[0] == p - 1);
			int[] order = { 6, 7, 8, 9, 11, 12, 13, 10, 14 };   // Bura's ranks, low to high
			Func<int, int, bool> beats = (answer, lead) =>
			{
				VELDETOCard x = VELDETOCard.card(answer), y = VELDETOCard.card(lead);
				return x.m_suit == y.m_suit ? Array.IndexOf(order, (int)x.m_value) > Array.IndexOf(order, (int)y.m_value) : x.m_suit == bura.m_trump.m_suit;
			};
			Func<int, int> worth = c => new[] { 0, 0, 0, 0, 0, 0, 0, 0, 10, 2, 3, 4, 11 }[(c - 1) % 13];   // 10, J, Q, K, A
			List<int> mine = null;   // the combo my hand came to at a trick's end
			int score = 0;           // the other seat's game score then
			bool played = false;
			for (int game = 0; ; game++)
			{
				Assert.True(game < 12, "the program held no combo in twelve games");
				for (int step = 0; step < 60 && (adapter.m_state == 2 || mine != null) && !(played && mine == null && bura.next() == me && bura.m_field.cardCountNoGap() == 0 && piled() > 0 && bura.m_deck.cardCount() > 0 && !combo(it)); step++)
				{
					int next = bura.next(), lead = bura.m_field.cardCountNoGap() == 0 ? 0 : bura.m_field.cards().First(c => c != null && !c.m_gap).m_id;
					List<int> moves = bura.getAvail().Where(m => m.Count == 1 && hand(bura, next).Contains(m[0])).Select(m => m[0]).ToList();
					string before = state();
					if (mine != null)
					{
						int pile = piled(), sum = counted();
						Assert.True(run(() => seat.sent("Combo", p => p.A("cards") == string.Join(",", mine) && p.I("combo") == mine[1])), "the program did not send its combo");
						if (mine[1] == 1)
						{
							Assert.True(run(() => adapter.m_state == 5), "three trumps did not end the game");
							Assert.Equal(me - 1, bura.buraClaim());
							Assert.Equal(score + 4, bura.placeById(it).m_scoreGame);
						}
						else
						{
							Assert.True(run(() => bura.m_field.cardCountNoGap() == 3 && bura.next() == it), "the combo was not played");
							List<int> answer = bura.getAvail().First();
							seat.send(E("Turn", At("cards", string.Join(",", answer)), At("player", it - 1)));
							Assert.True(run(() => piled() == pile + 6), "the combo's trick did not end");
							Assert.Equal(sum + mine.Skip(2).Select(c => -c).Concat(answer).Sum(worth), counted());
						}
						mine = null;
						played = true;
						settle(state);
						continue;
					}
					if (combo(it))   // the other seat's combo goes out as its client sends it, whoever leads
					{
						List<int> its = bura.getAvail().First(m => m.Count >= 5 && m[0] == it - 1);
						seat.send(E("Combo", At("cards", string.Join(",", its)), At("combo", its[1]), At("player", it - 1)));
					}
					else if (next == it && moves.Count == 0)   // nothing to answer with: the other seat claims, the game ends
					{
						seat.send(E("Bura", At("player", it - 1)));
						Assert.True(run(() => adapter.m_state == 5), "the other seat's claim did not end the game");
						break;
					}
					else if (next == it)
						seat.send(E("Turn", At("cards", lead == 0 ? moves[0] : moves.OrderBy(m => beats(m, lead)).First()), At("player", it - 1)));
					else if (moves.Count == 0)   // its combo on the table: all my cards answer it
					{
						Button all = null;
						Assert.True(run(() => (all = button(view, "m_buttonRed")) != null), "no red button for the answer");
						all.onClick.Invoke();
					}
					else
					{
						int card = lead == 0 ? moves[0] : moves.OrderBy(m => !beats(m, lead)).First();
						tap(held.cardFind(card));   // chosen
						tap(held.cardFind(card));   // on the table
						button(view, "m_buttonGreen")?.onClick.Invoke();   // it could grow into a longer move: turn (a move that went out hid it)
					}
					run(() => state() != before, 5);
					if ((mine = bura.getAvail().FirstOrDefault(m => m.Count >= 5 && m[0] == me - 1)) != null)
						score = bura.placeById(it).m_scoreGame;
					settle(state);
				}
				if (adapter.m_state == 2 && played && bura.next() == me && bura.m_field.cardCountNoGap() == 0 && piled() > 0 && bura.m_deck.cardCount() > 0)
					break;
				// a claim or the last trick ended the game: play again
				Assert.True(adapter.m_state == 5, "the game neither ended nor came back to my lead");
				seat.accept("finish");
				EVRONIAGameResult result = null;
				Assert.True(run(() => (result = UnityEngine.Object.FindObjectOfType<EVRONIAGameResult>()) != null), "no result dialog");
				Assert.True(run(() => TestApp.session().balance() != balance), "the bet was not paid out");
				balance = TestApp.session().balance();
				result.onButtonPlayAgainTouch();
				seat.table("game_accept");
				Assert.True(run(() => hand(bura, me).Count == 3 && hand(bura, it).Count == 3 && piled() == 0 && adapter.m_state == 2), "the next game was not dealt");
				settle(state);
			}
			// each trick went to its winner's pile and the hands were topped up from the deck
			Assert.Equal(new[] { 3, 3 }, new[] { hand(bura, me).Count, hand(bura, it).Count });
			Assert.Equal(29 - piled(), bura.m_deck.cardCount());

			// the claim: the green button on my lead, counted by the rules
			Button green = null;
			Assert.True(run(() => (green = button(view, "m_buttonGreen")) != null), "no green button on my lead");
			int points = bura.placeMy().m_scoreRound;
			green.onClick.Invoke();
			Assert.True(run(() => bura.buraClaim() == me - 1), "the claim did not come back");
			Assert.Equal(points > 30 ? 0 : 4, bura.placeMy().m_scoreGame);
			Assert.Equal(points > 30 ? 2 : 0, bura.placeById(it).m_scoreGame);

			seat.accept("finish");
			Assert.True(run(() => UnityEngine.Object.FindObjectOfType<EVRONIAGameResult>() != null), "no result dialog");
			int bet = bura.m_convention.m_bet;
			Assert.True(run(() => TestApp.session().balance() == balance + (points > 30 ? bet : -bet)), "the bet was not paid out");
			Assert.Equal(new[] { money(bet), money(-bet) }, won());
		}
		finally { TestApp.close(); }
	}
}
