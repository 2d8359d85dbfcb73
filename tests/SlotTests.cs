using System;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static StandInServer.X;
using LGWMatch3 = SELSALIO.Game.Match3.LGWMatch3;
using MState = SELSALIO.Game.Match3.MState;
using OldSlot = SELSALIO.Slot.Slots.LGWSlot;
using SolreriaSlot = SELSALIO.Solreria.Slots.LGWSlot;
using Text = UnityEngine.UI.Text;
using VELDETOMatch3Model = SELSALIO.Game.Match3.VELDETOMatch3Model;

// The slot games from the slots lobby's tiles: a tile opens its slot table, the slot's own view plays it against the
// server stand-in (the table's rounds and the slot script), and the balance shown follows the server's.
[Collection("LGEventManager")]
public class SlotTests
{
	static bool run(Func<bool> until, double seconds = 30) { return TestApp.run(until, seconds); }

	// Opens the slots target, signs a new user in (or the one given) and presses the tile of that handle.
	static void openTile(string handle, string login = null)
	{
		if (login == null)
		{
			TestApp.open("slots");
			TestApp.logon();
		}
		else
		{
			Assert.True(run(() => TestApp.session().logonGalvira(login, "secret")), "logon was not taken");
			Assert.True(run(() => TestApp.scene() is LGSLobby), "the lobby did not open");
		}
		TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == handle).onButtonPress();
	}

	// The slot the tile opened, once its spin button is on (its round is offered and, for Solreria, its script has answered).
	static T slotReady<T>(string handle = "the slot") where T : LGWSlotBase
	{
		T slot = null;
		Assert.True(run(() => (slot = find<T>()) != null && slot.isCreate()), handle + " did not open");
		Assert.True(run(() => button(slot, "m_btnSpin").interactable, 10), handle + " is not ready to spin");   // its round is offered
		return slot;
	}

	static T find<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).OfType<T>().FirstOrDefault(); }

	static UnityEngine.UI.Button button(LGWSlotBase slot, string name) { return ((LGGameButton)slot.GetType().GetField(name).GetValue(slot)).m_btn; }

	// Bet raised and lowered, then spins until one wins: each spin runs to its end (the reels stop, the spin button is
	// back), the balance is the server's, less the bets plus the wins, and the slot shows it.
	static void spinToWin(LGWSlotBase slot, Action betPlus, Action betMinus, Action spin)
	{
		int bet = slot.betCurrent();
		betPlus();
		Assert.True(slot.betCurrent() > bet, "the bet was not raised");
		betMinus();
		Assert.Equal(bet, slot.betCurrent());
		long balance = TestApp.session().balance();
		int win = 0;
		for (int i = 0; i < 40 && win == 0; i++)
		{
			spin();
			Assert.True(run(() => slot.m_state.isSpinOrStopping(), 5), "the spin did not start");
			Assert.True(run(() => !slot.m_state.isSpinOrStopping() && button(slot, "m_btnSpin").gameObject.activeInHierarchy, 20), "the spin did not end");
			balance += (slot.win() - bet) * 100L;
			win = slot.win();
			Assert.True(run(() => TestApp.session().balance() == balance, 5), "the balance is not the bets less the wins");
		}
		Assert.True(win > 0, "no spin won in 40");
		Assert.True(run(() => slot.m_txtBalance.text == VELDETOSlotUtil.points(balance / 100, true), 5), "the balance shown is " + slot.m_txtBalance.text);
	}

	// The match-3 window the tile opened, once its first offer has come (its start is open).
	static LGWMatch3 match3Ready()
	{
		LGWMatch3 m3 = null;
		Assert.True(run(() => (m3 = find<LGWMatch3>()) != null && m3.isCreate()), "the match-3 did not open");
		Assert.True(run(() => m3.lgaMatch3().isActionStart() && m3.m_tfPoints.text.Length > 0, 10), "the match-3 is not ready to start");
		return m3;
	}

	// A bet toggle as a tap takes it.
	static void tap(UnityEngine.UI.Toggle toggle) { toggle.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }); }

	// One move: two neighbour cells tapped whose swap makes a line of three (the next pair if the game swaps them back);
	// true once the move's turn has ended. A refused move swaps two that make no line: true once they are back and the
	// next tap is taken.
	static bool match3Move(LGWMatch3 m3, bool refused = false)
	{
		VELDETOMatch3Model model = m3.model();
		int step = model.step(), w = model.width(), h = model.height();
		Func<int, int, int> color = (x, y) => x < 0 || y < 0 || x >= w || y >= h ? -1 : model.get(x, y).color();
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
				foreach ((int dx, int dy) in new[] { (1, 0), (0, 1) })
				{
					if (x + dx >= w || y + dy >= h || color(x, y) <= 0 || color(x + dx, y + dy) <= 0)
						continue;
					Func<int, int, int> swapped = (cx, cy) => cx == x && cy == y ? color(x + dx, y + dy) : cx == x + dx && cy == y + dy ? color(x, y) : color(cx, cy);
					bool line = false;
					foreach ((int cx, int cy) in new[] { (x, y), (x + dx, y + dy) })
						for (int k = -2; k <= 0; k++)
							line |= swapped(cx + k, cy) == swapped(cx + k + 1, cy) && swapped(cx + k, cy) == swapped(cx + k + 2, cy)
								|| swapped(cx, cy + k) == swapped(cx, cy + k + 1) && swapped(cx, cy + k) == swapped(cx, cy + k + 2);
					if (line == refused || !run(() => MState.isWait(), 10))
						continue;
					m3.field().getCell(x, y).click();
					m3.field().getCell(x + dx, y + dy).click();
					bool made = model.step() != step;   // the model takes the move at once, or it swaps the cells back
					if (refused)
						return !made && run(() => MState.isWait(), 10);
					if (run(() => !MState.isSwap(), 20) && made)
						return true;
				}
		return false;
	}

	// From the match-3 tile: the bet toggles lower and raise the bet, a game of five moves runs to its end and its win (the
	// score times the coin's price once the score reaches the win line) is paid into the balance shown.
	[Fact]
	public void Match3GameRunsToItsEndFromItsTile()
	{
		try
		{
			openTile("slots_m3goldbag");
			LGWMatch3 m3 = match3Ready();
			tap(m3.m_togglesBet[0]);
			Assert.Equal(50, m3.lgaMatch3().bet());
			tap(m3.m_togglesBet[1]);
			Assert.Equal(200, m3.lgaMatch3().bet());
			tap(m3.m_togglesBet[0]);
			Assert.Equal(50, m3.lgaMatch3().bet());
			long balance = TestApp.session().balance() - 5000;
			m3.gameStart();
			Assert.True(run(() => MState.isWait() && TestApp.session().balance() == balance, 10), "the game did not start with its bet taken");
			run(() => false, 0.5);   // the dealt board shows
			Assert.True(match3Move(m3, true), "a swap that makes no line did not come back to waiting");
			for (int i = 0; i < 5; i++)
				Assert.True(match3Move(m3), "move " + (i + 1) + " was not made");
			int score = m3.model().score();
			balance += score >= 100 ? score * 50 : 0;
			Assert.True(run(() => TestApp.session().balance() == balance && m3.m_tfBalance.text == m3.points(balance / 100, true), 15),
				"the balance is " + TestApp.session().balance() + " shown " + m3.m_tfBalance.text + ", not the bet less the win of score " + score);
		}
		finally
		{
			TestApp.close();
		}
	}

	[Fact]
	public void SolreriaReelSlotSpinsAndPaysFromItsTile()
	{
		try
		{
			openTile("slots_m3modern");
			SolreriaSlot slot = slotReady<SolreriaSlot>();
			spinToWin(slot, slot.onBetPlus, slot.onBetMinus, slot.spin);
		}
		finally
		{
			TestApp.close();
		}
	}

	[Fact]
	public void OlderReelSlotSpinsAndPaysFromItsTile()
	{
		try
		{
			openTile("slots_wd");
			OldSlot slot = slotReady<OldSlot>();
			spinToWin(slot, slot.onBetPlus, slot.onBetMinus, slot.spin);

			// The player leaves his seat to watch: the table's seat, now empty, is built again.
			EVRONIASlotTemplate template = find<EVRONIASlotTemplate>();
			template.gameWatcherEnter();
			Assert.True(run(() => template.m_model.m_places.Count == 1 && ((SELSALIO.Game.Common.Place.VELDETOGamePlace)template.m_model.m_places[0]).m_user == null, 10), "the watcher's table has no seat");
		}
		finally
		{
			TestApp.close();
		}
	}

	// From the Aladdin tile, spins until three lamps start the Triplets bonus: it opens, its start deals the board, three
	// cells of one colour tapped make a triplet that scores its colour's win x the bet, and when its time is up the round
	// closes with the spin's and the bonus's wins paid into the balance shown.
	[Fact]
	public void TripletsBonusOpensFromASpinAndIsPlayed()
	{
		try
		{
			openTile("slots_m3aladdin");
			SolreriaSlot slot = slotReady<SolreriaSlot>();
			var triplets = slot.GetComponentInChildren<SELSALIO.Solreria.Triplets.LGWTriplets>(true);
			for (int i = 0; i < 20 && !triplets.m_btnStart.gameObject.activeInHierarchy; i++)
			{
				Assert.True(run(() => button(slot, "m_btnSpin").interactable, 20), "the slot is not ready to spin");
				slot.spin();
				Assert.True(run(() => slot.m_state.isSpinOrStopping(), 5), "the spin did not start");
				run(() => triplets.m_btnStart.gameObject.activeInHierarchy || !slot.m_state.isSpinOrStopping() && button(slot, "m_btnSpin").interactable, 30);
			}
			Assert.True(triplets.m_btnStart.gameObject.activeInHierarchy, "no spin in 20 started the bonus");
			long balance = TestApp.session().balance() + slot.win() * 100L;   // the spin's win comes with the bonus's

			triplets.onClickStart();
			var field = TestApp.get<SELSALIO.Solreria.Triplets.EVRONIATripletsField>(triplets, "m_field");
			SELSALIO.Solreria.Triplets.EVRONIATripletsCell[,] cells = null;
			Assert.True(run(() => (cells = TestApp.get<SELSALIO.Solreria.Triplets.EVRONIATripletsCell[,]>(field, "m_cells")) != null, 10), "the board was not dealt");
			run(() => false, 0.5);   // the dealt board shows
			var three = cells.Cast<SELSALIO.Solreria.Triplets.EVRONIATripletsCell>().GroupBy(c => c.color()).First(g => g.Count() >= 3).Take(3).ToList();
			foreach (var cell in three)
				cell.click();
			var model = TestApp.get<SELSALIO.Solreria.Triplets.VELDETOTripletsModel>(triplets, "m_model");
			Assert.True(model.score() > 0, "the triplet did not score");
			balance += (long)Math.Round(model.score() * 100);
			Assert.True(run(() => TestApp.session().balance() == balance, 40), "the balance is not the spin's and the bonus's wins");
			Assert.True(run(() => !triplets.isShow() && slot.m_txtBalance.text == VELDETOSlotUtil.points(balance / 100, true), 10), "the balance shown is " + slot.m_txtBalance.text);
		}
		finally
		{
			TestApp.close();
		}
	}

	// A player with 100 points: a reel slot refuses a spin above the balance before it goes out, and a match-3 game refuses a
	// bet toggled above it (200): the popup says so, and no game starts. The balance stays.
	[Fact]
	public void BetAboveTheBalanceIsRefused()
	{
		try
		{
			TestApp.open("slots");
			string login;
			using (Other poor = new Other())
			{
				poor.send("/gift/buy", E("gift", At("gift", 1), At("period", 86400L * (StandInServer.World.startBalance - 10000) / 1000), At("user_from", poor.m_id),
					At("user_to", poor.m_id), At("info", "")));
				login = poor.m_login;
			}
			openTile("slots_m3modern", login);
			SolreriaSlot slot = slotReady<SolreriaSlot>();
			while (slot.betCurrent() <= 100)
				slot.onBetPlus();
			slot.spin();
			run(() => false, 2);
			Assert.True(button(slot, "m_btnSpin").interactable, "the spin went out");
			Assert.Equal(10000L, TestApp.session().balance());
			Assert.Equal("100", slot.m_txtBalance.text);

			TestApp.navigator().sceneBack(false);
			Assert.True(run(() => TestApp.scene() is LGSLobby), "back did not reach the lobby");
			TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == "slots_m3goldbag").onButtonPress();
			LGWMatch3 m3 = match3Ready();
			Text popup = TestApp.get<Text>(TestApp.get<EVRONIAObject>(m3, "m_popup"), "m_txt");
			tap(m3.m_togglesBet[1]);
			Assert.True(popup.text.Length > 0, "the bet above the balance was taken");
			m3.gameStart();
			run(() => false, 2);
			Assert.True(MState.isNoGame(), "the game started");
			Assert.Equal(10000L, TestApp.session().balance());
		}
		finally
		{
			TestApp.close();
		}
	}

	// Every tile of the lobby opens its game and plays once: a reel slot spins (its bet is taken and its win paid), a match-3
	// game of steps starts (its bet is taken), the one-step match-3 makes a move (its bet is taken and its score paid).
	[Fact]
	public void EveryTileOpensAndSpins()
	{
		try
		{
			TestApp.open("slots");
			TestApp.logon();
			string[] handles = TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().Select(c => c.m_room.m_handle).ToArray();
			Assert.Equal(34, handles.Length);
			foreach (string handle in handles)
			{
				TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == handle).onButtonPress();
				Assert.True(run(() => find<LGWSlotBase>() != null || find<LGWMatch3>() != null, 20), handle + " did not open");
				if (find<LGWMatch3>() == null)
				{
					LGWSlotBase slot = slotReady<LGWSlotBase>(handle);
					long balance = TestApp.session().balance();
					slot.GetType().GetMethod("spin", Type.EmptyTypes).Invoke(slot, null);
					Assert.True(run(() => TestApp.session().balance() == balance - (slot.betCurrent() - slot.win()) * 100L, 10), handle + " did not spin");
				}
				else
				{
					LGWMatch3 m3 = match3Ready();
					long balance = TestApp.session().balance();
					long bet = (long)m3.lgaMatch3().bet() * 100 * (m3.lgaMatch3().isSupportSuperGame() ? 2 : 1);
					m3.gameStart();
					Assert.True(run(() => MState.isWait(), 10), handle + " did not start");
					if (m3.lgaMatch3().isOneStep())
					{
						run(() => false, 0.5);   // the dealt board shows
						Assert.True(match3Move(m3), handle + " made no move");
						Assert.True(run(() => TestApp.session().balance() != balance, 10), handle + " took no bet");   // less its score's win
					}
					else
						Assert.Equal(balance - bet, TestApp.session().balance());
				}
				TestApp.navigator().sceneBack(false);
				Assert.True(run(() => TestApp.scene() is LGSLobby), handle + ": back did not reach the lobby");
			}
		}
		finally
		{
			TestApp.close();
		}
	}
}
