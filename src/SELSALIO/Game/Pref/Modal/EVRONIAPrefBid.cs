/*
 * Runs the local player's bid and order dialog. A caller first fills it through
 * updateWindowDataWithMinBidWithMisere, for bidding with misere buttons, or through
 * updateWindowDataWithMinOrder, for ordering with exit-without-3. Both set m_bidValue and
 * m_minBid, draw the bid and set the button states. Each arrow handler splits m_bidValue into
 * rank, suit and prikup flag through the VELDETOPref game, steps one part, rebuilds the order with
 * valueOfTheBidByRangAndBySuitWithPrikup, then redraws and re-evaluates the arrows. The final
 * buttons hand the choice to the VELDETOPrefPlaceMy held in m_data and close the modal, so m_data
 * must be that place before setup or any handler runs.
 */
namespace SELSALIO.Game.Pref.Modal
{
	using SELSALIO.Game.Common.Card;
	using SELSALIO.Game.Common.Modal;
	using SELSALIO.Game.Pref;
	using SELSALIO.Game.Pref.Convention;
	using SELSALIO.Game.Pref.Place;
	using UnityEngine;
	using UnityEngine.UI;


	/// <summary>
	/// Bid dialog. m_bidValue walks between orders through rank/suit/prikup steps and never drops
	/// below m_minBid; every handler reads the placement through m_data as VELDETOPrefPlaceMy.
	/// </summary>
	public class EVRONIAPrefBid : EVRONIAGameModal
	{
		public Text m_title;
		public Button m_buttonMisere;
		public Text m_buttonMisereLabel;
		public Button m_buttonMisereNoPrikup;
		public Text m_buttonMisereNoPrikupLabel;
		public Text m_bidRang;
		public Text m_bidSuitLabel;
		public EVRONIACardTrump m_bidSuit;
		public Button m_buttonRangUp;
		public Button m_buttonRangDown;
		public Button m_buttonSuitUp;
		public Button m_buttonSuitDown;
		public Button m_buttonBid;
		public Text m_buttonBidLabel;
		public Button m_buttonPass;
		public Text m_buttonPassLabel;
		public Button m_buttonExitWithout3;
		public Text m_buttonExitWithout3Label;
		/// <summary>
		/// NonSerialized keeps Unity from saving these runtime values with the component; they are
		/// set only by the setup methods and the arrow handlers.
		/// </summary>
		[System.NonSerialized]
		public VELDETOPref.LGPrefOrder m_bidValue;
		[System.NonSerialized]
		public VELDETOPref.LGPrefOrder m_minBid;
		[System.NonSerialized]
		public int m_misere = 0;


		/// <summary>
		/// Model behind the m_bidSuit view, created in onAwake and given each new suit by
		/// updateBidTextAndImageForBid.
		/// </summary>
		[System.NonSerialized]
		private VELDETOCardTrump m_bidSuitModel = null;


		protected override void onAwake()
		{
			base.onAwake();
			// Model and view are linked both ways, and the view is set to draw only the suit
			// symbol, not a card face.
			m_bidSuitModel = VELDETOCardTrump.trump();
			m_bidSuit.m_model = m_bidSuitModel;
			m_bidSuitModel.m_view = m_bidSuit;
			m_bidSuit.m_showCard = false;
			m_bidSuit.m_showSuit = true;
		}


		protected override void onStart()
		{
			base.onStart();
		}


		protected override void onRetire()
		{
			// The model is cleaned before its view is destroyed, and the view reference is cleared
			// before the base retire runs.
			m_bidSuitModel.clean();
			if (m_bidSuit != null)
			{
				m_bidSuit.destroy();
				m_bidSuit = null;
			}
			base.onRetire();
		}


		protected override void onTimer()
		{
			// On timeout the current m_bidValue is submitted when both the exit-without-3 and bid
			// buttons are assigned. Otherwise the player passes if a pass button exists, and with
			// neither nothing is sent.
			if (m_buttonExitWithout3 != null && m_buttonBid != null)
			{
				onBidTouch();
			}
			else if (m_buttonPass != null)
			{
				onPassTouch();
			}
		}


		/* misere/поставить */
		public void updateWindowDataWithMinBidWithMisere(VELDETOPref.LGPrefOrder minBid, int misere)
		{
			logMsg("<color=red><b>updateWindowDataWithMinBidWithMisere</b></color>");
			m_title.text = localizable("pref.game.bid_title");
			m_bidValue = minBid;
			m_minBid = minBid;
			m_misere = misere;
			// Misere orders are not a valid start for the arrows, so both values move to the next
			// enum member; the misere checks below still compare the unmodified minBid.
			if ((minBid == VELDETOPref.LGPrefOrder.LGPrefOrderMisere) || (minBid == VELDETOPref.LGPrefOrder.LGPrefOrderMisereNoPrikup))
			{
				m_bidValue = m_bidValue + 1;
				m_minBid = m_minBid + 1;
			}
			updateBidTextAndImageForBid(m_bidValue);
			if (m_buttonMisereLabel != null)
			{
				m_buttonMisereLabel.text = localizable("pref.game.bid_misere");
			}
			if (m_buttonMisereNoPrikupLabel != null)
			{
				m_buttonMisereNoPrikupLabel.text = localizable("pref.game.bid_misere_no_prikup");
			}
			if (m_buttonBidLabel != null)
			{
				m_buttonBidLabel.text = localizable("pref.game.bid_ok");
			}
			if (m_buttonPassLabel != null)
			{
				m_buttonPassLabel.text = localizable("pref.game.bid_pass");
			}
			/* примечание: не делать misere плюс misereNoPrikup, т.к. позже будет показываться одна из двух */
			if (m_misere != 2)
			{
				if (m_buttonMisere != null)
				{
					// Misere is offered only while m_misere is 0 and the minimum is at most 4
					// spades, and misere without prikup only up to 5 spades; for example, a
					// minimum of 5 spades leaves only the second enabled. Labels fade to alpha 0.2
					// when disabled and 0.8 when enabled.
					m_buttonMisere.interactable = ((m_misere == 0) && (minBid <= VELDETOPref.LGPrefOrder.LGPrefOrder4Spades));
					Color c = m_buttonMisereLabel.color;
					c.a = m_buttonMisere.interactable ? 0.8f : 0.2f;
					m_buttonMisereLabel.color = c;
				}
				if (m_buttonMisereNoPrikup != null)
				{
					m_buttonMisereNoPrikup.interactable = ((m_misere == 0) && (minBid <= VELDETOPref.LGPrefOrder.LGPrefOrder5Spades));
					Color c = m_buttonMisereNoPrikupLabel.color;
					c.a = m_buttonMisereNoPrikup.interactable ? 0.8f : 0.2f;
					m_buttonMisereNoPrikupLabel.color = c;
				}
				updateButtonsStatus();
			}
			else
			{
				// With m_misere 2 only misere without prikup and pass remain. The arrows and the
				// bid button are switched off directly, and updateButtonsStatus is skipped so
				// nothing turns them back on.
				if (m_buttonMisere != null)
				{
					m_buttonMisere.interactable = false;
					Color c = m_buttonMisereLabel.color;
					c.a = 0.2f;
					m_buttonMisereLabel.color = c;
				}
				if (m_buttonMisereNoPrikup != null)
				{
					m_buttonMisereNoPrikup.interactable = true;
					Color c = m_buttonMisereNoPrikupLabel.color;
					c.a = 0.8f;
					m_buttonMisereNoPrikupLabel.color = c;
				}

				m_buttonRangUp.interactable = false;
				m_buttonRangDown.interactable = false;
				m_buttonSuitUp.interactable = false;
				m_buttonSuitDown.interactable = false;
				m_buttonBid.interactable = false;
			}
		}


		/* order/ответить */
		public void updateWindowDataWithMinOrder(VELDETOPref.LGPrefOrder minOrder)
		{
			logMsg("<color=red><b>updateWindowDataWithMinOrder</b></color>");
			m_title.text = localizable("pref.game.order_title");
			m_bidValue = minOrder;
			m_minBid = minOrder;
			updateBidTextAndImageForBid(m_bidValue);
			if (m_buttonBidLabel != null)
			{
				m_buttonBidLabel.text = localizable("pref.game.bid_ok");
			}
			// Unity's object test is false for a missing or destroyed label, so the exit button is
			// configured only when its label exists; whether it is usable comes from the
			// convention's m_exitWithout3 flag.
			if (m_buttonExitWithout3Label)
			{
				m_buttonExitWithout3Label.text = localizable("pref.game.order_exit_without3");
				VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
				m_buttonExitWithout3.interactable = (gamePref.m_convention as VELDETOPrefConvention).m_exitWithout3;
				Color c = m_buttonExitWithout3Label.color;
				c.a = m_buttonExitWithout3.interactable ? 0.8f : 0.2f;
				m_buttonExitWithout3Label.color = c;
			}
			updateButtonsStatus();
		}


		/// <summary>
		/// Reads m_bidValue rather than the bid argument, so callers set m_bidValue before calling.
		/// The rank is shown as the integer of the LGCardValue member, and a bid without a suit
		/// shows a text label in place of the suit view.
		/// </summary>
		public void updateBidTextAndImageForBid(VELDETOPref.LGPrefOrder bid)
		{
			VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
			LGCardValue bidRangValue = gamePref.rangOfTheBid(m_bidValue);
			LGCardSuit bidSuit = gamePref.suitOfTheBid(m_bidValue);
			bool prikup = gamePref.isTherePrikupInTheBid(m_bidValue);
			m_bidRang.text = ((int)bidRangValue).ToString();
			m_bidSuit.gameObject.SetActive(bidSuit != LGCardSuit.LGCardSuitNone);
			m_bidSuitLabel.gameObject.SetActive(bidSuit == LGCardSuit.LGCardSuitNone);
			if (bidSuit == LGCardSuit.LGCardSuitNone)
			{
				// A suitless bid without prikup gets the no-prikup label, and one with prikup gets
				// the no-trump label.
				if (!prikup)
				{
					m_bidSuitLabel.text = localizable("pref.game.bid_no_prikup");
				}
				else
				{
					m_bidSuitLabel.text = localizable("pref.game.bid_no_trump");
				}
				return;
			}
			m_bidSuitModel.m_suit = bidSuit;
			m_bidSuit.showSuit2();
		}


		/// <summary>
		/// The first four checks are shared by all four arrow tests: a current bid under the
		/// minimum, a rank outside 6 to 10, a suit past hearts, or no rank at all disables the
		/// arrow. Here bids without prikup below rank 9 are also refused, and rank 10 is the top
		/// rank so it cannot go up.
		/// </summary>
		private bool isPossibleToRangUpWithRangWithSuitWithPrikup(LGCardValue rang, LGCardSuit suit, bool prikup)
		{
			if (m_bidValue < m_minBid)
			{
				return false;
			}
			if ((rang > LGCardValue.LGCardValueNone) && ((rang < LGCardValue.LGCardValue6) || (rang > LGCardValue.LGCardValue10)))
			{
				return false;
			}
			if (suit > LGCardSuit.LGCardSuitHearts)
			{
				return false;
			}
			if (rang == LGCardValue.LGCardValueNone)
			{
				return false;
			}
			if (rang < LGCardValue.LGCardValue9 && !prikup)
			{
				return false;
			}
			if (rang == LGCardValue.LGCardValue10)
			{
				return false;
			}
			return true;
		}


		private bool isPossibleToRangDownWithRangWithSuitWithPrikup(LGCardValue rang, LGCardSuit suit, bool prikup)
		{
			if (m_bidValue < m_minBid)
			{
				return false;
			}
			if ((rang > LGCardValue.LGCardValueNone) && ((rang < LGCardValue.LGCardValue6) || (rang > LGCardValue.LGCardValue10)))
			{
				return false;
			}
			if (suit > LGCardSuit.LGCardSuitHearts)
			{
				return false;
			}
			if (rang == LGCardValue.LGCardValueNone)
			{
				return false;
			}
			// Bids without prikup can only step down from rank 10; for example, a rank 9 bid
			// without prikup cannot go lower.
			if (rang < LGCardValue.LGCardValue10 && !prikup)
			{
				return false;
			}
			// Below, the minimum order bounds the step: at the minimum rank nothing is lower, and
			// one rank above it the step is blocked when the same suit at the lower rank would
			// fall under m_minBid.
			VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
			LGCardValue minRang = gamePref.rangOfTheBid(m_minBid);
			if (rang == minRang)
			{
				return false;
			}
			LGCardSuit minSuit = gamePref.suitOfTheBid(m_minBid);
			// Example: with a minimum of rank 7 in some suit, a rank 8 bid in a lower suit would
			// become rank 7 in that lower suit, so it is refused; when the minimum has no suit,
			// any suited bid one rank above it is refused.
			if (rang == (minRang + 1))
			{
				if (minSuit != LGCardSuit.LGCardSuitNone)
				{
					if ((suit != LGCardSuit.LGCardSuitNone) && (suit < minSuit))
					{
						return false;
					}
				}
				else
				{
					if (suit > LGCardSuit.LGCardSuitNone)
					{
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Suit steps up run from spades towards hearts and then to no suit. At ranks 6 to 8 no
		/// suit is the last step, and at 9 and 10 no suit without prikup is the last.
		/// </summary>
		private bool isPossibleToSuitUpWithRangWithSuitWithPrikup(LGCardValue rang, LGCardSuit suit, bool prikup)
		{
			if (m_bidValue < m_minBid)
			{
				return false;
			}
			if ((rang > LGCardValue.LGCardValueNone) && ((rang < LGCardValue.LGCardValue6) || (rang > LGCardValue.LGCardValue10)))
			{
				return false;
			}
			if (suit > LGCardSuit.LGCardSuitHearts)
			{
				return false;
			}
			if (rang == LGCardValue.LGCardValueNone)
			{
				return false;
			}
			if (rang < LGCardValue.LGCardValue9 && !prikup)
			{
				return false;
			}
			if ((rang >= LGCardValue.LGCardValue6 && rang <= LGCardValue.LGCardValue8) && (suit == LGCardSuit.LGCardSuitNone))
			{
				return false;
			}
			if ((rang >= LGCardValue.LGCardValue9 && rang <= LGCardValue.LGCardValue10) && !prikup && (suit == LGCardSuit.LGCardSuitNone))
			{
				return false;
			}
			return true;
		}


		private bool isPossibleToSuitDownWithRangWithSuitWithPrikup(LGCardValue rang, LGCardSuit suit, bool prikup)
		{
			// Unlike the up test this uses <=, so the suit cannot step down from the minimum order
			// itself; spades is the lowest suit and blocks the step.
			if (m_bidValue <= m_minBid)
			{
				return false;
			}
			if ((rang > LGCardValue.LGCardValueNone) && ((rang < LGCardValue.LGCardValue6) || (rang > LGCardValue.LGCardValue10)))
			{
				return false;
			}
			if (suit > LGCardSuit.LGCardSuitHearts)
			{
				return false;
			}
			if (rang == LGCardValue.LGCardValueNone)
			{
				return false;
			}
			if (rang < LGCardValue.LGCardValue9 && !prikup)
			{
				return false;
			}
			if (suit == LGCardSuit.LGCardSuitSpades)
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Re-evaluates only the four arrow buttons from the current m_bidValue; the bid, pass and
		/// misere buttons keep the state set by the setup methods. Called after every setup and
		/// every arrow step.
		/// </summary>
		private void updateButtonsStatus()
		{
			VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
			LGCardValue bidRangValue = gamePref.rangOfTheBid(m_bidValue);
			LGCardSuit bidSuit = gamePref.suitOfTheBid(m_bidValue);
			bool prikup = gamePref.isTherePrikupInTheBid(m_bidValue);
			m_buttonRangUp.interactable = isPossibleToRangUpWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup);
			m_buttonRangDown.interactable = isPossibleToRangDownWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup);
			m_buttonSuitUp.interactable = isPossibleToSuitUpWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup);
			m_buttonSuitDown.interactable = isPossibleToSuitDownWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup);
		}


		public void onRangUpTouch()
		{
			if (m_bidValue < m_minBid)
			{
				return;
			}
			VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
			LGCardValue bidRangValue = gamePref.rangOfTheBid(m_bidValue);
			LGCardSuit bidSuit = gamePref.suitOfTheBid(m_bidValue);
			bool prikup = gamePref.isTherePrikupInTheBid(m_bidValue);
			if (!isPossibleToRangUpWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup))
			{
				return;
			}
			// Same suit and prikup flag at the next rank, rebuilt into an order by the game.
			bidRangValue = bidRangValue + 1;
			m_bidValue = gamePref.valueOfTheBidByRangAndBySuitWithPrikup(bidRangValue, bidSuit, prikup);
			updateBidTextAndImageForBid(m_bidValue);
			updateButtonsStatus();
		}


		public void onRangDownTouch()
		{
			// The strict test stops any step below the minimum before the range checks run.
			if (m_bidValue <= m_minBid)
			{
				return;
			}
			VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
			LGCardValue bidRangValue = gamePref.rangOfTheBid(m_bidValue);
			LGCardSuit bidSuit = gamePref.suitOfTheBid(m_bidValue);
			bool prikup = gamePref.isTherePrikupInTheBid(m_bidValue);
			if (!isPossibleToRangDownWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup))
			{
				return;
			}
			bidRangValue = bidRangValue - 1;
			m_bidValue = gamePref.valueOfTheBidByRangAndBySuitWithPrikup(bidRangValue, bidSuit, prikup);
			updateBidTextAndImageForBid(m_bidValue);
			updateButtonsStatus();
		}


		public void onSuitUpTouch()
		{
			if (m_bidValue < m_minBid)
			{
				return;
			}
			VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
			LGCardValue bidRangValue = gamePref.rangOfTheBid(m_bidValue);
			LGCardSuit bidSuit = gamePref.suitOfTheBid(m_bidValue);
			bool prikup = gamePref.isTherePrikupInTheBid(m_bidValue);
			if (!isPossibleToSuitUpWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup))
			{
				return;
			}
			// Within a rank the steps go through each suit up to hearts, then no suit with prikup,
			// then, at ranks 9 and 10 only, no suit without prikup; for example, 9 hearts becomes
			// 9 no-trump, then 9 without prikup.
			if (bidSuit == LGCardSuit.LGCardSuitHearts)
			{
				bidSuit = LGCardSuit.LGCardSuitNone;
			}
			else if (bidSuit == LGCardSuit.LGCardSuitNone)
			{
				if ((bidRangValue >= LGCardValue.LGCardValue9 && bidRangValue <= LGCardValue.LGCardValue10) && prikup)
				{
					prikup = false;
				}
			}
			else
			{
				bidSuit = bidSuit + 1;
			}
			m_bidValue = gamePref.valueOfTheBidByRangAndBySuitWithPrikup(bidRangValue, bidSuit, prikup);
			updateBidTextAndImageForBid(m_bidValue);
			updateButtonsStatus();
		}


		public void onSuitDownTouch()
		{
			if (m_bidValue <= m_minBid)
			{
				return;
			}
			VELDETOPref gamePref = (m_data as VELDETOPrefPlaceMy).m_gamePref;
			LGCardValue bidRangValue = gamePref.rangOfTheBid(m_bidValue);
			LGCardSuit bidSuit = gamePref.suitOfTheBid(m_bidValue);
			bool prikup = gamePref.isTherePrikupInTheBid(m_bidValue);
			if (!isPossibleToSuitDownWithRangWithSuitWithPrikup(bidRangValue, bidSuit, prikup))
			{
				return;
			}
			// Reverses onSuitUpTouch: no suit without prikup returns to no suit with prikup, which
			// returns to hearts, and any other suit drops one enum step.
			if (bidSuit == LGCardSuit.LGCardSuitNone)
			{
				if (prikup)
				{
					bidSuit = LGCardSuit.LGCardSuitHearts;
				}
				else
				{
					prikup = true;
				}
			}
			else
			{
				bidSuit = bidSuit - 1;
			}
			m_bidValue = gamePref.valueOfTheBidByRangAndBySuitWithPrikup(bidRangValue, bidSuit, prikup);
			updateBidTextAndImageForBid(m_bidValue);
			updateButtonsStatus();
		}


		/// <summary>
		/// Misere choices send no order value; the place records the misere bid and the dialog
		/// closes.
		/// </summary>
		public void onMisereTouch()
		{
			(m_data as VELDETOPrefPlaceMy).turnBidMisere();
			hideModal();
		}


		public void onMisereNoPrikupTouch()
		{
			(m_data as VELDETOPrefPlaceMy).turnBidMisereNoPrikup();
			hideModal();
		}


		/// <summary>
		/// Submits the current m_bidValue; onTimer also calls this on timeout.
		/// </summary>
		public void onBidTouch()
		{
			(m_data as VELDETOPrefPlaceMy).turnBid(m_bidValue);
			hideModal();
		}


		public void onPassTouch()
		{
			(m_data as VELDETOPrefPlaceMy).turnBidPass();
			hideModal();
		}


		/// <summary>
		/// Sends the exit-without-3 choice, whose button was enabled during setup only when the
		/// convention allows it.
		/// </summary>
		public void onExitWithout3Touch()
		{
			(m_data as VELDETOPrefPlaceMy).turnExitWithout3();
			hideModal();
		}
	}
}
