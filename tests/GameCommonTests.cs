using SELSALIO.Common;
using SELSALIO.Game.Billiards.Context;
using Xunit;

public class GameCommonTests
{
	[Fact]
	public void TableDataReachesTheGameContextBySeat()
	{
		// the entry payload LGAdapterStandard.tableData() builds: the convention, then VELDETOTable.toXmlFull()
		LGData data = LGData.lgDataFromString(
			"<table_data><convention places=\"2\" bet=\"10000\"/><data>" +
			"<users><user id=\"501\" places=\"1\" rating_total=\"1500\"><game score=\"7\"/></user>" +
			"<user id=\"502\" places=\"2\"><game score=\"3\"/></user></users>" +
			"<game turn=\"2\"><board balls=\"15\"/></game></data></table_data>");

		// as LGABilliards.onContextReceive makes it; the adapter sets the table afterwards
		VELDETOBilliardsContext billiards = new VELDETOBilliardsContext(null, data);
		Assert.Equal(2, billiards.m_dataGame.attrInt("turn"));
		Assert.Equal(15, billiards.m_dataBilliards.attrInt("balls"));
		Assert.Equal(501, billiards.m_dataUsers[1].attrInt("id"));
		Assert.Equal(3, billiards.m_dataUsers[2].attrInt("game.score"));
		Assert.False(billiards.m_dataUsers.ContainsKey(3));

		// a casino user holds several seats, each with its own game node, as LGARoulette reads them
		LGData casino = LGData.lgDataFromString(
			"<table_data><data><users><user id=\"601\"><place id=\"1\"><game bet=\"200\"/></place>" +
			"<place id=\"3\"><game bet=\"500\"/></place></user></users><game><pokers state=\"2\"/></game></data></table_data>");
		VELDETOPokerContext poker = new VELDETOPokerContext(null, casino);
		Assert.Equal(2, poker.m_dataPoker.attrInt("state"));
		Assert.Equal(200, poker.m_dataUsers[1].attrInt("game.bet"));
		Assert.Equal(500, poker.m_dataUsers[3].attrInt("game.bet"));
		Assert.Equal(2, poker.m_dataUsers.Count);
	}
}
