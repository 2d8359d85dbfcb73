using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using Xunit;

public class CardTests
{
	[Fact]
	public void DurakBeatOrderAndAShuffleEverySeatDealsAlike()
	{
		// ids: 13 per suit from the two, spades first: 5 = six of spades, 12 = king, 44 = six of hearts
		VELDETOCard.setValuesOrder(null);
		VELDETOCard six = VELDETOCard.card(5), king = VELDETOCard.card(12), trump = VELDETOCard.card(44);
		Assert.Equal(LGCardValue.LGCardValueK, king.m_value);
		Assert.Equal(LGCardSuit.LGCardSuitHearts, trump.m_suit);

		// the suit order VELDETODurak.checkBeat builds for a hearts trump
		int[] trumpValues = { 1, 3, 2, 4 };
		int[] order = new int[4];
		for (int i = 0; i < 4; i++)
			order[trumpValues[i] - 1] = i;
		int hearts = (int)LGCardSuit.LGCardSuitHearts;
		Assert.True(VELDETOCardHand.compare(king, six, order, hearts));
		Assert.False(VELDETOCardHand.compare(six, king, order, hearts));
		Assert.True(VELDETOCardHand.compare(trump, king, order, hearts));
		Assert.False(VELDETOCardHand.compare(king, trump, order, hearts));

		// the server's answer to gameShuffle(36) lays out the deck; numbers that are no permutation are refused
		List<string> numbers = new List<string>();
		for (int i = 0; i < 36; i++)
			numbers.Add(((7 * i) % 36).ToString());
		VELDETOCardDeck shuffler = VELDETOCardDeck.deck(36);
		Assert.Null(shuffler.shuffleTry("1,1,2"));
		string packet = shuffler.shuffleTry(string.Join(",", numbers)).toString();

		// each seat deals two hands of six from the top of the packet it got, as beginGame does
		string[] deals = new string[2];
		for (int seat = 0; seat < 2; seat++)
		{
			VELDETOCardDeck deck = VELDETOCardDeck.deck(36);
			deck.fillFromNode(LGData.lgDataFromString(packet));
			VELDETOCardHand[] hands = { new VELDETOCardHand(), new VELDETOCardHand() };
			foreach (VELDETOCardHand hand in hands)
				for (int j = 0; j < 6; j++)
					deck.cardAt(deck.cardCount() - 1).move(hand);
			Assert.Equal(24, deck.cardCount());
			Assert.Same(hands[0], hands[0].cardAt(0).location());
			deals[seat] = hands[0].toString() + "/" + hands[1].toString();
		}
		Assert.Equal(deals[0], deals[1]);
		// the top card is deck slot 7*35 % 36 = 29: the eight of hearts, id 46
		Assert.Contains("46", deals[0].Split('/')[0].Split(','));
	}
}
