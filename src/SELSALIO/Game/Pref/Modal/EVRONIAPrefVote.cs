/*
 * Shows a prompt with up to three buttons for the local player, set up by one of the
 * updateWindowData methods. Each of these methods fills in the localized title, message and button
 * labels, and all but the wait method record m_voteType. The touch handlers then dispatch on
 * m_voteType to the matching turn method of the VELDETOPrefPlaceMy in m_data, and always close the
 * modal afterwards. An update method therefore has to be called before the buttons are used. Of
 * the variants lists passed in, only the whist-or-pass setup reads its list, and only to take the
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Pref.Place;

namespace SELSALIO.Game.Pref.Modal
{
	public class EVRONIAPrefVote : EVRONIAGameModal
	{
		public Text m_title;
		public Text m_message;
		public Button m_button1;
		public Text m_button1Label;
		public Button m_button2;
		public Text m_button2Label;
		public Button m_button3;
		public Text m_button3Label;
		/// <summary>
		/// Starts as LGPrefVoteTypeNone, the first enum member. Until an update method sets it,
		/// every button only closes the modal.
		/// </summary>
		private LGPrefVoteType m_voteType;

		/// <summary>
		/// Selects which turn method each button triggers, and whether button 3 does anything.
		/// </summary>
		public enum LGPrefVoteType
		{
			LGPrefVoteTypeNone,
			LGPrefVoteTypeMisereSelect,
			LGPrefVoteTypeWhistOrPass,
			LGPrefVoteTypeOpenOrClose,
			LGPrefVoteTypeSelfGame,
			LGPrefVoteTypeReturnSnos
		}

		protected override void onAwake()
		{
			base.onAwake();
		}

		/// <summary>
		/// Button 1 maps to turnMisereSelectWhist and button 2 to turnMisereSelectPass; no label is
		/// set for button 3.
		/// </summary>
		public void updateWindowDataWithMisereSelectVariants(List<string> variants)
		{
			m_voteType = LGPrefVoteType.LGPrefVoteTypeMisereSelect;

			m_title.text = localizable("pref.game.vote_misere_select_title");
			m_message.text = localizable("pref.game.vote_misere_select_message");

			if (m_button1Label != null)
			{
				m_button1Label.text = localizable("pref.game.vote_misere_select_lovly");
			}
			
			if (m_button2Label != null)
			{
				m_button2Label.text = localizable("pref.game.vote_misere_select_pass");
			}
		}

		public void updateWindowDataWithWhistOrPassVariants(List<string> variants)
		{
			m_voteType = LGPrefVoteType.LGPrefVoteTypeWhistOrPass;

			m_title.text = localizable("pref.game.vote_whist_or_pass_title");
			
			if (m_message != null)
			{
				// A single variant picks message1; any other count, for example two, picks
				// message2.
				if (variants.Count == 1)
				{
					m_message.text = localizable("pref.game.vote_whist_or_pass_message1");
				}
				else
				{
					m_message.text = localizable("pref.game.vote_whist_or_pass_message2");
				}
			}

			if (m_button1Label != null)
			{
				m_button1Label.text = localizable("pref.game.vote_whist_or_pass_whist");
			}
			
			if (m_button2Label != null)
			{
				m_button2Label.text = localizable("pref.game.vote_whist_or_pass_pass");
			}

			// This is the only setup that labels button 3, matching onButton3Touch, which acts
			// only for WhistOrPass.
			if (m_button3Label != null)
			{
				m_button3Label.text = localizable("pref.game.vote_whist_or_pass_half_whist");
			}
		}

		public void updateWindowDataWithOpenOrCloseVariants(List<string> variants)
		{
			m_voteType = LGPrefVoteType.LGPrefVoteTypeOpenOrClose;

			m_title.text = localizable("pref.game.vote_open_or_close_title");
			m_message.text = localizable("pref.game.vote_open_or_close_message");

			if (m_button1Label != null)
			{
				m_button1Label.text = localizable("pref.game.vote_open_or_close_open");
			}

			if (m_button2Label != null)
			{
				m_button2Label.text = localizable("pref.game.vote_open_or_close_close");
			}
		}

		public void updateWindowDataWithReturnSnosVariants()
		{
			m_voteType = LGPrefVoteType.LGPrefVoteTypeReturnSnos;

			m_title.text = localizable("pref.game.vote_return_snos_title");
			m_message.text = localizable("pref.game.vote_return_snos_message");

			if (m_button1Label != null)
			{
				m_button1Label.text = localizable("pref.game.vote_return_snos_turn");
			}

			if (m_button2Label != null)
			{
				m_button2Label.text = localizable("pref.game.vote_return_snos_return");
			}
		}

		public void updateWindowDataWithSelfGameFromPlaceWithVariant(VELDETOPrefPlace offerPlace, int variant)
		{
			m_voteType = LGPrefVoteType.LGPrefVoteTypeSelfGame;

			m_title.text = localizable("pref.game.vote_self_game_title");
			string message = localizable("pref.game.vote_self_game_message");
			// Replaces the placeholders in the localized text, so offerPlace.m_place.m_user must
			// be non-null to read the nick.
			message = message.Replace("##NICK##", offerPlace.m_place.m_user.m_nick);
			message = message.Replace("##TRICKS##", variant.ToString());
			m_message.text = message;

			if (m_button1Label != null)
			{
				m_button1Label.text = localizable("pref.game.vote_self_game_yes");
			}

			if (m_button2Label != null)
			{
				m_button2Label.text = localizable("pref.game.vote_self_game_no");
			}
		}

		/// <summary>
		/// Leaves m_voteType unchanged, so button 1 repeats whatever action the last setup
		/// selected, or only closes the modal if the type is still None.
		/// </summary>
		public void updateWindowDataWaitWithSelfGameVariant(int variant)
		{
			m_title.text = localizable("pref.game.wait_self_game_title");
			m_message.text = localizable("pref.game.wait_self_game_message");

			if (m_button1Label != null)
			{
				m_button1Label.text = localizable("pref.game.wait_self_game_ok");
			}
		}

		// методы-события вьюхи
		public void onButton1Touch()
		{
			// For any type other than None, a non-VELDETOPrefPlaceMy m_data gives null here and the
			// call below throws before hideModal.
			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			
			// Button 1 is the first or affirmative option for each type: whist, open, yes, or turn
			// for the return-snos vote.
			if (m_voteType == LGPrefVoteType.LGPrefVoteTypeMisereSelect)
			{
				place.turnMisereSelectWhist();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeWhistOrPass)
			{
				place.turnWhistOrPassWhist();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeOpenOrClose)
			{
				place.turnOpenOrCloseOpen();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeSelfGame)
			{
				place.turnSelfGameYes();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeReturnSnos)
			{
				place.turnReturnSnosTurn();	
			}

			// Runs after every branch, including None, so the modal closes even when no turn is
			// sent.
			hideModal();
		}

		public void onButton2Touch()
		{
			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			
			// This mirrors onButton1Touch, sending the second option for each type: pass, close,
			// no or return.
			if (m_voteType == LGPrefVoteType.LGPrefVoteTypeMisereSelect)
			{
				place.turnMisereSelectPass();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeWhistOrPass)
			{
				place.turnWhistOrPassPass();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeOpenOrClose)
			{
				place.turnOpenOrCloseClose();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeSelfGame)
			{
				place.turnSelfGameNo();
			}
			else if (m_voteType == LGPrefVoteType.LGPrefVoteTypeReturnSnos)
			{
				place.turnReturnSnosReturn();	
			}

			hideModal();
		}

		public void onButton3Touch()
		{
			VELDETOPrefPlaceMy place = m_data as VELDETOPrefPlaceMy;
			
			// For every other type, button 3 only closes the modal.
			if (m_voteType == LGPrefVoteType.LGPrefVoteTypeWhistOrPass)
			{
				place.turnWhistOrPassHalfWhist();
			}

			hideModal();
		}
	}
}
