using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Match3;
using Xunit;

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
}
