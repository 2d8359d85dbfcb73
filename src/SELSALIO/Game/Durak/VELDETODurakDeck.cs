/*
 * Checks a deal from data on a separate deck: it moves cards from the end of the list, six to each
 * of four hands, and rejects the deal if any hand holds five or more of one suit.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;

namespace SELSALIO.Game.Durak
{
	public class VELDETODurakDeck: VELDETOCardDeck
	{
		public override bool shuffleCheck(LGData data)
		{
			int		i,j;

			VELDETOCardDeck deck = VELDETOCardDeck.deck(m_deck.Count);
			deck.fillFromNode(data);

			VELDETOCardHand[] hands = new VELDETOCardHand[4];

			for (j=0; j<4; ++j)
			{
				hands[j] = new VELDETOCardHand();

				for (i=0; i<6; ++i)
				{
					deck.cardAt(deck.cardCount()-1).move(hands[j]);
				}
			}

			for (j=0; j<4; ++j)
			{
				int[] suits = new int[4];
				foreach (VELDETOCard card in hands[j].cards())
				{
					// m_suit values 1 to 4 map to counter slots 0 to 3.
					suits[(int)card.m_suit-1]++;
				}

				for (i=0; i<4; ++i)
				{
					if (suits[i]>4)
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
