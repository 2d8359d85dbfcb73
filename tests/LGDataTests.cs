/*
 * Parses a server pack, lifts its command with LGSessionRequest and feeds the competition node to
 * VELDETOCompetition.update, checking the fields it derives. It then checks that dotted keys reach
 * child nodes, that escaped text survives toString and parsing, and that malformed input is
 * refused.
 */
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Session;
using Xunit;

public class LGDataTests
{
	[Fact]
	public void ServerPushIsParsedAndReadByTheCompetitionModel()
	{
		// a /gamer/competition_update push as the socket delivers it, read the way EVRONIACompetition does
		int game = LGConfig.gameId("durak2_podkidnoy");
		// The header fields are all zeros; the StartsWith check below shows toString writes them
		// back unchanged.
		string str = "<pack len=\"00000000\" seq=\"00000012\" hsh=\"00000000\" sgn=\"0000000000000000\">" +
			"<cmd_stc id=\"7\" path=\"/gamer/competition_update\"><competition game=\"" + game + "\" id=\"31\" name=\"win\"" +
			" chart=\"\" list=\"\" user_value=\"12.5\" user_progress=\"3:5:60\" duration=\"1000:61000\" user_place=\"4\"" +
			" progress=\"3:5\" prize=\"50000\"/></cmd_stc></pack>";
		LGData pack = new LGData();
		Assert.True(pack.fromString(str));
		Assert.StartsWith("<pack len=\"00000000\"", pack.toString());

		LGSessionRequest request = LGSessionRequest.lgRequest(pack.node(0));
		VELDETOCompetition competition = new VELDETOCompetition("durak2_podkidnoy", 10);
		Assert.Equal("win", competition.update(request.cmd().node("competition")));
		Assert.Equal(31, competition.m_idWin);
		// The expected values are derived rather than copied: prize 50000 becomes 500, the third
		// field of user_progress gives 60, and duration 1000:61000 gives 61000 - 1000 = 60000.
		Assert.Equal(500, competition.m_prizeWin);
		Assert.Equal(60, competition.m_procentWin);
		Assert.Equal(60000, competition.m_durationWin);
		Assert.Equal(12.5, competition.m_selfValueWin);
		Assert.Equal(4, competition.m_selfPlaceWin);

		// dotted keys reach into child nodes, and the tree survives its own text
		LGData cmd = LGData.lgData("data");
		// The child node is added first so the dotted keys below have a node to address.
		cmd.nodeAdd("competition");
		cmd.attrAddInt("competition.game", 5);
		// The name holds quote, ampersand and angle-bracket characters, so the round trip shows
		// they are escaped and restored.
		cmd.attrAddStr("competition.name", "a<b & \"c\"");
		Assert.Equal(5, cmd.node("competition").attrInt("game"));
		Assert.Null(cmd.node("missing"));
		LGData copy = LGData.lgDataFromString(cmd.toString());
		Assert.Equal("a<b & \"c\"", copy.attrStr("competition.name"));

		// Plain text that is not XML makes fromString return false, and an unclosed root makes
		// lgDataFromString return null.
		Assert.False(new LGData().fromString("balance=100"));
		Assert.Null(LGData.lgDataFromString("<pack len=\"1\">"));
	}
}
