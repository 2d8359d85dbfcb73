using SELSALIO.Common;
using Xunit;

public class LGCommonTests
{
	[Fact]
	public void BalanceSentEncodedIsDecodedWithTheSessionKey()
	{
		// the server writes user.balance as xorEncode3(balance, session key, n); the session reads it back
		string key = new string('k', 64) + new string('7', 64);
		LGData msg = LGData.lgData("ok");
		msg.attrAddStr("user.balance", LGCommon.xorEncode3("1234567", key, 4));
		LGData received = LGData.lgDataFromString(msg.toString());
		Assert.Equal(1234567L, LGCommon.balanceDecode(received.attrStr("user.balance"), key));
		Assert.Equal(0L, LGCommon.balanceDecode("", key));

		// the pack length header and junk numbers
		Assert.Equal(63, LGCommon.stringToInt("00000063"));
		Assert.Equal(0, "abc".stringToInt());
		Assert.Equal(0, LGCommon.stringToInt(null));
	}
}
