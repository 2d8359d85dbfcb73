using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Match3;
using SELSALIO.Game.Slots;
using UnityStandIn;
using Xunit;
using OldSlot = SELSALIO.Slot.Slots;
using Solreria = SELSALIO.Solreria.Slots;

// The model talks to the field through LGEventManager, a singleton shared by this collection.
[Collection("LGEventManager")]
public class SlotTests
{
	class Field : LGObject
	{
		public List<VELDETOMatch3CascadeResult> m_results = new List<VELDETOMatch3CascadeResult>();
		public bool m_turnEnd;
		public void onResult(LGEvent e) { m_results.Add(e.m_data as VELDETOMatch3CascadeResult); }
		public void onTurnEnd(LGEvent e) { m_turnEnd = true; }
	}

	// Swapping (2,4) and (3,4) makes 1,1,1 on the bottom row; once it is gone the cells above fall
	// and make 2,2,2 at x 1..3, a second cascade.
	[Fact]
	public void Match3SwapMatchesAndCascades()
	{
		LGEventManager manager = new LGEventManager();
		Assert.True(manager.create());
		try
		{
			Field field = new Field();
			field.eventSign("/event/m3/eModelSwap", field.onResult);
			field.eventSign("/event/m3/eModelCascadeResult", field.onResult);
			field.eventSign("/event/m3/eModelTurnEnd", field.onTurnEnd);

			VELDETOMatch3Model model = new VELDETOMatch3Model(null);
			model.initBaseParam(5, 5, 4, 5);
			int[,] board = { { 4, 3, 1, 3, 4 }, { 2, 4, 3, 4, 2 }, { 4, 1, 4, 1, 1 }, { 3, 2, 2, 4, 3 }, { 1, 1, 2, 1, 4 } };
			List<int> colors = new List<int>();
			for (int i = 0; i < 40; i++)
				colors.Add(i % 4 + 1);
			model.initParam(1f, 5, 0, board, colors, new List<int> { 0 });

			Assert.False(model.swapBallsWithDifficulty(0, 0, 1, 0));
			Assert.True(model.swapBallsWithDifficulty(2, 4, 3, 4));

			Assert.True(field.m_turnEnd);
			Assert.Equal(4, model.step());
			Assert.True(field.m_results.Count >= 2);
			VELDETOMatch3Combination first = field.m_results[0].combinations()[0];
			Assert.True(first.isSwap());
			Assert.True(first.contains(20) && first.contains(21) && first.contains(22) && first.count() == 3);
			VELDETOMatch3CascadeResult second = field.m_results[1];
			Assert.Equal(2, second.level());
			Assert.Contains(second.combinations(), c => c.contains(21) && c.contains(22) && c.contains(23));
			Assert.Equal("3,2,2,2,4", second.boardStart().toString(false).Split(';')[4]);
			Assert.True(model.score() >= 4);
			Assert.Equal(model.score(), model.scoreEndStep());
		}
		finally
		{
			manager.destroy();
		}
	}

	const string s_model = "xml/slots/slots_paradise_model";

	// The models need the application's event manager and session (the balance picks the coin).
	static void openApp()
	{
		StandInPlayer.Reset();
		PlayerScene.build("poker");
		Assert.True(StandInPlayer.Run(30, () => LGApplication.app() != null && LGApplication.app().session() != null), "the application did not start");
	}

	// The older engine in local mode: spins until one wins, then every reel shows a run of its strip,
	// every win sits on a played line (or is a scatter) with the combination's symbols or the wild (9),
	// pays pay x line bet, and no played line without a win starts with three of a kind.
	[Fact]
	public void OlderEngineSpinsLocallyFromTheModelReels()
	{
		OldSlot.VELDETOSlotModel model = null;
		try
		{
			openApp();
			model = new OldSlot.VELDETOSlotModel(new LGASlotTemplate());
			model.init(LGData.lgDataFromResource(s_model));
			Assert.Equal(5, model.reelCount());
			OldSlot.VELDETOSlotSpinResult r = null;
			for (int i = 0; i < 1000 && (r == null || r.win() == 0); i++)
			{
				model.spinResultCalc();
				r = model.result();
			}
			Assert.True(r.win() > 0, "no spin won in 1000");
			for (int i = 1; i <= 5; i++)
			{
				OldSlot.VELDETOSlotReel strip = model.reel(i);
				List<int> shown = r.reel(i);
				Assert.Contains(Enumerable.Range(0, strip.symbolCount()), s => Enumerable.Range(0, 3).All(j => strip.symbol(s + j) == shown[j]));
			}
			int sum = 0;
			List<int> won = new List<int>();
			for (int i = 0; i < r.combinationCount(); i++)
			{
				OldSlot.VELDETOSlotSpinResultComb rc = r.combination(i);
				OldSlot.VELDETOSlotCombination c = model.comb(rc.id());
				Assert.True(c.isScatter() || model.isLine(rc.position()));
				for (int k = 0; k < c.symbolCount(); k++)
					Assert.True(r.symbol(rc.cell(k)) == c.symbol(k) || r.symbol(rc.cell(k)) == 9 && !c.isScatter());
				Assert.Equal(c.pay() * model.betLineCurrent(), rc.win());
				sum += rc.win();
				won.Add(rc.position());
			}
			Assert.Equal(sum, r.win());
			foreach (int line in model.groupCurrentList().Where(l => !won.Contains(l)))
			{
				OldSlot.VELDETOSlotPosition p = model.position(line);
				Assert.DoesNotContain(Enumerable.Range(1, 9), s => Enumerable.Range(0, 3).All(k => r.symbol(p.coord(k)) == s || r.symbol(p.coord(k)) == 9));
			}
		}
		finally
		{
			model?.clear();
			TestApp.close();
		}
	}

	class Listener : LGObject
	{
		public Solreria.VELDETOSlotSpinResult m_result;
		public void onResult(LGEvent e) { m_result = e.m_data as Solreria.VELDETOSlotSpinResult; }
	}

	// A finished turn as the server sends it: the script's spin reply (<data><action window=..>) url-encoded as its
	// context and the win in hundredths.
	static Solreria.VELDETOSlotSpinResult feed(Listener view, LGASlotTemplate lga, string reply)
	{
		view.m_result = null;
		LGData turnMake = LGData.lgData("data");
		LGData turn = turnMake.nodeAdd("turn");
		turn.attrAdd("action", "finish");
		turn.attrAdd("win", LGData.lgDataFromString(reply).attrStr("action.win"));
		turn.attrAdd("context", LGCommon.urlEncode(reply));
		view.eventSend(lga.eventTurnRecv, turnMake);
		return view.m_result;
	}

	// A Solreria slot shows the spin the server sends: the window row by row (top row first) on its reels and
	// the win, which it also works out from its paylines. 8,8,8 on the top row is line 2; then the stand-in's
	// own spins must agree with the slot's lines.
	[Fact]
	public void SolreriaSlotShowsTheServerSpin()
	{
		LGASlotTemplate lga = new LGASlotTemplate();
		Solreria.VELDETOSlotModel model = null;
		Listener view = new Listener();
		try
		{
			openApp();
			model = new Solreria.VELDETOSlotModel(lga);
			view.eventSign("/event/slot/spin/rResult", view.onResult);
			model.init(LGData.lgDataFromResource(s_model));
			int[] window = { 8, 8, 8, 1, 2, 1, 2, 3, 4, 5, 3, 4, 5, 6, 7 };
			int win = 25 * model.betLineCurrent();
			string reply = "<data><action name=\"spin\" state=\"spin\" window=\"" + string.Join(",", window) + "\" win=\"" + win * 100 + "\"/></data>";
			Solreria.VELDETOSlotSpinResult r = feed(view, lga, reply);
			Assert.NotNull(r);
			Assert.Equal(new List<int> { 3, 1, 8 }, r.reel(1));
			Assert.Equal(new List<int> { 7, 5, 2 }, r.reel(5));
			for (int pos = 1; pos <= 15; pos++)
				Assert.Equal(window[pos - 1], r.symbol(pos));
			Assert.Equal(1, r.combinationCount());
			Assert.Equal(2, r.combination(0).position());
			Assert.Equal(win, r.win());
			Assert.Equal(win, model.win());
			Assert.True(model.isStateScriptSpin());

			StandInServer.World server = new StandInServer.World();
			for (int i = 0; i < 20; i++)
			{
				reply = server.slotScript("slots_paradise", XElement.Parse("<data><user act=\"spin\" handle=\"slots_paradise\" betline=\"" +
					model.betLineCurrent() * 100 + "\" lines=\"" + model.linesCurrent() + "\"/></data>"));
				r = feed(view, lga, reply);
				LGData action = LGData.lgDataFromString(reply).node("action");
				Assert.Equal(action.attrStr("window"), string.Join(",", Enumerable.Range(1, 15).Select(r.symbol)));
				Assert.Equal(action.attrInt("win") / 100, r.win());
				Assert.Equal(r.win(), model.win());
			}
		}
		finally
		{
			view.eventUnsignAll();
			model?.clear();
			TestApp.close();
		}
	}
}
