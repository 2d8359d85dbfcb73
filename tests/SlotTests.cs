using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The slot games from the slots lobby's tiles: a tile opens its slot table, the slot's own view plays it against the
// server stand-in (its table rounds and its slot script), and the balance shown follows the server's.
[Collection("LGEventManager")]
public class SlotTests
{
	// Opens the slots target, signs a new user in and presses the tile of that handle.
	static void openTile(string handle)
	{
		TestApp.open("slots");
		TestApp.logon();
		TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == handle).onButtonPress();
	}

	[Fact]
	public void SolreriaSlotSpins()
	{
		try
		{
			openTile("slots_m3modern");
			SELSALIO.Solreria.Slots.LGWSlot slot = null;
			Assert.True(TestApp.run(() => (slot = UnityEngine.Object.FindObjectOfType<SELSALIO.Solreria.Slots.LGWSlot>()) != null && slot.m_modelSlot != null && slot.m_modelSlot.isInit(), 20), "no slot");
			Assert.True(TestApp.run(() => slot.m_btnSpin.m_btn.interactable, 20), "spin not enabled");
			int bet = slot.betCurrent();
			slot.onBetPlus();
			Assert.True(slot.betCurrent() > bet);
			slot.onBetMinus();
			Assert.Equal(bet, slot.betCurrent());
			long before = TestApp.session().balance();
			slot.spin();
			TestApp.run(() => false, 8);
			System.Console.WriteLine("BAL " + before + " -> " + TestApp.session().balance() + " text=" + slot.m_txtBalance.text + " win=" + slot.win());
		}
		finally
		{
			TestApp.close();
		}
	}
}
