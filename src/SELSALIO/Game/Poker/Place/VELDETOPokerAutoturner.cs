/*
 * Holds one queued automatic poker action for the local player and plays it when asked.
 * autoturnerSet creates a single static instance per place model, destroying any previous one. The
 * static gTurn* methods feed it table events, tracking this round's highest bet and the big blind,
 * and both are reset at each new round. The UI picks an action with an auto*Select method, and
 * autoTurnMake later runs it once against the model, clears the choice and disables the view's
 * buttons.
 */
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Poker.Convention;
using UnityEngine;
using UnityEngine.UI;

// Manual/auto game control

namespace SELSALIO.Game.Poker.Place
{
	public class VELDETOPokerAutoturner : SELSALIO.Common.VELDETOObject
	{
		static private VELDETOPokerAutoturner						g_placeAutoturner;

		public VELDETOPokerPlaceMy									m_model;
		/// <summary>
		/// autoTurnMake acts only when this flag is set and m_autoTurn is not AUTO_NONE.
		/// </summary>
		public bool												m_autoTurnSelected = false;

		public enum LGPokerAutoTurn
		{
			AUTO_NONE = 0,
			AUTO_FOLD,
			AUTO_CALLBB_FOLD,
			AUTO_CALL_FOLD,
			AUTO_CHECK_FOLD,
			AUTO_CHECK,
			AUTO_CHECK_CALL,
			AUTO_RAISE_ANY,
			AUTO_ALL_IN,
		}

		public LGPokerAutoTurn									m_autoTurn = LGPokerAutoTurn.AUTO_NONE;

		/// <summary>
		/// Highest bet seen this round: set from the big blind and only ever raised by turnWithBet.
		/// </summary>
		private long											m_lastBet = 0;
		private long											m_callLimit = 0;
		/// <summary>
		/// Big blind of this round, cleared to zero once any bet exceeds it, so call-BB-fold then
		/// folds.
		/// </summary>
		private long											m_bb = 0;
		private long											m_limit = 0;

		public EVRONIAPokerPlaceMy									m_view;

		public static VELDETOPokerAutoturner autoturnerSet(VELDETOPokerPlaceMy model)
		{
			if (g_placeAutoturner != null) g_placeAutoturner.destroy();
			g_placeAutoturner = new VELDETOPokerAutoturner();
			g_placeAutoturner.m_model = model;
			return g_placeAutoturner;
		}

		public static VELDETOPokerAutoturner autoturner()
		{
			return g_placeAutoturner;
		}

		public void autoFoldSelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_FOLD;
			m_autoTurnSelected = true;
		}

		public void autoCallBBFoldSelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_CALLBB_FOLD;
			m_autoTurnSelected = true;
		}

		public void autoCallFoldSelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_CALL_FOLD;
			m_autoTurnSelected = true;
			// Captured when chosen: with betMax 200 and own bet 50 the limit is 150, and a later
			// amount to call above it folds instead of calling.
			m_callLimit = m_model.m_poker.betMax() - m_model.bet();
		}

		public void autoCheckFoldSelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_CHECK_FOLD;
			m_autoTurnSelected = true;
		}

		public void autoCheckSelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_CHECK;
			m_autoTurnSelected = true;
		}

		public void autoCheckCallSelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_CHECK_CALL;
			m_autoTurnSelected = true;
		}

		public void autoRaiseAnySelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_RAISE_ANY;
			m_autoTurnSelected = true;
		}

		public void autoAllinSelect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_ALL_IN;
			m_autoTurnSelected = true;
		}

		public void autoDeselect()
		{
			m_autoTurn = LGPokerAutoTurn.AUTO_NONE;
			m_autoTurnSelected = false;
		}

		public void autoTurnMake()
		{
			if (m_autoTurnSelected == false || m_autoTurn == LGPokerAutoTurn.AUTO_NONE)
			{
				return;
			}

			switch (m_autoTurn)
			{
				case LGPokerAutoTurn.AUTO_FOLD:
					autoFold();
					break;
				case LGPokerAutoTurn.AUTO_CALLBB_FOLD:
					autoCallBBFold();
					break;
				case LGPokerAutoTurn.AUTO_CALL_FOLD:
					autoCallFold();
					break;
				case LGPokerAutoTurn.AUTO_CHECK_FOLD:
					autoCheckFold();
					break;
				case LGPokerAutoTurn.AUTO_CHECK:
					autoCheck();
					break;
				case LGPokerAutoTurn.AUTO_CHECK_CALL:
					autoCheckCall();
					break;
				case LGPokerAutoTurn.AUTO_RAISE_ANY:
					autoRaiseAny();
					break;
				case LGPokerAutoTurn.AUTO_ALL_IN:
					autoAllin();
					break;
			}

			// Clearing the choice after acting keeps it from firing again on the next turn.
			autoDeselect();

			if (m_view != null) m_view.disableAllButtons();
		}

		public void autoFold()
		{
			m_model.turnFold();
		}

		public void autoCallFold()
		{
			// Compares the amount still to call with the limit captured at selection; lastBet 300,
			// own bet 100 and limit 150 leave 200 to call, which exceeds the limit, so fold.
			if (m_lastBet - m_model.bet() > m_callLimit)
			{
				m_model.turnFold();
				return;
			}

			m_model.turnCall();
		}

		public void autoCallBBFold()
		{
			// With a big blind of 100 and no raise, lastBet stays 100 and the player calls; a bet
			// of 300 makes lastBet 300 and m_bb 0, so the player folds.
			if (m_lastBet > m_bb)
			{
				m_model.turnFold();
				return;
			}

			m_model.turnCall();
		}

		public void autoCheckFold()
		{
			// Folds only when a bet above the player's own is outstanding; otherwise nothing is
			// owed and a check is made.
			if (m_lastBet > 0 && m_lastBet > m_model.m_bet)
			{
				m_model.turnFold();
				return;
			}

			m_model.turnCheck();
		}

		public void autoCheck()
		{
			m_model.turnCheck();
		}

		public void autoCheckCall()
		{
			if (m_lastBet > 0 && m_lastBet > m_model.m_bet)
			{
				// A call needs strictly more chips than the bet to match; balance 80 plus bet 20
				// against lastBet 100 goes all-in.
				if (m_model.m_gameBalance + m_model.m_bet > m_lastBet) m_model.turnCall();
				else m_model.turnAllIn();
				return;
			}

			m_model.turnCheck();
		}

		public void autoRaiseAny()
		{
			// Returns without acting when no view is attached.
			if (m_view == null) return;

            VELDETOPokerConvention tConvention = (VELDETOPokerConvention)m_model.m_poker.m_convention;

			int tChipPrice = tConvention.m_chipPrice * 2;
			int tMinBetSize = tConvention.m_chipPrice;
            if (m_model.isLimitPoker() == true)
            {
                // Limit poker steps by two chip prices in the first two rounds and by four
                // afterwards.
                tChipPrice = m_model.m_poker.m_round <= 2 ? tMinBetSize * 2 : tMinBetSize * 4;
            }

			// Target total bet: chip price 10, lastBet 40, own bet 20 and balance 100 give a
			// target of 60, affordable since 120 >= 60, so raise by 40.
			long tBet = m_lastBet + tChipPrice;
			if (m_model.m_gameBalance + m_model.m_bet >= tBet)
			{
				// With no bet on the table yet, the step is placed as an opening bet.
				if (m_lastBet == 0)
				{
					m_model.turnBet(tChipPrice);
				}
				else
				{
					m_model.turnRaise(tBet - m_model.m_bet);
				}
			}
			else
			{
				// When the target exceeds the stack, everything goes in.
				m_model.turnAllIn();
			}
		}

		public void autoAllin()
		{
			m_model.turnAllIn();
		}

		public void turnWithBet(long bet)
		{
			// Only increases, so a smaller later bet does not lower the amount to match.
			if (m_lastBet < bet)
			{
				m_lastBet = bet;
			}

			if (m_lastBet > m_bb)
			{
				m_bb = 0;
			}
		}

		public void turnNewRound()
		{
			m_bb = 0;
			m_lastBet = 0;
		}

		public void turnWithBigBlind(long bb)
		{
			m_lastBet = bb;
			m_bb = bb;
		}

		static public void gTurnWithBet(long bet)
		{
			if (g_placeAutoturner != null)
			{
				g_placeAutoturner.turnWithBet(bet);
			}
		}

		static public void gTurnWithBigBlind(long bb)
		{
			if (g_placeAutoturner != null)
			{
				g_placeAutoturner.turnWithBigBlind(bb);
			}
		}

		static public void gTurnNewRound()
		{
			if (g_placeAutoturner != null)
			{
				g_placeAutoturner.turnNewRound();
			}
		}
	}
}
