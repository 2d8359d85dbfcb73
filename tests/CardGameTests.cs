using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;
using StandInServer;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static StandInServer.X;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class CardGameTests
{
	public class BuraView : TestView, ILGVBura
	{
		public void updateBura() { }
		public void comboTry() { }
	}

	public class DurakView : TestView, ILGVDurak
	{
		public void takeStart() { }
		public void updateDurak(int value) { }
		public void takeFinish() { }
		public void takeAdd(ILGVCard card) { }
	}

	// A game view without its layout prefab: no seat prefabs, and the convention panel.
	public class TestView : EVRONIAGame
	{
		public static TestView s_last;
		public bool m_offered;
		protected override void onGameBeginOffer() { m_offered = true; }
		protected override void onAwake()
		{
			s_last = this;
			placeWPrefabs = placePPrefabs = placeViewPrefabs = new EVRONIAObject[0];
			m_grid = new GameObject("Grid").AddComponent<EVRONIAGrid>();
			m_grid.transform.SetParent(transform, false);
			base.onAwake();
		}
	}

	// The view of the server-run card games' tables, as their prefabs would answer.
	public class CardView : TestView, ILGVDebertz, SELSALIO.Game.Tysacha.ILGVTysacha, ILGVJoker
	{
		public void showBetMake(SELSALIO.Game.Debertz.Place.VELDETODebertzPlaceMy place, int s1, int s2, int s3) { }
		public void showBetPass(SELSALIO.Game.Debertz.Place.VELDETODebertzPlaceMy place, int s1, int s2, int s3) { }
		public void showReplace(SELSALIO.Game.Debertz.Place.VELDETODebertzPlaceMy place) { }
		public void showBetMake(SELSALIO.Game.Joker.Place.VELDETOJokerPlaceMy place, int min, int max, int forbidden) { }
		public void showTrump(SELSALIO.Game.Joker.Place.VELDETOJokerPlaceMy place) { }
		public void showJoker(SELSALIO.Game.Joker.Place.VELDETOJokerPlaceMy place) { }
		public void showJokerAdd(SELSALIO.Game.Joker.Place.VELDETOJokerPlaceMy place) { }
		public void showJokerTip(int tip) { }
		public void hideJokerTip() { }
	}

	public interface IAnyPlace : ILGVDurakPlaceMy, ILGVBuraPlaceMy, ILGVDebertzPlace, ILGVTysachaPlace, ILGVTysachaPlaceMy, ILGVJokerPlace { }
	public interface IAnyCards : ILGVCardCollection, ILGVCardTrump, ILGVCardTrash, ILGVCardDeck { }

	// Records a view's calls with their first argument: "cardsPropertyActive 3,7".
	public class Calls : DispatchProxy
	{
		public static List<string> s_calls = new List<string>();

		protected override object Invoke(MethodInfo method, object[] args)
		{
			s_calls.Add(method.Name + (args.Length > 0 && args[0] != null ? " " + (args[0] is VELDETOCardCollection c ? c.toString() : args[0].ToString()) : ""));
			if (method.ReturnType == typeof(string)) return "";
			return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
		}
	}

	static VELDETOTable s_table;

	// My place 1 and others at a table of a server-run game; the adapter enters me as a player with the convention.
	static T serverGame<T>(string handle, int places, params (string, string)[] convention) where T : LGAGame, new()
	{
		VELDETOTable table = s_table = new VELDETOTable(handle, 1, 1);
		for (int pid = 1; pid <= places; pid++)
			table.m_places.Add(new VELDETOPlace(pid, pid == 1 ? VELDETOUser.lgMe() : VELDETOUser.lgUser(7000 + pid)));
		EVRONIAGameWindow window = new GameObject("Window").AddComponent<EVRONIAGameWindow>();
		typeof(EVRONIAGameWindow).GetField("m_backload", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new GameObject("Backload"));
		CardView view = prefab<CardView>(handle);
		window.setGameView(view);
		LGData data = new LGData("table_data");
		LGData conv = data.nodeAdd("convention");
		conv.attrAddInt("places", places);
		foreach (var (k, v) in convention)
			conv.attrAdd(k, v);
		data.nodeAdd("data.users");
		data.nodeAdd("data.game");
		T adapter = new T();
		adapter.rootView(window);
		adapter.rootCreate(null);
		adapter.rootPlayerEnter(null, table, table.m_places[0], data);
		VELDETOGame model = TestView.s_last.m_model;
		foreach (VELDETOGamePlace place in model.m_places)
		{
			place.m_view = (ILGVGamePlace)DispatchProxy.Create(typeof(IAnyPlace), typeof(Calls));
			views(place);
		}
		views(model);
		Calls.s_calls.Clear();
		return adapter;
	}

	// Every card collection the object holds gets a recording view.
	static void views(object owner)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			object cards = f.GetValue(owner);
			FieldInfo view = cards?.GetType().GetField("m_view");
			if (view != null && view.FieldType.IsAssignableFrom(typeof(IAnyCards)) && !(cards is VELDETOGamePlace))
				view.SetValue(cards, DispatchProxy.Create(typeof(IAnyCards), typeof(Calls)));
		}
	}

	// A push's users: ("id", "7002", "cards.deal", "1,2") per user, in place order.
	static LGData push(string name, params string[][] users)
	{
		LGData data = new LGData(name);
		LGData parent = name.StartsWith("round_") ? data.nodeAdd("users") : data;
		foreach (string[] attrs in users)
		{
			LGData user = parent.nodeAdd("user");
			for (int i = 0; i + 1 < attrs.Length; i += 2)
				user.attrAdd(attrs[i], attrs[i + 1]);
		}
		return data;
	}

	static string me() => VELDETOUser.lgMe().m_id.ToString();

	// The second seat: a guest on its own socket to the stand-in, framing packs as LGSession does.
	class RawSeat
	{
		ClientWebSocket m_ws = new ClientWebSocket();
		int m_seq;
		public ConcurrentQueue<XElement> m_in = new ConcurrentQueue<XElement>();
		public List<XElement> m_got = new List<XElement>();
		public int m_id;
		public string m_path;

		public RawSeat()
		{
			var server = (Microsoft.AspNetCore.Builder.WebApplication)typeof(TestApp).GetField("s_server", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			m_ws.ConnectAsync(new Uri("ws" + GameServer.address(server).Substring(4) + "/sock"), CancellationToken.None).Wait();
			new Thread(() =>
			{
				List<byte> buf = new List<byte>();
				byte[] chunk = new byte[16384];
				try
				{
					while (m_ws.State == WebSocketState.Open)
					{
						WebSocketReceiveResult r = m_ws.ReceiveAsync(chunk, CancellationToken.None).Result;
						buf.AddRange(new ArraySegment<byte>(chunk, 0, r.Count));
						foreach (XElement pack in Unpack(buf))
							foreach (XElement node in pack.Elements())
								m_in.Enqueue(node);
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			m_id = ask("/session/user/logon", E("user", At("action", "logon_guest"))).I("user.id");
		}

		public void send(string path, params object[] content)
		{
			int id = ++m_seq;
			byte[] pack = Pack(new[] { E("cmd_cts", At("id", id), At("path", path), content) }, id, null, null, null);
			m_ws.SendAsync(pack, WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
		}

		// Sends and waits for the answer, while the program's frames go on.
		public XElement ask(string path, params object[] content)
		{
			send(path, content);
			int id = m_seq;
			XElement answer = null;
			Assert.True(TestApp.run(() => (answer = take(x => x.Name == "msg_stc" && x.I("id") == id)) != null, 20), "no answer to " + path);
			Assert.True(answer.Element("error") == null, path + ": " + answer);
			return answer;
		}

		// The first push or answer that fits, seen now or before.
		public XElement take(Func<XElement, bool> fits)
		{
			while (m_in.TryDequeue(out XElement x))
				m_got.Add(x);
			return m_got.FirstOrDefault(fits);
		}

		public void table(string what, params object[] content) { ask(m_path + "/" + what, content); }

		public void close() { m_ws.Abort(); }
	}

	static T prefab<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		StandInPlayer.MarkAsset(go);
		go.AddComponent<RectTransform>();
		return go.AddComponent<T>();
	}

	// The game's asset pack as the player builds it, with a game view that needs no layout prefab.
	static void include<TView>(string handle) where TView : EVRONIAGame
	{
		PeltaTiatorage.getGameDescription(handle).GameView = prefab<TView>(handle + "View");
	}

	// I (the program) quick-play a new two-place table from the lobby and sit at place 1; a guest on a raw socket
	// joins at place 2; both accept the game, and the seats get recording views.
	static VELDETOGame twoSeats<TView>(string handle, out RawSeat guest, params (string, int)[] convention) where TView : TestView
	{
		TestApp.logon();
		include<TView>(handle);
		VELDETOTable table = new VELDETOTable(handle, 1, 0);
		table.m_convention.m_xml = new LGData("convention");
		foreach (var (k, v) in new[] { ("places", 2), ("bet", 100) }.Concat(convention))
			table.m_convention.m_xml.attrAddInt(k, v);
		table.m_wantToQuickPlay = true;
		TestView.s_last = null;
		TestApp.navigator().gotoScene("LGSGame", table);
		Assert.True(TestApp.run(() => table.m_id != 0 && TestView.s_last?.m_model?.placeMy() != null), "the table did not open");
		TestView view = TestView.s_last;
		guest = new RawSeat();
		guest.ask("/lobby/table_join", E("table", At("id", table.m_id), At("watch", "no")));
		guest.m_path = "/" + handle + "/1/" + table.m_id;
		guest.table("client_ready");
		guest.table("waiter_to_player", E("place", At("pid", 2)));
		guest.table("game_ready");
		RawSeat g = guest;
		Assert.True(TestApp.run(() => g.take(x => x.A("path").EndsWith("/game_offer")) != null), "no game offer");
		guest.table("game_accept");
		Assert.True(TestApp.run(() => view.m_offered), "the program got no game offer");
		foreach (VELDETOGamePlace place in view.m_model.m_places)
		{
			place.m_view = (ILGVGamePlace)DispatchProxy.Create(typeof(IAnyPlace), typeof(Calls));
			views(place);
		}
		views(view.m_model);
		view.gameAccept();   // the vote dialog's OK
		return view.m_model;
	}

	// Two seats play podkidnoy through the server: place 1 asks the server to shuffle and sends the deck through
	// its relay, both deal alike; the attacker attacks, a throw-in by the defender is refused by the rules,
	// the defender beats or takes, the attacker passes and the bout ends with the hands topped up.
	[Fact]
	public void DurakTwoSeatsThroughTheServer()
	{
		TestApp.open("durak");
		RawSeat guest = null;
		try
		{
			VELDETODurak model = (VELDETODurak)twoSeats<DurakView>("durak2_podkidnoy", out guest, ("gametype", 1), ("deck", 1), ("rules", 0));
			Assert.True(TestApp.run(() => ((LGADurak)model.m_adapterHelper).m_state == LGADurak.LGADurakState.LGADurakStatePlay), "no deal");
			Assert.NotNull(guest.take(x => x.Element("data")?.Element("ShuffleDeck") != null));
			Func<int, List<int>> hand = pid => ((SELSALIO.Game.Durak.Place.VELDETODurakPlace)model.placeById(pid)).m_hand.cards().Select(c => c.m_id).ToList();
			Assert.Equal(new[] { 6, 6, 23 }, new[] { hand(1).Count, hand(2).Count, model.m_deck.cardCount() });

			// A seat's move: mine through the rules' own calls (what the table's buttons call), the guest's as its packet.
			Action<int, string, int, int> move = (pid, what, card, slot) =>
			{
				if (pid == 1) { if (what == "Turn") model.turn(card, slot); else if (what == "Take") model.take(); else model.pass(); return; }
				guest.table("game", E("data", E(what, At("player", pid - 1), what == "Turn" ? At("card", card) : null, what == "Turn" ? At("place", slot) : null,
					what == "Turn" && slot % 2 == 0 ? At("adding", "yes") : null)));
			};
			int attacker = model.current(), defender = model.next();
			int attack = hand(attacker).First(c => model.getAvail().ContainsKey(c) && model.getAvail()[c].Contains(0));
			move(attacker, "Turn", attack, 0);
			Assert.True(TestApp.run(() => model.m_field.cardCountNoGap() == 1 && guest.take(x => x.Element("data")?.Element("Turn")?.I("card") == attack) != null), "the attack did not come back");

			// Refused: the defender may not throw in; its card stays in its hand at both ends.
			int refused = hand(defender)[0];
			move(defender, "Turn", refused, 2);
			int beat = hand(defender).FirstOrDefault(c => model.getAvail().ContainsKey(c) && model.getAvail()[c].Contains(1));
			if (beat != 0)
				move(defender, "Turn", beat, 1);
			else if (defender == 2)
				move(defender, "Take", 0, 0);
			Assert.True(TestApp.run(() => beat != 0 ? model.m_field.cardCountNoGap() == 2 : model.takes() == 1 || hand(defender).Count == 7), "no beat or take");
			Assert.True(refused == beat || hand(defender).Contains(refused) && model.m_field.cardFind(refused) == null, "the throw-in was taken");

			// The attacker is done; the bout ends: beaten cards go to the trash, or the taker gets them, and hands are topped up.
			if (attacker == 2 || model.hasAvailableMoves())
				move(attacker, "Pass", 0, 0);
			Assert.True(TestApp.run(() => model.m_field.cardCount() == 0), "the bout did not end");
			Assert.Equal(beat != 0 ? new[] { 6, 6, 2 } : new[] { 6, 7, 0 }, new[] { hand(attacker).Count, hand(defender).Count, model.m_trash.cardCount() });
			Assert.Equal(beat != 0 ? defender : attacker, model.current());
		}
		finally
		{
			guest?.close();
			TestApp.close();
		}
	}

	// Bura through the server: the deal, a card played out of turn is refused (the program reloads the saved game), the trick (one card each) goes to
	// its winner and both hands are topped up from the deck.
	[Fact]
	public void BuraTwoSeatsThroughTheServer()
	{
		TestApp.open("bura");
		RawSeat guest = null;
		try
		{
			var model = (SELSALIO.Game.Bura.VELDETOBura)twoSeats<BuraView>("bura", out guest, ("maxscore", 11));   // "bura" deals three cards
			var adapter = (SELSALIO.Game.Bura.LGABura)model.m_adapterHelper;
			Assert.True(TestApp.run(() => adapter.m_state == 2), "no deal");
			Func<int, SELSALIO.Game.Bura.Place.VELDETOBuraPlace> place = pid => (SELSALIO.Game.Bura.Place.VELDETOBuraPlace)model.placeById(pid);
			Assert.Equal(new[] { 3, 3, 29 }, new[] { place(1).m_hand.cardCount(), place(2).m_hand.cardCount(), model.m_deck.cardCount() });
			Action<int, int> turn = (pid, card) =>
			{
				if (pid == 1) model.turn(card.ToString());
				else guest.table("game", E("data", E("Turn", At("cards", card), At("player", 1))));
			};
			int first = model.next(), second = 3 - first;
			int wrong = place(second).m_hand.cardAt(0).m_id, lead = place(first).m_hand.cardAt(0).m_id;
			// Refused out of turn: the program takes itself for out of step, reloads the saved game and asks for the clocks.
			turn(second, wrong);
			Assert.True(TestApp.run(() => guest.take(x => x.Element("data")?.Element("TimerAsk") != null) != null), "no reload after the refused card");
			Assert.Equal(0, model.m_field.cardCountNoGap());
			Assert.NotNull(place(second).m_hand.cardFind(wrong));
			turn(first, lead);
			Assert.True(TestApp.run(() => model.m_field.cardFind(lead) != null), "the lead did not come back");
			turn(second, wrong);
			Assert.True(TestApp.run(() => model.m_field.cardCountNoGap() == 0 && place(1).m_hand.cardCount() == 3 && place(2).m_hand.cardCount() == 3), "the trick was not taken");
			Assert.Equal(27, model.m_deck.cardCount());
			Assert.Equal(2, place(model.next()).m_trick.cardCount());
		}
		finally
		{
			guest?.close();
			TestApp.close();
		}
	}

	static int card(LGCardSuit suit, LGCardValue value) => ((int)suit - 1) * VELDETOCard.piecesInSuit + (int)value - 1;

	// Devatka, two places, 36 cards: each gets its deal, the server offers me the sevens I may lay, the
	// other place lays its six of spades (it goes to the field slot of its rank), then round and game end.
	[Fact]
	public void DevatkaPushesDealOfferAndTurn()
	{
		TestApp.open("devatka");
		try
		{
			var adapter = serverGame<SELSALIO.Game.Devatka.LGADevatka>("devatka", 2, ("deck", "0"));
			var model = (SELSALIO.Game.Devatka.VELDETODevatka)TestView.s_last.m_model;
			adapter.rootGameBegin(null, new LGData("game_begin"));
			Assert.Equal(36, model.m_deck.cardCount());
			int six = card(LGCardSuit.LGCardSuitSpades, LGCardValue.LGCardValue6), seven = card(LGCardSuit.LGCardSuitHearts, LGCardValue.LGCardValue7);
			int eight = card(LGCardSuit.LGCardSuitHearts, LGCardValue.LGCardValue8);
			adapter.rootRoundBegin(null, push("round_begin", new[] { "id", me(), "cards.deal", seven + "," + eight }, new[] { "id", "7002", "cards.deal", six.ToString() }));
			var my = (SELSALIO.Game.Devatka.Place.VELDETODevatkaPlaceMy)model.placeById(1);
			var other = (SELSALIO.Game.Devatka.Place.VELDETODevatkaPlace)model.placeById(2);
			Assert.Equal(new[] { seven, eight }, my.m_hand.cards().Select(c => c.m_id).OrderBy(x => x));
			Assert.Equal(1, other.m_scoreRound);

			LGData offer = new LGData("turn_offer");
			offer.nodeAdd("user").nodeAdd("turn").attrAdd("set", seven.ToString());
			adapter.rootTurnOffer(offer, s_table.m_places[0]);
			Assert.Contains("cardsPropertyActive " + seven, Calls.s_calls);

			adapter.rootTurnMake(null, push("turn_make", new[] { "id", me() }, new[] { "id", "7002", "turn.set", six.ToString() }), s_table.m_places[1]);
			Assert.Equal(0, other.m_hand.cardCount());
			Assert.Equal(six, model.m_field.cardAt((6 - 2) * 4 + (int)LGCardSuit.LGCardSuitSpades - 1 - 16).m_id);
			Assert.Contains(six, other.m_used);

			adapter.rootRoundEnd(push("round_end", new[] { "id", me() }, new[] { "id", "7002" }));
			adapter.rootGameEnd(push("game_end", new[] { "id", me(), "result.cash", "-90" }, new[] { "id", "7002", "result.cash", "90" }));
			Assert.True(TestApp.run(() => model.m_field.cardCount() == 0 && model.m_deck.cardCount() == 0, 5), "the table was not cleared after the game");
		}
		finally
		{
			TestApp.close();
		}
	}

	// Debertz, two places: the deal and the open card, the other place names trump (the card under it goes
	// to the table), the server offers me the cards I may lay, the other lays its card, then round and game end.
	[Fact]
	public void DebertzPushesTrumpOfferAndTurn()
	{
		TestApp.open("debertz");
		try
		{
			var adapter = serverGame<SELSALIO.Game.Debertz.LGADebertz>("debertz", 2);
			var model = (SELSALIO.Game.Debertz.VELDETODebertz)TestView.s_last.m_model;
			adapter.rootGameBegin(null, new LGData("game_begin"));
			LGData round = push("round_begin", new[] { "id", me(), "cards.deal", "9,10,11,12,13,14", "game.scoreparty", "0" }, new[] { "id", "7002", "cards.deal", "22,23,24,25,26,27", "game.scoreparty", "0" });
			round.nodeAdd("game").attrAddInt("debertz.card_open", 36);
			adapter.rootRoundBegin(null, round);
			var my = (SELSALIO.Game.Debertz.Place.VELDETODebertzPlaceMy)model.placeById(1);
			var other = (SELSALIO.Game.Debertz.Place.VELDETODebertzPlace)model.placeById(2);
			Assert.Equal(new[] { 6, 6, 36 }, new[] { my.hand().cardCount(), other.hand().cardCount(), model.m_trumpCard.m_id });
			Assert.Equal(SELSALIO.Game.Debertz.VELDETODebertz.stateTrump, model.m_state);

			LGData make = push("turn_make", new[] { "id", me() }, new[] { "id", "7002", "turn.action", "suit", "turn.suit", "3", "turn.card_fres", "36", "game.stat", "game" });
			make.node(1).nodeAdd("cards");
			make.node(0).nodeAdd("cards");
			adapter.rootTurnMake(null, make, s_table.m_places[1]);
			Assert.Equal(SELSALIO.Game.Debertz.VELDETODebertz.stateDrawing, model.m_state);
			Assert.Equal((LGCardSuit)3, model.m_trumpSuit.m_suit);
			Assert.True(other.m_play);
			Assert.Equal(36, model.m_fres.cardAt(0).m_id);

			LGData offer = new LGData("turn_offer");
			offer.nodeAdd("user").nodeAdd("turn").attrAdd("set_card", "9,12");
			adapter.rootTurnOffer(offer, s_table.m_places[0]);
			Assert.Contains("cardsPropertyActive 9,12", Calls.s_calls);

			make = push("turn_make", new[] { "id", me() }, new[] { "id", "7002", "turn.action", "set_card", "turn.set_card", "22", "game.scoreround", "0" });
			make.node(1).nodeAdd("cards");
			make.node(0).nodeAdd("cards");
			adapter.rootTurnMake(null, make, s_table.m_places[1]);
			Assert.Equal(5, other.hand().cardCount());
			Assert.Equal(22, model.m_field.cardAt(1).m_id);

			adapter.rootRoundEnd(push("round_end", new[] { "id", me(), "game.scoreparty", "0", "game.scoreround", "12" }, new[] { "id", "7002", "game.scoreparty", "62", "game.scoreround", "80" }));
			Assert.Equal(new[] { 0, 62 }, new[] { my.m_scoreGame, other.m_scoreGame });
			adapter.rootGameEnd(push("game_end", new[] { "id", me(), "result.cash", "0" }, new[] { "id", "7002", "result.cash", "90" }));
		}
		finally
		{
			TestApp.close();
		}
	}

	// Tysacha, three places: seven cards each, the server offers me the cards I may lead with, place 2 plays its
	// card to the trick, and the round end sets each place's party points.
	[Fact]
	public void TysachaPushesDealOfferAndTrick()
	{
		TestApp.open("tysacha");
		try
		{
			var adapter = serverGame<SELSALIO.Game.Tysacha.LGATysacha>("thousand", 3);
			var model = (SELSALIO.Game.Tysacha.VELDETOTysacha)TestView.s_last.m_model;
			adapter.rootGameBegin(null, new LGData("game_begin"));
			LGData round = push("round_begin", new[] { "id", me(), "cards.onhands", "9,10,11,12,13,14,22" }, new[] { "id", "7002", "cards.onhands", "23,24,25,26,27,35" }, new[] { "id", "7003", "cards.onhands", "36,37,38,39,40,48" });
			round.nodeAdd("game").attrAddInt("thousand.bet", 100);
			adapter.rootRoundBegin(null, round);
			var my = (SELSALIO.Game.Tysacha.Place.VELDETOTysachaPlaceMy)model.placeById(1);
			var two = (SELSALIO.Game.Tysacha.Place.VELDETOTysachaPlace)model.placeById(2);
			Assert.Equal(new[] { 7, 6 }, new[] { my.hand().cardCount(), two.hand().cardCount() });

			LGData offer = new LGData("turn_offer");
			offer.nodeAdd("user").nodeAdd("turn").attrAdd("cards", "9,22");
			adapter.rootTurnOffer(offer, s_table.m_places[0]);
			Assert.Equal(4, model.m_stage);
			Assert.Contains("cardsPropertyActive 9,22", Calls.s_calls);

			LGData make = push("turn_make", new[] { "id", me() }, new[] { "id", "7002", "turn.type", "kon", "turn.table_cards", "23", "points.krug", "0" }, new[] { "id", "7003" });
			make.node(1).nodeAdd("turn");
			adapter.rootTurnMake(null, make, s_table.m_places[1]);
			Assert.Equal(5, two.hand().cardCount());
			Assert.NotNull(model.m_field.cardFind(23));

			adapter.rootRoundEnd(push("round_end", new[] { "id", me(), "points.partiya", "120" }, new[] { "id", "7002", "points.partiya", "40" }, new[] { "id", "7003", "points.partiya", "0" }));
			Assert.Equal(new[] { 120, 40 }, new[] { my.m_scoreGame, two.m_scoreGame });
			adapter.rootGameEnd(push("game_end", new[] { "id", me(), "result.cash", "90" }, new[] { "id", "7002", "result.cash", "0" }, new[] { "id", "7003", "result.cash", "0" }));
		}
		finally
		{
			TestApp.close();
		}
	}

	// Joker, four places: the deal of three cards each (in the server's 9-a-suit numbers) and the trump,
	// the server offers me the cards I may lay, place 2 lays one of its hidden cards, then round and game end.
	[Fact]
	public void JokerPushesDealOfferAndTurn()
	{
		TestApp.open("joker");
		try
		{
			var adapter = serverGame<SELSALIO.Game.Joker.LGAJoker>("joker", 4);
			var model = (SELSALIO.Game.Joker.VELDETOJoker)TestView.s_last.m_model;
			adapter.rootGameBegin(null, new LGData("game_begin"));
			LGData round = push("round_begin", new[] { "id", me(), "cards.items", "1,2,12" }, new[] { "id", "7002", "cards.count", "3" }, new[] { "id", "7003", "cards.count", "3" }, new[] { "id", "7004", "cards.count", "3" });
			LGData game = round.nodeAdd("game");
			game.attrAddInt("joker.state", 2);
			game.attrAddInt("joker.trump", 28);
			adapter.rootRoundBegin(null, round);
			var my = (SELSALIO.Game.Joker.Place.VELDETOJokerPlaceMy)model.placeById(1);
			var two = (SELSALIO.Game.Joker.Place.VELDETOJokerPlace)model.placeById(2);
			int c1 = model.cardLocalToStandard(1), c12 = model.cardLocalToStandard(12);
			Assert.Equal(new[] { c1, model.cardLocalToStandard(2), c12 }.OrderBy(x => x), my.hand().cards().Select(c => c.m_id).OrderBy(x => x));
			Assert.Equal(new[] { 3, 2, model.cardLocalToStandard(28) }, new[] { two.hand().cardCount(), model.m_state, model.m_trump.m_id });
			Assert.Equal(card(LGCardSuit.LGCardSuitSpades, LGCardValue.LGCardValue6), c1);

			LGData offer = new LGData("turn_offer");
			LGData user = offer.nodeAdd("user");
			user.attrAddInt("state.on", 4);
			user.nodeAdd("turn").attrAdd("cards", "1,12");
			adapter.rootTurnOffer(offer, s_table.m_places[0]);
			Assert.Equal(4, model.m_state);
			Assert.Contains("cardsPropertyActive " + c1 + "," + c12, Calls.s_calls);

			LGData make = push("turn_make", new[] { "id", me() }, new[] { "id", "7002", "turn.card", "20" }, new[] { "id", "7003" }, new[] { "id", "7004" });
			make.node(1).nodeAdd("turn");
			adapter.rootTurnMake(null, make, s_table.m_places[1]);
			Assert.Equal(2, two.hand().cardCount());
			Assert.NotNull(model.m_field.cardFind(model.cardLocalToStandard(20)));

			adapter.rootRoundEnd(push("round_end", new[] { "id", me() }, new[] { "id", "7002" }, new[] { "id", "7003" }, new[] { "id", "7004" }));
			adapter.rootGameEnd(push("game_end", new[] { "id", me(), "result.cash", "90" }, new[] { "id", "7002", "result.cash", "0" }, new[] { "id", "7003", "result.cash", "0" }, new[] { "id", "7004", "result.cash", "0" }));
		}
		finally
		{
			TestApp.close();
		}
	}

	// A push of the game server as the session hands it on: cmd_stc at the table's path (the stand-in does not run these games' rules).
	static void serverPush(string path, params object[] content)
	{
		LGData cmd = LGData.lgDataFromString(E("cmd_stc", At("id", 0), At("path", path), content).ToString());
		TestApp.session().eventSend(path, SELSALIO.Modules.Session.LGSessionRequest.lgRequest(cmd), 0);
	}

	// A user of a push: its id, clocks and nodes.
	static XElement user(int id, params object[] content) => E("user", At("id", id), E("timer", At("turntime", 30), At("roundtime", 600)), content);

	// I (the program) quick-play a new table of the game with the view the player builds for it, guests on raw sockets take
	// the other places, all accept and the server begins the game.
	static T seated<T>(string handle, int places, List<RawSeat> guests, out string path, params (string, int)[] convention) where T : EVRONIAGame
	{
		TestApp.logon();
		VELDETOTable table = new VELDETOTable(handle, 1, 0);
		table.m_convention.m_xml = new LGData("convention");
		foreach (var (k, v) in new[] { ("places", places), ("bet", 100) }.Concat(convention))
			table.m_convention.m_xml.attrAddInt(k, v);
		table.m_wantToQuickPlay = true;
		TestApp.navigator().gotoScene("LGSGame", table);
		T view = null;
		Assert.True(TestApp.run(() => table.m_id != 0 && (view = UnityEngine.Object.FindObjectOfType<T>())?.m_model?.placeMy() != null), "the table did not open");
		for (int pid = 2; pid <= places; pid++)
		{
			RawSeat guest = new RawSeat();
			guests.Add(guest);
			guest.ask("/lobby/table_join", E("table", At("id", table.m_id), At("watch", "no")));
			guest.m_path = "/" + handle + "/1/" + table.m_id;
			guest.table("client_ready");
			guest.table("waiter_to_player", E("place", At("pid", pid)));
			guest.table("game_ready");
		}
		Assert.True(TestApp.run(() => guests[0].take(x => x.A("path").EndsWith("/game_offer")) != null), "no game offer");
		foreach (RawSeat guest in guests)
			guest.table("game_accept");
		Assert.True(TestApp.run(() => view.m_model.placeMy().m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateOccupyVote), "the program got no game offer");
		view.gameAccept();   // the vote dialog's OK
		Assert.True(TestApp.run(() => view.m_model.isGameRun()), "the game did not begin");
		path = guests[0].m_path;
		return view;
	}

	// Preference, three places through the server: the game begins, the round deals ten cards each (two stay for the
	// widow), the server offers me the bidding from its lowest bid, place 2 bids six spades and becomes the declarer,
	// then the round and the game end.
	[Fact]
	public void PrefPushesDealBidOfferAndBid()
	{
		TestApp.open("pref");
		var guests = new List<RawSeat>();
		try
		{
			var view = seated<SELSALIO.Game.Pref.EVRONIAPref>("preference", 3, guests, out string path);
			var model = (SELSALIO.Game.Pref.VELDETOPref)view.m_model;
			int[] ids = { VELDETOUser.lgMe().m_id, guests[0].m_id, guests[1].m_id };
			Func<int, string> hand = n => string.Join(",", Enumerable.Range(n * 10, 10).Select(i => card((LGCardSuit)(i / 8 + 1), (LGCardValue)(i % 8 + 7))));
			object game = E("game", At("score", 0), At("bullet", 0), At("mount", 0));
			serverPush(path + "/round_begin", E("users", ids.Select((id, n) => user(id, game, E("cards", At("onhands", hand(n)))))), E("game", E("board", At("passround", 0))));
			Assert.True(TestApp.run(() => model.m_places.Cast<SELSALIO.Game.Pref.Place.ILGMPrefPlace>().All(p => p.hand().cardCount() == 10), 5), "no deal");
			Assert.Equal(SELSALIO.Game.Pref.VELDETOPref.LGPrefState.LGPrefStateTorgovlya, model.m_state);
			Assert.Equal(2, model.m_deck.cardCountNoGap());
			Assert.Equal(hand(0).Split(',').Select(int.Parse).OrderBy(x => x), ((SELSALIO.Game.Pref.Place.ILGMPrefPlace)model.placeById(1)).hand().cards().Select(c => c.m_id).OrderBy(x => x));

			// The bid offer: the dialog starts at the lowest bid the server allows, misère allowed (lockmin 0).
			serverPush(path + "/turn_offer", user(ids[0], game, E("turn", At("gamestate", 1), At("min_order", 2), At("lockmin", 0))));
			SELSALIO.Game.Pref.Modal.EVRONIAPrefBid bid = null;
			Assert.True(TestApp.run(() => (bid = UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Pref.Modal.EVRONIAPrefBid>()) != null, 5), "no bid dialog");
			Assert.Equal(SELSALIO.Game.Pref.VELDETOPref.LGPrefOrder.LGPrefOrder1Clubs, bid.m_minBid);
			Assert.True(bid.m_buttonMisere.interactable);

			// Place 2 bids six spades: it holds the highest order and is the declarer.
			serverPush(path + "/turn_make", user(ids[0], game), user(ids[1], game, E("turn", At("gamestate", 1), At("set", 1))), user(ids[2], game));
			var two = (SELSALIO.Game.Pref.Place.ILGMPrefPlace)model.placeById(2);
			Assert.True(TestApp.run(() => two.m_declarer, 5), "the bid did not come");
			Assert.Equal(SELSALIO.Game.Pref.VELDETOPref.LGPrefOrder.LGPrefOrder1Spades, model.m_order);

			serverPush(path + "/round_end", E("users", ids.Select((id, n) => user(id, E("game", At("score", n == 1 ? 40 : 0), At("scoreround", 0))))));
			Assert.True(TestApp.run(() => !model.isRoundRun() && two.m_scoreGame == 40, 5), "the round did not end");
			serverPush(path + "/game_end", E("users", ids.Select((id, n) => E("user", At("id", id), E("result", At("cash", n == 1 ? 90 : 0), At("result", n == 1 ? "win" : "lose"))))));
			Assert.True(TestApp.run(() => !model.isGameRun(), 5), "the game did not end");
		}
		finally
		{
			foreach (RawSeat guest in guests)
				guest.close();
			TestApp.close();
		}
	}

	// Texas hold'em at a casino table: I open one from the lobby and sit, a guest sits at place 2; the server's change_state
	// starts the betting with the blinds (10 mine, 20 the guest's), its turn_offer gives me fold, call 10 or raise, and my
	// call comes back as its turn_make.
	[Fact]
	public void PokerPushesDealOfferAndCall()
	{
		TestApp.open("poker");
		RawSeat guest = null;
		try
		{
			TestApp.logon();
			VELDETOTable table = new VELDETOTable("pokers_texas", 1, 0);
			table.m_convention.m_xml = new LGData("convention");
			foreach (var (k, v) in new[] { ("places", 4), ("chcn", 100), ("chpr", 10), ("ante", 2), ("turntime", 30), ("roundtime", 600) })
				table.m_convention.m_xml.attrAddInt(k, v);
			table.m_wantToQuickPlay = true;
			TestApp.navigator().gotoScene("LGSGame", table);
			SELSALIO.Game.Poker.EVRONIAPoker view = null;
			Assert.True(TestApp.run(() => table.m_id != 0 && (view = UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Poker.EVRONIAPoker>())?.m_model?.placeMy() != null), "the table did not open");
			var model = (SELSALIO.Game.Poker.VELDETOPoker)view.m_model;
			string path = "/pokers_texas/1/" + table.m_id;
			int me = VELDETOUser.lgMe().m_id;
			guest = new RawSeat();
			guest.ask("/lobby/table_join", E("table", At("id", table.m_id), At("watch", "no")));
			guest.m_path = path;
			guest.table("client_ready");
			guest.table("waiter_to_player", E("place", At("pid", 2)));
			Assert.True(TestApp.run(() => table.placeById(2).m_user?.m_id == guest.m_id, 5), "the guest did not sit");
			Func<int, int, XElement, XElement> seat = (id, bet, turn) => E("user", At("id", id), E("place", At("id", id == me ? 1 : 2), E("timer", At("turntime", 30), At("roundtime", 600)),
				E("game", At("stat", "game"), At("balance", 1000), At("bet", bet)), turn));
			serverPush(path + "/change_state", E("users", seat(me, 10, null), seat(guest.m_id, 20, null)),
				E("game", E("pokers", At("state", "shop"), At("round", 1), At("bank", 30), At("pot", 30), At("count_cards", 48))));
			Assert.True(TestApp.run(() => model.m_state == SELSALIO.Game.Poker.VELDETOPoker.LGPokerState.LGPokerStateShop, 5), "no betting");
			var my = (SELSALIO.Game.Poker.Place.VELDETOPokerPlaceMy)model.placeById(1);
			Assert.Equal(new long[] { 30, 10 }, new long[] { model.m_bank, my.m_bet });

			serverPush(path + "/turn_offer", E("users", E("user", At("id", me), E("place", At("id", 1), E("timer", At("turntime", 30), At("roundtime", 600)), E("game", At("stat", "game"), At("turn", 1)), E("turn", At("actions", "fold,call,raise"), At("call", 10), At("max_raise", 990))))));
			Assert.True(TestApp.run(() => my.m_actionsStr == "__fold__call__raise", 5), "no offer: " + my.m_actionsStr);
			Assert.True(SELSALIO.Game.Poker.EVRONIAPoker.button(SELSALIO.Game.Poker.EVRONIAPoker.BUTTON_CALL).gameObject.activeSelf);

			// My call of 10 comes back as the server's turn_make: my bet matches the big blind and my clock stops.
			serverPush(path + "/turn_make", seat(me, 20, E("turn", At("action", "call"), At("coins", 10))), seat(guest.m_id, 20, null));
			Assert.True(TestApp.run(() => my.m_bet == 20 && !table.placeById(1).m_running, 5), "the call did not come");
		}
		finally
		{
			guest?.close();
			TestApp.close();
		}
	}
}
