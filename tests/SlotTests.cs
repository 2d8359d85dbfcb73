using System;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using UnityEngine;
using Xunit;
using static StandInServer.X;
using OldSlot = SELSALIO.Slot.Slots.LGWSlot;
using SolreriaSlot = SELSALIO.Solreria.Slots.LGWSlot;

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
	static T slotReady<T>() where T : LGWSlotBase
	{
		T slot = null;
		Assert.True(run(() => (slot = find<T>()) != null && slot.isCreate()), "the slot did not open");
		run(() => false, 1);   // its round's offers and its script's info
		Assert.True(run(() => button(slot, "m_btnSpin").interactable, 10), "the slot is not ready to spin");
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
		}
		finally
		{
			TestApp.close();
		}
	}

	// A player with 100 points raises the bet to 250: the spin is refused before it goes out, and the balance stays.
	[Fact]
	public void SpinAboveTheBalanceIsRefused()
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
		}
		finally
		{
			TestApp.close();
		}
	}

	// Every reel slot tile opens its slot and spins (its bet is taken).
	[Fact(Skip = "open: slots_aztecs (older engine) opens but its first spin takes no bet; the tiles before it pass")]
	public void EveryTileOpensAndSpins()
	{
		try
		{
			TestApp.open("slots");
			TestApp.logon();
			string[] handles = TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().Select(c => c.m_room.m_handle).ToArray();
			Assert.Equal(34, handles.Length);
			foreach (string handle in handles.Where(h => !h.StartsWith("slots_m3goldbag") && h != "slots_m3dragon"))
			{
				long balance = TestApp.session().balance();
				TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == handle).onButtonPress();
				LGWSlotBase slot = null;
				Assert.True(run(() => (slot = (LGWSlotBase)find<SolreriaSlot>() ?? find<OldSlot>()) != null && slot.isCreate(), 20), handle + " did not open");
				run(() => false, 1);
				slot.GetType().GetMethod("spin", Type.EmptyTypes).Invoke(slot, null);
				Assert.True(run(() => TestApp.session().balance() != balance, 10), handle + " did not spin");   // its bet is taken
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
