/*
 * Shows the end-of-game results modal: a table of up to six seats ranked by cash, plus a pair of
 * action buttons chosen from the table state. A caller passes the results, nicknames and flags to
 * start before the modal starts. onStart then fills the rows and calls update, which picks buttons
 * through activeButtons from m_offer, m_notEnoughMoney, m_joiner, m_wasOffer, the join type and
 * whether all places are taken. update can be called again with a new offer state, and onBalance
 * calls it once the balance suffices. Button handlers and the timer hide the modal and forward the
 * chosen action to the owner.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Result;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameResult : EVRONIAGameModal {
		/// <summary>
		/// Slots for activeButtons: each action has a top-row button (suffix 1) and a bottom-row
		/// button (suffix 2), and none leaves that row empty.
		/// </summary>
		protected enum ButtonsType {
	        none,
	        exitButton,
	        playAgainButton,
	        spectateButton
		}

		/// <summary>
		/// Holds the sorted result indices produced in onStart.
		/// </summary>
		protected int[] m_order = new int[6];

		protected VELDETOGameResult m_results;
        /// <summary>
        /// Nicknames keyed by user id. A ranked user whose id is missing shows as "-" with the flag
        /// hidden. start copies the caller's dictionary, so later changes to it don't reach this
        /// modal.
        /// </summary>
        protected Dictionary<int, string> m_exiters;
        /// <summary>
        /// Flag values keyed by the same ids. Any id present in m_exiters must also be here when
        /// the row has a Flag, or the indexer in onStart throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<int, int> m_exiterFlags;
        /// <summary>
        /// Set in onStart when checkBalance fails and cleared only by onBalance. While it is true,
        /// the spectate buttons read top-up and open the bank.
        /// </summary>
        protected bool m_notEnoughMoney;
        /// <summary>
        /// Last offer state given to update; a change between calls re-shows the modal.
        /// </summary>
        protected bool m_offer;
        /// <summary>
        /// Set once an offer arrived with all places filled. After that, a table that is no longer
        /// full shows only the close button instead of watch.
        /// </summary>
        protected bool m_wasOffer;
		/// <summary>
		/// Set when the owner's player count differs from the place count at any update, and never
		/// cleared. Later offers then label the play button play instead of again.
		/// </summary>
		protected bool m_joiner;
		
		[SerializeField] protected Image m_gameIcon;

		[SerializeField] protected Text GameResultsLabel;
		[SerializeField] protected Text PlayerLabel;
		[SerializeField] protected Text WinLabel;
		[SerializeField] protected Text RatingLabel;

		/// <summary>
		/// Top-row (1) and bottom-row (2) variants of each action. playAgainButton3 is the single
		/// bottom button used when the top row is empty.
		/// </summary>
		[SerializeField] protected Button exitButton1;
		[SerializeField] protected Button spectateButton1;
		[SerializeField] protected Button playAgainButton1;
		[SerializeField] protected Button exitButton2;
		[SerializeField] protected Button spectateButton2;
		[SerializeField] protected Button playAgainButton2;
		[SerializeField] protected Button playAgainButton3;

		[SerializeField] protected Text exitButton1Label;
		[SerializeField] protected Text spectateButton1Label;
		[SerializeField] protected Text playAgainButton1Label;
		[SerializeField] protected Text exitButton2Label;
		[SerializeField] protected Text spectateButton2Label;
		[SerializeField] protected Text playAgainButton2Label;
		[SerializeField] protected Text playAgainButton3Label;

		/// <summary>
		/// Seat rows in screen order. onStart indexes up to row 5 and reads template colours from
		/// rows 0 and 1, so at least six rows are needed.
		/// </summary>
		[SerializeField] protected EVRONIAGameResultElement[] Player;

        protected override void onCreate() {
            base.onCreate();
            // Lets onBalance rebuild the buttons after a top-up.
            eventSign("/event/session/balance/update", onBalance);
        }

		protected override void onAwake() {
			base.onAwake();
	        PlayerLabel.text = localizable("game.game_results_player");
	        WinLabel.text = localizable("game.game_results_win");
	        RatingLabel.text = localizable("game.game_results_rating");
		}


        protected override void onStart() {
            base.onStart();
		    LGApplication.app().sounds().playGameEnd();
		    m_gameIcon.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + m_owner.m_adapterHelper.gameId());
		    string title_game = m_owner.m_model.m_convention.betToString();
		    string header = localizable("games." + m_owner.m_adapterHelper.gameHandle()) + " " + title_game;
		    GameResultsLabel.text = localizable("game.game_results_title");
		    // The nick colours of row 0 and row 1 serve as the normal and own-player colours. They
		    // are read before the loop below recolours those rows.
		    Color colorPlayer = Player[0].Nick.color;
		    Color colorPlayerMe = Player[1].Nick.color;
            int playersCount = m_owner.m_model.placeCount();
		    // Only rows up to the table's place count stay active.
		    for (int i = 0; i < Player.Length; i++) {
		        Player[i].gameObject.SetActive(i < playersCount);
		    }
		    if (!m_owner.m_model.m_convention.checkBalance()) {
		        m_notEnoughMoney = true;
            }
		    // Buttons are set before the rows are filled. m_notEnoughMoney must be known first,
		    // since update picks the top-up labels from it.
		    update(m_offer);

		    int p = 0;
            // Fixed at six seats; unused slots keep cash 0.
            int[] cash = new int[6];
            int[] order = {0, 1, 2, 3, 4, 5};
		    for (; p < m_results.count(); p++) {
		        if (m_results.m_isIntermediate) {
		            cash[p] = m_results.cash(p);
		        } else {
		            cash[p] = m_results.cash(p);
		        }
		    }

		    int tempval = 0;
		    // Descending bubble sort over the filled slots that moves the result indices along with
		    // the cash, so a negative cash never sorts below an empty slot. The strict < keeps ties
		    // in their original order. Example: cash {50, 200, -30} gives the order {1, 0, 2, 3, 4, 5}.
		    for (p = 0; p < m_results.count() - 1; p++) {
		        for (int p2 = 0; p2 < m_results.count() - 1 - p; p2++) {
		            if (cash[p2] < cash[p2 + 1]) {
		                tempval = cash[p2];
		                cash[p2] = cash[p2 + 1];
		                cash[p2 + 1] = tempval;
		                tempval = order[p2];
		                order[p2] = order[p2 + 1];
		                order[p2 + 1] = tempval;
		            }
		        }
		    }

		    for (p = 0; p < 5; p++) {
		        m_order[p] = order[p];
		    }


		    for (p = 0; p < playersCount; p++) {
		        // Active rows past the result count belong to seats with no result; they show
		        // dashes and the leave label.
		        if (p >= m_results.count()) {
                    Text nick = Player[p].Nick;
                    nick.text = "-";
                    nick.color = colorPlayer;
                    Player[p].Pos.color = colorPlayer;
                    nick = Player[p].GameResult;
                    nick.text = "-";
                    nick = Player[p].CashWin;
                    nick.text = localizable("game.game_result_leave");
                    nick = Player[p].RatingFinal;
                    nick.text = "-";
                    nick = Player[p].RatingChange;
                    nick.text = "";
                    continue;
		        }
		        // Row p shows the p-th best result, and pos is that result's index.
		        int pos = order[p];
                Text nick1 = Player[p].Nick;
                int id = m_results.user(pos).m_id;
				// Known users get their nick, colour and flag, and the own user is highlighted
				// with row 1's colour.
				if (m_exiters.ContainsKey(id))
				{
					if (m_results.user(pos).isMe())
					{
						nick1.color = colorPlayerMe;
						Player[p].Pos.color = colorPlayerMe;
					}
					else
					{
						nick1.color = colorPlayer;
						Player[p].Pos.color = colorPlayer;
					}
				    nick1.text = m_exiters[id];
				    if (Player[p].Flag != null) {
				        Player[p].Flag.setFlag(m_exiterFlags[id]);
				    }
				}
				else {
                    nick1.text = "-";
                    nick1.color = colorPlayer;
                    Player[p].Pos.color = colorPlayer;
                    if (Player[p].Flag != null) {
				        Player[p].Flag.gameObject.SetActive(false);
				    }
                }

                Text result = Player[p].GameResult;
                // Intermediate results show cash only for users already above zero, marked as won.
                // The rest are still playing and have no rating yet.
                if (m_results.m_isIntermediate) {
                    if (m_results.cash(pos) > 0) {
                        // Cash is kept in hundredths: 1250 shows as 12.50.
                        result.text = (m_results.cash(pos) / 100.0).ToString("0.00");
                        result = Player[p].CashWin;
                        result.text = localizable("game.game_result_win");
                    }
                    else {
                        result.text = "-";
                        result = Player[p].CashWin;
                        result.text = localizable("game.game_result_playing");
                    }
                    result = Player[p].RatingFinal;
                    result.text = "-";
                    result = Player[p].RatingChange;
                    result.text = "";
                }
                else {
                    result.text = (m_results.cash(pos) / 100.0).ToString("0.00");
                    result = Player[p].CashWin;
                    // localizedResult gives a key that is then localized.
                    result.text = localizable(m_results.localizedResult(pos));
                    result = Player[p].RatingChange;
                    // The rating change gets an explicit plus sign when it is zero or positive;
                    // ToString adds the minus itself. Example: with a rating of 1500 before, 1512
                    // after gives +12.00 and 1490 after gives -10.00.
                    result.text = ((m_results.rateAfter(pos) - m_results.rateBefore(pos) >= 0) ? "+" : "") + (m_results.rateAfter(pos) - m_results.rateBefore(pos)).ToString("0.00");
                    result = Player[p].RatingFinal;
                    result.text = m_results.rateAfter(pos).ToString("0.00");
                }


		    }
		    // Clears the rows from playersCount up to index 5, which were deactivated above, so no
		    // stale text remains in them.
		    for (; p < 6; p++) {
                Player[p].Nick.text = "";
                Player[p].CashWin.text = "";
                Player[p].GameResult.text = "";
                Player[p].RatingChange.text = "";
                Player[p].RatingFinal.text = "";
                if (Player[p].Flag != null) {
                    Player[p].Flag.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Must be called before onStart, which reads all three values. Null dictionaries become
        /// empty ones, so every user then shows as "-".
        /// </summary>
        public void start(VELDETOGameResult results, Dictionary<int, string> exiters, Dictionary<int, int> flags) {
            m_results = results;
            m_exiters = new Dictionary<int, string>(exiters ?? new Dictionary<int, string>());   // null until the game adds a user
            m_exiterFlags = new Dictionary<int, int>(flags ?? new Dictionary<int, int>());
        }

        /// <summary>
        /// Hides all seven buttons first, so at most one top and one bottom button end up visible.
        /// </summary>
        protected void activeButtons(ButtonsType top, ButtonsType bottom) {
            exitButton1.gameObject.SetActive(false);
            exitButton2.gameObject.SetActive(false);
            playAgainButton1.gameObject.SetActive(false);
            playAgainButton2.gameObject.SetActive(false);
            spectateButton1.gameObject.SetActive(false);
            spectateButton2.gameObject.SetActive(false);
            playAgainButton3.gameObject.SetActive(false);
            if (top == ButtonsType.exitButton) {
                exitButton1.gameObject.SetActive(true);
            } else if (top == ButtonsType.playAgainButton) {
                playAgainButton1.gameObject.SetActive(true);
            } else if (top == ButtonsType.spectateButton) {
                spectateButton1.gameObject.SetActive(true);
            }
            if (bottom == ButtonsType.exitButton) {
                exitButton2.gameObject.SetActive(true);
            } else if (bottom == ButtonsType.playAgainButton) {
                // With no top button, the bottom play-again uses the lone playAgainButton3 and
                // copies the label already on playAgainButton2.
                if (top == ButtonsType.none) {
                    playAgainButton3.gameObject.SetActive(true);
                    playAgainButton3Label.text = playAgainButton2Label.text;
                } else {
					playAgainButton2.gameObject.SetActive(true);
                }
            } else if (bottom == ButtonsType.spectateButton) {
                spectateButton2.gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// Picks buttons and labels, and the first matching case returns. Cases are checked in this
        /// order: intermediate results, then not enough money, then the game join type, then every
        /// other join type.
        /// </summary>
        public void update(bool offered) {
            // A changed offer re-shows the modal, using the same arguments as the no-offer case
            // below.
            if (m_offer != offered) {
                showModal(0.1f, 10.0f);
            }
            if (m_owner.m_players.Count != m_owner.m_model.placeCount()) {
                m_joiner = true;
            }
            m_offer = offered;
            // Mid-game: watch (or top-up) on top and close below.
            if (m_results.m_isIntermediate) {
                activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);
                playAgainButton1Label.text = localizable("game.game_close_button");
                playAgainButton2Label.text = localizable("game.game_close_button");
                if (m_notEnoughMoney) {
					spectateButton1Label.text = localizable("game.game_topup");
					spectateButton2Label.text = localizable("game.game_topup");
                } else {
                    spectateButton1Label.text = localizable("game.game_watch");
				    spectateButton2Label.text = localizable("game.game_watch");
                }
                return;
            }
            // Without funds the top button becomes top-up. The bottom button is exit when joined
            // as a game player and close otherwise.
            if (m_notEnoughMoney) {
				spectateButton1Label.text = localizable("game.game_topup");
				spectateButton2Label.text = localizable("game.game_topup");
                if (m_owner.m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame) {
					activeButtons(ButtonsType.spectateButton, ButtonsType.exitButton);
                    exitButton1Label.text = localizable("game.game_exit_button");
				    exitButton2Label.text = localizable("game.game_exit_button");
                } else {
					activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);
                    playAgainButton1Label.text = localizable("game.game_close");
				    playAgainButton2Label.text = localizable("game.game_close");
                }
                return;
            }
            if (m_owner.m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame) {
                if (m_owner.m_players.Count == m_owner.m_model.placeCount()) {
                    // Full table with an offer: play again (or play, for a joiner) above exit.
                    // m_wasOffer records that an offer was seen.
                    if (m_offer) {
                        m_wasOffer = true;
                        exitButton1Label.text = localizable("game.game_exit_button");
                        exitButton2Label.text = localizable("game.game_exit_button");
                        activeButtons(ButtonsType.playAgainButton, ButtonsType.exitButton);
                        if (m_joiner) {
                            playAgainButton1Label.text = localizable("game.game_play");
						    playAgainButton2Label.text = localizable("game.game_play");
                        } else {
                            playAgainButton1Label.text = localizable("game.game_again");
						    playAgainButton2Label.text = localizable("game.game_again");
						}
                    }
                    else {
                        // Full table but no offer: the modal is re-shown with a single close
                        // button.
                        showModal(0.1f, 10.0f);
                        activeButtons(ButtonsType.none, ButtonsType.playAgainButton);
						playAgainButton1Label.text = localizable("game.game_close");
						playAgainButton2Label.text = localizable("game.game_close");
						playAgainButton3Label.text = localizable("game.game_close");
                    }
                    return;
                }
                // The table is short after an earlier offer, so only close remains.
                if (m_wasOffer) {
					activeButtons(ButtonsType.none, ButtonsType.playAgainButton);
					playAgainButton1Label.text = localizable("game.game_close");
					playAgainButton2Label.text = localizable("game.game_close");
					playAgainButton3Label.text = localizable("game.game_close");
                    return;
                }
			    // Short table without a prior offer: watch and close.
			    activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);
                spectateButton1Label.text = localizable("game.game_watch");
			    spectateButton2Label.text = localizable("game.game_watch");
			    playAgainButton1Label.text = localizable("game.game_close_button");
			    playAgainButton2Label.text = localizable("game.game_close_button");
                return;
            }
            // Other join types: close alone when all places are filled; otherwise the spectate
            // button carries the join label above close.
            playAgainButton1Label.text = localizable("game.game_close");
		    playAgainButton2Label.text = localizable("game.game_close");
		    playAgainButton3Label.text = localizable("game.game_close");
            if (m_owner.m_players.Count == m_owner.m_model.placeCount()) {
			    activeButtons(ButtonsType.none, ButtonsType.playAgainButton);
            } else {
                activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);
                spectateButton1Label.text = localizable("game.game_join");
			    spectateButton2Label.text = localizable("game.game_join");
            }
            return;
        }

        public void onCloseTouch() {
            hideModal();
        }

        /// <summary>
        /// Serves the top-up, watch and join labels. Without funds it opens the bank; otherwise it
        /// enters a place when m_joinType is 2 and watches in every other case.
        /// </summary>
        public void onButtonSpectateTouch() {
            hideModal();
            if (m_notEnoughMoney) {
				m_owner.m_adapterHelper.window.goToBank();
                return;
            }
            if (m_owner.m_adapterHelper.m_joinType == 2) {
                m_owner.gamePlayerEnterToPlace(-1);
            } else {
                m_owner.gameWatcherEnter();
            }
        }

        public void onButtonExitTouch() {
            hideModal();
            m_owner.gameDrop();
        }

        /// <summary>
        /// Shared by the close and play-again labels. It always hides the modal, and sends
        /// gameAccept only when m_joinType isn't 2 and no game is running.
        /// </summary>
        public void onButtonPlayAgainTouch() {
            hideModal();
            if (m_owner.m_adapterHelper.m_joinType == 2 || m_owner.m_adapterHelper.isGameRun()) {
                return;
            }
            m_owner.gameAccept();
        }

        /// <summary>
        /// Only a sufficient balance is acted on: the flag is cleared and the buttons are rebuilt
        /// with the current offer.
        /// </summary>
        private void onBalance(LGEvent e) {
            if (m_owner.m_model.m_convention.checkBalance()) {
                m_notEnoughMoney = false;
                update(m_offer);
            }
        }

        /// <summary>
        /// On timeout, if an exit button is showing the player is dropped as if exit were pressed;
        /// otherwise the modal just hides.
        /// </summary>
        protected override void onTimer() {
            if (exitButton1.gameObject.activeSelf || exitButton2.gameObject.activeSelf) {
                onButtonExitTouch();
            } else {
                hideModal();
            }
        }
    }
}
