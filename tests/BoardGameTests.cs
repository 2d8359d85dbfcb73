using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Bone;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Domino;
using SELSALIO.Game.Domino.Place;
using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Game.Shahmati;
using SELSALIO.Game.Shashki;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static StandInServer.X;

// The board games from the program's start: the program creates a table from the room its lobby tile opens,
// another user sits down on its own socket and answers by the rules the server stand-in offers it; both accept
// the begin vote. Then moves by the program's taps, a refused piece and cell, the other's move back, and the
// game's end by surrender or an agreed draw with its result and balance.
[Collection("LGEventManager")]
public class BoardGameTests
{
	static bool run(Func<bool> until, double seconds = 20) { return TestApp.run(until, seconds); }

	static EVRONIAGame game() { return TestApp.scene() is LGSGame ? TestApp.scene().GetComponentInChildren<EVRONIAGame>(true) : null; }

	static T modal<T>() where T : Component { return EVRONIARoot.current.GetComponentInChildren<T>(); }

	// A dialog, once it shows.
	static T shown<T>() where T : Component
	{
		T m = null;
		Assert.True(run(() => (m = modal<T>()) != null), "no " + typeof(T).Name);
		return m;
	}

	// The other user at the program's table, answering the server's offers to it.
	sealed class Seat
	{
		public readonly Other m_other;
		public readonly string m_path;

		public Seat(Other other, string path) { m_other = other; m_path = path; }

		// The other user's node in the next push of that path that names it (an offer to it, a move made by it), taken
		// off the list.
		public XElement next(string what)
		{
			XElement m = null;
			Func<XElement, bool> fits = x => x.A("path") == m_path + what && x.Elements("user").Any(u => u.I("id") == m_other.m_id
				&& (what != "turn_make" || u.Element("turn") != null));
			TestApp.run(() => (m = m_other.got(fits)) != null, 20);
			Assert.True(m != null, "no " + what + " for the other user");
			m_other.m_got.Remove(m);
			return m.Elements("user").First(u => u.I("id") == m_other.m_id);
		}

		public XElement send(string what, params XElement[] data) { return m_other.send(m_path + what, data); }

		public XElement turn(params object[] attributes) { return send("turn_make", E("turn", attributes)); }
	}

	// The program in the room of that handle from its lobby tile creates a table with the form's rules (it plays the
	// form's first colour) and the other user sits beside it; both are ready and accept the begin vote.
	static Seat begin(string handle, Other other)
	{
		TestApp.logon();
		TestApp.createFromTile(handle);
		Assert.True(run(() => game()?.m_model?.playerCount() == 1), "the creator was not seated");
		VELDETOTable table = (VELDETOTable)TestApp.scene().context();
		other.sit(handle, table.m_id, 2);
		Assert.True(run(() => game().m_model.playerCount() == 2), "the other player did not sit");
		Seat seat = new Seat(other, table.m_path + "/");
		seat.send("game_ready");
		shown<EVRONIAGameVoteBegin>().onButtonOk();
		seat.send("game_accept");
		Assert.True(run(() => game().m_model.isRoundRun()), "the round did not begin");
		return seat;
	}

	// A tap as player/Program.cs gives one, a moment after the last, a little off the middle of what is tapped: the
	// pointer handlers of the object or of its nearest parent get it, else the piece gets the touch itself.
	static void tap(Component at)
	{
		TestApp.run(() => false, 0.3);   // a finger takes a moment: what the last tap lit shows
		Vector2 p = (Vector2)at.transform.position + Vector2.one;
		var e = new PointerEventData(EventSystem.current) { position = p, pressPosition = p };
		Transform holder = at.transform;
		while (holder != null && !holder.GetComponents<Component>().Any(c => c is IPointerDownHandler))
			holder = holder.parent;
		if (holder == null)
		{
			var piece = at.GetComponent<EVRONIAGameObject>();
			piece.touchesBegan(p / LGApplication.app().scale());
			piece.touchesEnded(p / LGApplication.app().scale());
			return;
		}
		Component[] hs = holder.GetComponents<Component>();
		foreach (Component c in hs) (c as IPointerEnterHandler)?.OnPointerEnter(e);
		foreach (Component c in hs) (c as IPointerDownHandler)?.OnPointerDown(e);
		foreach (Component c in hs) (c as IPointerUpHandler)?.OnPointerUp(e);
		foreach (Component c in hs) (c as IPointerExitHandler)?.OnPointerExit(e);
	}

	static EVRONIABoardCell cell(int id) { return game().GetComponentsInChildren<EVRONIABoardCell>().First(c => c.m_model.m_id == id); }

	// The top piece standing on a board cell.
	static Component piece(int cell) { return (Component)BoardGameTests.cell(cell).m_model.shashka().m_view; }

	static VELDETOBoard board() { return game().GetComponentsInChildren<EVRONIABoard>().First().m_model; }

	// The game ended: the result dialog shows the program's cash in its standings, and the program's balance has
	// moved by it.
	static void ended(long balance, long cash)
	{
		EVRONIAGameResult result = shown<EVRONIAGameResult>();
		string won = (cash / 100.0).ToString("0.00", System.Globalization.CultureInfo.CurrentCulture);
		Assert.True(run(() => result.GetComponentsInChildren<Text>(true).Any(t => t.text == won)), "the standings do not show " + won);
		Assert.True(run(() => TestApp.session().balance() == balance + cash), "the balance did not move by " + cash);
	}

	// Shashki, the program white: a back-row piece with no step and a cell its piece isn't offered are refused, 42 to
	// 33 is played, the other's step comes back onto the program's board; the program surrenders from the game menu.
	[Fact]
	public void ShashkiIsPlayedFromTheLobby()
	{
		TestApp.open("shashki");
		using Other other = new Other();
		try
		{
			Seat seat = begin("shashki", other);
			VELDETOBoard b = board();
			Assert.True(run(() => b.m_paths.Count > 0), "no offer to the program");
			long balance = TestApp.session().balance(), bet = game().m_model.m_convention.m_bet;
			tap(piece(56));
			Assert.Empty(b.m_path);
			tap(piece(42));
			tap(cell(37));
			Assert.Empty(b.m_path);
			tap(piece(42));
			tap(cell(33));
			XElement step = seat.next("turn_offer").Element("step");
			string from = step.A("begin"), to = step.A("end").Split(',')[0];
			Assert.True(run(() => b.cell(33).shashka()?.m_color == 1), "the program's step was not played");
			seat.turn(At("set", from + "," + to));
			Assert.True(run(() => b.cell(int.Parse(to)).shashka()?.m_color == 2 && b.cell(int.Parse(from)).shashka() == null), "the other's step did not come back");

			game().openGameMenu();
			shown<EVRONIAGameMenu>().onButtonSurrenderTouch();
			shown<EVRONIAGameVoteSurrender>().onButtonOkTouch();
			ended(balance, -bet);
		}
		finally { TestApp.close(); }
	}

	// Shahmati, the program white: a black pawn and a square its pawn isn't offered are refused, 52 to 36 is
	// played, the other's d5 comes back; e4 takes d5 and the other's queen takes back, each leaving only the taker on
	// the square; the program plays on; it offers a draw from the menu and the other agrees.
	[Fact]
	public void ShahmatiIsPlayedFromTheLobby()
	{
		TestApp.open("shahmati");
		using Other other = new Other();
		try
		{
			Seat seat = begin("shahmati", other);
			VELDETOBoard b = board();
			Assert.True(run(() => b.m_paths.Count > 0), "no offer to the program");
			long balance = TestApp.session().balance();
			tap(cell(12));
			Assert.Empty(b.m_path);
			tap(cell(52));
			tap(cell(43));
			Assert.Empty(b.m_path);
			tap(cell(52));
			tap(cell(36));
			seat.next("turn_offer");
			Assert.True(run(() => b.cell(36).shashka()?.m_color == 1), "the program's move was not played");
			seat.turn(At("id", 11), At("begin", 11), At("end", 27));
			Assert.True(run(() => b.cell(27).shashka()?.m_color == 2 && b.cell(11).shashka() == null), "the other's move did not come back");

			// The pieces shown on a square, by colour and kind.
			string standing(int id) { return string.Join(";", cell(id).GetComponentsInChildren<EVRONIAShahmatiShahmata>().Select(v => v.m_model?.m_color * 10 + v.m_model?.m_id)); }
			Assert.True(run(() => b.m_paths.Count > 0), "no second offer to the program");
			tap(cell(36));
			tap(cell(27));
			seat.next("turn_offer");
			Assert.True(run(() => standing(27) == "11" && standing(36) == ""), "e4 takes d5 shows " + standing(27));
			seat.turn(At("id", 3), At("begin", 3), At("end", 27));
			Assert.True(run(() => standing(27) == "25" && standing(3) == "" && b.m_paths.Count > 0), "the queen takes back shows " + standing(27));
			tap(cell(51));
			tap(cell(35));
			seat.next("turn_offer");
			Assert.True(run(() => standing(35) == "11"), "the program's move after the take was not played");
			game().openGameMenu();
			shown<EVRONIAGameMenu>().onButtonDrawTouch();
			shown<EVRONIAGameVoteDraw>().onButtonOkTouch();
			Assert.NotNull(other.push(seat.m_path + "draw_request"));
			seat.send("draw_accept");
			ended(balance, 0);
		}
		finally { TestApp.close(); }
	}

	// The next push of that path the other user sees whose node fits, taken off the list.
	static XElement seen(Seat seat, string what, Func<XElement, bool> which)
	{
		XElement m = null;
		Func<XElement, bool> fits = x => x.A("path") == seat.m_path + what && which(x);
		TestApp.run(() => (m = seat.m_other.got(fits)) != null, 30);
		Assert.True(m != null, "no such " + what + " came");
		seat.m_other.m_got.Remove(m);
		return m;
	}

	// The next offer the other user sees whose turn fits (to it or to the program).
	static XElement offerSeen(Seat seat, Func<XElement, bool> turn)
	{
		return seen(seat, "turn_offer", x => x.Element("user")?.Element("turn") is XElement t && turn(t)).Element("user");
	}

	// The other's turn of Nardi once it is offered the roll: it rolls, makes each step the first one offered, and
	// commits once none is left.
	static void nardiTurn(Seat seat)
	{
		seat.turn(At("brick", 1));
		Func<XElement, bool> mine = x => x.Parent.I("id") == seat.m_other.m_id && (x.Attribute("step") != null || x.Attribute("nostep") != null);
		for (XElement t; (t = offerSeen(seat, mine).Element("turn")).Attribute("step") != null; )
		{
			string[] step = t.A("step").Split(';')[0].Split(',');
			seat.turn(At("begin", step[0]), At("end", step[1].Split(':')[0]));
		}
		seat.turn(At("commit", 1));
	}

	// Nardi's checkers of a colour on the program's board, by cell.
	static int[] checkers(VELDETOBoard b, int colour) { return b.m_cells.Select(c => c.m_shashkas.Cast<VELDETOShashka>().Count(x => x.m_color == colour)).ToArray(); }

	// Nardik, the program white: after the first roll, whoever starts, the program's turn: the other's checker and a
	// point its checker isn't offered are refused, each offered step is played by a tap on the checker and the point,
	// and the confirm window commits; the other's turn comes back onto the board; the other surrenders.
	[Fact]
	public void NardiIsPlayedFromTheLobby()
	{
		TestApp.open("nardi");
		using Other other = new Other();
		try
		{
			Seat seat = begin("nardik", other);
			long balance = TestApp.session().balance(), bet = game().m_model.m_convention.m_bet;
			XElement first = offerSeen(seat, t => t.Attribute("firstbrick") != null && t.Parent.I("id") == other.m_id);
			while (first.Element("turn").Attribute("firstbrick") != null)
			{
				seat.turn(At("firstbrick", 1));   // again after a tie
				first = offerSeen(seat, t => t.Attribute("brick") != null || (t.Attribute("firstbrick") != null && t.Parent.I("id") == other.m_id));
			}
			VELDETOBoard b = board();
			if (first.I("id") == other.m_id)
			{
				int[] before = checkers(b, 2);
				nardiTurn(seat);
				Assert.True(run(() => !checkers(b, 2).SequenceEqual(before)), "the other's turn did not come to the board");
			}
			Assert.True(run(() => b.m_paths.Count > 0 && ((VELDETONardi)game().m_model).m_animate == 0, 30), "no steps offered to the program");
			int from = int.Parse(b.m_paths.Keys.First());
			tap(piece(b.m_cells.First(c => c.shashka()?.m_color == 2).m_id));
			Assert.Empty(b.m_path);
			tap(piece(from));
			tap(cell(Enumerable.Range(1, 24).First(x => x != from && !b.m_paths[from.ToString()].Contains(x))));
			Assert.Empty(b.m_path);
			VELDETONardi nardi = (VELDETONardi)game().m_model;
			while (run(() => (b.m_paths.Count > 0 && nardi.m_animate == 0) || modal<EVRONIANardiVote>() != null, 30) && modal<EVRONIANardiVote>() == null)
			{
				from = int.Parse(b.m_paths.Keys.First());
				int to = b.m_paths[from.ToString()][0], whites = checkers(b, 1)[to];
				tap(piece(from));
				tap(cell(to));
				Assert.True(run(() => checkers(b, 1)[to] == whites + 1), "the step was not played");
			}
			shown<EVRONIANardiVote>().onButton2Touch();
			seen(seat, "turn_make", x => x.Descendants("turn").Any(t => t.Attribute("set") != null));
			int[] mine = checkers(b, 2);
			offerSeen(seat, t => t.Attribute("brick") != null && t.Parent.I("id") == other.m_id);
			nardiTurn(seat);
			Assert.True(run(() => !checkers(b, 2).SequenceEqual(mine)), "the other's turn did not come back");

			seat.send("surrender_request2");
			ended(balance, bet);
		}
		finally { TestApp.close(); }
	}

	// Shashki: the other leaves the table while the game runs and loses it as by a surrender: the program's result
	// dialog shows the win and the bet comes into its balance; the table waits, and once the dialog is gone the other
	// sitting down again brings the begin vote.
	[Fact]
	public void ALeaverLosesTheGame()
	{
		TestApp.open("shashki");
		using Other other = new Other();
		try
		{
			Seat seat = begin("shashki", other);
			long balance = TestApp.session().balance(), bet = game().m_model.m_convention.m_bet;
			int table = ((VELDETOTable)TestApp.scene().context()).m_id;
			other.send("/lobby/table_leave", E("table", At("id", table)));
			ended(balance, bet);
			Assert.True(run(() => modal<EVRONIAGameResult>() == null), "the result dialog stayed");
			other.sit("shashki", table, 2);
			seat.send("game_ready");
			shown<EVRONIAGameVoteBegin>();
		}
		finally { TestApp.close(); }
	}

	// The other's turn of Domino: the first bone offered on the first end offered to it, else a pass.
	static void dominoTurn(Seat seat, XElement offer = null)
	{
		XElement t = (offer ?? offerSeen(seat, x => x.Parent.I("id") == seat.m_other.m_id)).Element("turn");
		XAttribute set = t.Attributes().FirstOrDefault(a => a.Name.LocalName.StartsWith("set"));
		if (set == null) seat.turn();
		else seat.turn(At("end" + set.Name.LocalName.Substring(3), set.Value.Split(',')[0]));
	}

	// Domino, whoever holds the lowest double begins: on the program's turn an offered bone is tapped and laid (a
	// second tap, or a tap on the place it may go); a bone tapped while the other is to go stays in the hand; the
	// other's bone comes onto the field; the game is played to its end (a bone drawn from the stock is tapped from the
	// hand below the field), the result paid, and play again in the result dialog begins the next game.
	[Fact]
	public void DominoIsPlayedFromTheLobby()
	{
		TestApp.open("domino");
		using Other other = new Other();
		try
		{
			Seat seat = begin("domino_classical", other);
			long balance = TestApp.session().balance();
			VELDETODomino domino = (VELDETODomino)game().m_model;
			VELDETODominoPlaceMy my = (VELDETODominoPlaceMy)domino.placeMy();
			EVRONIABoneHandActive hand = ((EVRONIADominoPlaceMy)my.m_view).m_hand;
			int laid() => domino.m_field.bones().Count(b => b.m_id > 10);
			XElement first = offerSeen(seat, t => true);
			if (first.I("id") == other.m_id)
			{
				dominoTurn(seat, first);
				Assert.True(run(() => laid() == 1), "the other's bone did not come onto the field");
			}
			VELDETOBone bone = null;
			Assert.True(run(() => (bone = my.m_hand.bones().FirstOrDefault(b => b.m_possibleMoves > 0)) != null), "no bone offered to the program");
			int field = laid(), bones = my.m_hand.boneCount();
			tap((Component)bone.m_view);
			tap(hand.m_availBones.Count > 0 ? hand.m_availBones[0] : (Component)bone.m_view);
			Assert.True(run(() => my.m_hand.boneCount() == bones - 1 && laid() == field + 1), "the bone was not laid");

			tap((Component)my.m_hand.boneAt(0).m_view);
			tap((Component)my.m_hand.boneAt(0).m_view);
			TestApp.run(() => false, 1);
			Assert.Equal(bones - 1, my.m_hand.boneCount());
			dominoTurn(seat);
			Assert.True(run(() => laid() == field + 2 || domino.m_stock.boneCount() < 14), "the other's turn did not come back");

			// to the end: the program lays each bone its hand lights (one drawn from the stock too), the other answers
			XElement end = null, offer = null;
			for (int turns = 0; (end = other.got(x => x.A("path") == seat.m_path + "game_end")) == null; turns++)
			{
				Assert.True(turns < 60 && run(() => (bone = my.m_hand.bones().FirstOrDefault(b => ((EVRONIABone)b.m_view).m_active)) != null
					|| (offer = other.got(x => x.A("path") == seat.m_path + "turn_offer" && x.Element("user").I("id") == other.m_id)) != null
					|| other.got(x => x.A("path") == seat.m_path + "game_end") != null), "the game stalled");
				if (offer != null)
				{
					other.m_got.Remove(offer);
					dominoTurn(seat, offer.Element("user"));
					offer = null;
				}
				else if (bone != null)
				{
					bones = my.m_hand.boneCount();
					tap((Component)bone.m_view);
					tap(hand.m_availBones.Count > 0 ? hand.m_availBones[0] : (Component)bone.m_view);
					Assert.True(run(() => my.m_hand.boneCount() < bones), "the tap on bone " + bone.m_id + " was not taken");
					bone = null;
				}
			}
			long cash = long.Parse(end.Descendants("user").First(u => u.I("id") != other.m_id).A("result.cash"));
			ended(balance, cash);

			// play again: the program from the result dialog, the other on the table's offer; the next game is dealt
			Assert.NotNull(other.push(seat.m_path + "game_offer"));
			shown<EVRONIAGameResult>().onButtonPlayAgainTouch();
			seat.send("game_accept");
			Assert.True(run(() => game().m_model.isRoundRun() && ((VELDETODominoPlaceMy)game().m_model.placeMy()).m_hand.boneCount() == 7
				&& ((VELDETODomino)game().m_model).m_field.bones().Count(b => b.m_id > 10) == 0), "the next game was not dealt");
		}
		finally { TestApp.close(); }
	}

	// The rules the stand-in offers, between two other users at a table of that handle (the first at place 1 with the
	// convention): both are ready and accept.
	static Seat[] seats(string handle, Other first, Other second, params XAttribute[] convention)
	{
		int t = first.table(handle, convention);
		second.sit(handle, t, 2);
		Seat[] both = { new Seat(first, "/" + handle + "/1/" + t + "/"), new Seat(second, "/" + handle + "/1/" + t + "/") };
		foreach (Seat seat in both) seat.send("game_ready");
		foreach (Seat seat in both) seat.send("game_accept");
		return both;
	}

	static string error(XElement reply) { return reply.A("error"); }

	// Checkers: once black can take, the take is all it is offered (white 42-35, black 19-28, white 44-37: 28 takes 35
	// to 42); a step not offered is refused, the take is played with the piece it took.
	[Fact]
	public void CheckersTakeIsAMust()
	{
		TestApp.open("shashki");
		using Other a = new Other(), c = new Other();
		try
		{
			Seat[] s = seats("shashki", a, c, At("color", 1));
			Seat white = s[0], black = s[1];
			white.next("turn_offer");
			white.turn(At("set", "42,35"));
			black.next("turn_offer");
			black.turn(At("set", "19,28"));
			white.next("turn_offer");
			white.turn(At("set", "44,37"));
			Assert.Equal(new[] { "28>42 x35" }, black.next("turn_offer").Elements("step").Select(x => x.A("begin") + ">" + x.A("end") + " x" + x.A("del")));
			Assert.Equal("20003", error(black.turn(At("set", "17,24"))));
			Assert.Equal("", error(black.turn(At("set", "28,42"))));
			Assert.Equal("35", seen(black, "turn_make", x => x.Descendants("turn").Any(t => t.Attribute("set")?.Value == "28,42")).Descendants("turn").Single().A("beat"));
		}
		finally { TestApp.close(); }
	}

	// Chess: a pawn three squares ahead is refused; the fool's mate (f3, e5, g4, Qh4) ends the game, black winning
	// the bet from white.
	[Fact]
	public void ChessMateEndsTheGame()
	{
		TestApp.open("shahmati");
		using Other a = new Other(), c = new Other();
		try
		{
			Seat[] s = seats("shahmati", a, c, At("color", 1), At("bet", 300));
			Seat white = s[0], black = s[1];
			void move(Seat seat, int from, int to)
			{
				seat.next("turn_offer");
				Assert.Equal("", error(seat.turn(At("id", from), At("begin", from), At("end", to))));
			}
			white.next("turn_offer");
			Assert.Equal("20003", error(white.turn(At("id", 52), At("begin", 52), At("end", 28))));
			Assert.Equal("", error(white.turn(At("id", 53), At("begin", 53), At("end", 45))));
			move(black, 12, 28);
			move(white, 54, 38);
			move(black, 3, 39);
			XElement end = seen(white, "game_end", x => true);
			Assert.Equal(new[] { "lose -300", "win 300" }, end.Descendants("user").Select(u => u.A("result.result") + " " + u.A("result.cash")));
		}
		finally { TestApp.close(); }
	}

	// Long nardi: after the first roll the starter's steps are its dice from the head, a step the dice don't give is
	// refused, and (but for a double) no second checker leaves the head in that turn.
	[Fact]
	public void NardiStepsFollowTheDice()
	{
		TestApp.open("nardi");
		using Other a = new Other(), c = new Other();
		try
		{
			Seat[] s = seats("nardid", a, c, At("color", 1));
			bool tie = true;
			while (tie)
			{
				foreach (Seat seat in s)
				{
					seat.next("turn_offer");
					seat.turn(At("firstbrick", 1));
				}
				tie = s.Select(seat => seat.next("turn_make")).ToList().Any(u => u.Element("turn").Attribute("retry") != null);
			}
			int id = offerSeen(s[0], t => t.Attribute("brick") != null).I("id");
			Seat starter = s.First(x => x.m_other.m_id == id);
			starter.turn(At("brick", 1));
			int brick = starter.next("turn_make").Element("turn").I("brick"), head = starter == s[0] ? 24 : 12;
			int[] dice = { brick / 10, brick % 10 };
			string[] steps = offerSeen(starter, t => t.Parent.I("id") == starter.m_other.m_id && t.Attribute("step") != null).Element("turn").A("step").Split(';');
			Assert.Equal(new[] { head + "," + string.Join(",", dice.Distinct().Select(d => head - d)) }, steps);
			Assert.Equal("20003", error(starter.turn(At("begin", head), At("end", head - 7))));
			Assert.Equal("", error(starter.turn(At("begin", head), At("end", head - dice[0]))));
			string after = offerSeen(starter, t => t.Parent.I("id") == starter.m_other.m_id && (t.Attribute("step") != null || t.Attribute("nostep") != null)).Element("turn").A("step");
			Assert.Equal(dice[0] == dice[1], after.Split(';').Any(x => x.StartsWith(head + ",")));
		}
		finally { TestApp.close(); }
	}

	// Dominoes: the holder of the lowest double is offered all his bones on the empty field; after his first bone
	// the other is offered only bones showing a pip of an open end (or draws from the stock), and a bone not offered
	// is refused.
	[Fact]
	public void DominoBonesFitTheEnds()
	{
		TestApp.open("domino");
		using Other a = new Other(), c = new Other();
		try
		{
			Seat[] s = seats("domino_classical", a, c, At("dobor", 1), At("max_score", 100));
			XElement first = offerSeen(s[0], t => true);   // the offer to whoever begins, as the first player sees it
			Seat starter = s.First(x => x.m_other.m_id == first.I("id")), other = s.First(x => x != starter);
			if (starter != s[0])
				first = offerSeen(starter, t => t.Parent.I("id") == first.I("id"));
			string bone = first.Element("turn").A("set1").Split(',')[0];
			Assert.Equal(7, first.Element("turn").A("set1").Split(',').Length);
			Assert.Equal("", error(starter.turn(At("end1", bone))));
			XElement offer = offerSeen(other, t => t.Parent.I("id") == other.m_other.m_id && t.Attributes().Any(x => x.Name.LocalName.StartsWith("set"))).Element("turn");
			foreach (XAttribute set in offer.Attributes().Where(x => x.Name.LocalName.StartsWith("set")))
				Assert.All(set.Value.Split(','), b => Assert.Contains(set.Name.LocalName == "set1" ? bone[0] : bone[1], b));
			string[] offered = offer.Attributes().Where(x => x.Name.LocalName.StartsWith("set")).SelectMany(x => x.Value.Split(',')).ToArray();
			string refused = Enumerable.Range(0, 7).SelectMany(x => Enumerable.Range(x, 7 - x).Select(y => x + "" + y)).First(b => b != bone && !offered.Contains(b));
			Assert.Equal("20003", error(other.turn(At("end1", refused))));
		}
		finally { TestApp.close(); }
	}
}
