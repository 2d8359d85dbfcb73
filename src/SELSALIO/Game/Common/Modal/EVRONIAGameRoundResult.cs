/*
 * Shows the end-of-round modal: up to six seats ranked by round score, each with its round and
 * game result, plus exit, continue or close buttons. start supplies the results, nicknames and
 * flags before onStart runs. onStart sorts the scores, fills the rows and calls update for the
 * buttons. update shows continue only for a game-player join with an offer. The timer continues
 * for game players and closes for everyone else.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Result;
using SELSALIO.Modules.Prefab;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameRoundResult : EVRONIAGameModal {
		/// <summary>
		/// Holds the sorted result indices produced in onStart.
		/// </summary>
		protected int[] m_order = new int[6];
        protected VELDETOGameRoundResult m_results;
        /// <summary>
        /// Nicknames keyed by user id; a missing id shows "-" with no flag.
        /// </summary>
        protected Dictionary<int, string> m_exiters;
        /// <summary>
        /// Flags keyed by the same ids. Every id in m_exiters needs an entry here when the row has
        /// a Flag, or the lookup throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<int, int> m_exiterFlags;
        /// <summary>
        /// Last offer state passed to update.
        /// </summary>
        protected bool m_offer;

		[SerializeField] protected Image m_gameIcon;

		[SerializeField] protected Text RoundResultsLabel;
		[SerializeField] protected Text PlayerLabel;
		[SerializeField] protected Text RoundLabel;
		[SerializeField] protected Text GameLabel;

		[SerializeField] protected Button exitButton;
		[SerializeField] protected Button closeButton;
		[SerializeField] protected Button continueButton;

		[SerializeField] protected Text exitButtonLabel;
		[SerializeField] protected Text closeButtonLabel;
		[SerializeField] protected Text continueButtonLabel;

		/// <summary>
		/// Needs at least six rows: onStart writes up to index 5 and reads colours from rows 0 and
		/// 1.
		/// </summary>
		[SerializeField] protected EVRONIAGameRoundResultElement[] Player;

        protected override void onCreate() {
            base.onCreate();
        }

        protected override void onAwake() {
            base.onAwake();
            RoundResultsLabel.text = localizable("game.game_round_end_title");
            PlayerLabel.text = localizable("game.game_results_player");
			RoundLabel.text = localizable("game.game_results_round");
			GameLabel.text = localizable("game.game_results_game");
        }

        protected override void onStart() {
            base.onStart();
            m_gameIcon.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + m_owner.m_adapterHelper.gameId());
            int playersCount = m_owner.m_model.placeCount();
		    // The template colours are read from rows 0 and 1 before the loop below overwrites
		    // them.
		    Color colorPlayer = Player[0].Nick.color;
		    Color colorPlayerMe = Player[1].Nick.color;
		    for (int i = 0; i < Player.Length; i++) {
		        Player[i].gameObject.SetActive(i < playersCount);
		    }
		    // Buttons are set before the rows are filled.
		    update(m_offer);

		    int p = 0;
            int[] won = new int[6];
            int[] order = {0, 1, 2, 3, 4, 5};
            // Empty slots get a value one below the lowest score (-1 when no score is negative),
            // intermediate or final, so they sort last. Example: scores {3, -4} with the rest empty give -5 for each empty
            // slot.
            int minusval = 0;

		    for (; p < m_results.count(); p++) {
                if (m_results.m_isIntermediate) {
                    won[p] = m_results.roundScore(p);
                    if (won[p] < minusval) {
                        minusval = won[p];
                    }
                } else {
                    won[p] = m_results.roundScore(p);
                    if (won[p] < minusval) {
                        minusval = won[p];
                    }
                }
            }
            minusval--;
            for (; p < 6; p++) {
                won[p] = minusval;
            }

            int tempval = 0;
		    // Sorts all six slots in descending order, moving the result indices along with the
		    // scores, and ties keep index order. Example: scores {-4, 3} give the order {1, 0, 2,
		    // 3, 4, 5}.
		    for (p = 0; p < 5; p++) {
		        for (int p2 = 0; p2 < 5 - p; p2++) {
		            if (won[p2] < won[p2 + 1]) {
		                tempval = won[p2];
		                won[p2] = won[p2 + 1];
		                won[p2 + 1] = tempval;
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
		        // Active seats past the result count show dashes and the leave label.
		        if (p >= m_results.count()) {
                    Player[p].Nick.text = "-";
                    Player[p].Nick.color = colorPlayer;
                    Player[p].Pos.color = colorPlayer;
                    Player[p].RoundResult.text = "-";
                    Player[p].RoundScore.text = localizable("game.game_result_leave");
                    Player[p].GameScore.text = "-";
                    Player[p].GameResult.text = "";
                    continue;
		        }
		        // pos is the index of the p-th best result.
		        int pos = order[p];
                Text nick = Player[p].Nick;
                int id = m_results.user(pos).m_id;
                // Known users get their nick, flag and colour, with row 1's colour for the own
                // user.
                if (m_exiters.ContainsKey(id)) {
                    if (m_results.user(pos).isMe())
					{
						nick.color = colorPlayerMe;
						Player[p].Pos.color = colorPlayerMe;
					}
					else
					{
                        nick.color = colorPlayer;
						Player[p].Pos.color = colorPlayer;
					}
                    nick.text = m_exiters[id];
                    if (Player[p].Flag != null) {
				        Player[p].Flag.setFlag(m_exiterFlags[id]);
				    }
                } else {
                    nick.text = "-";
                    nick.color = colorPlayer;
                    Player[p].Pos.color = colorPlayer;
                    if (Player[p].Flag != null) {
				        Player[p].Flag.gameObject.SetActive(false);
				    }
                }

                Text result = Player[p].RoundResult;
                // Intermediate: a positive round score shows as a win and anything else as still
                // playing. The game columns stay empty.
                if (m_results.m_isIntermediate) {
                    if (m_results.roundScore(pos) > 0) {
                        result.text = m_results.roundScore(pos).ToString();
                        result = Player[p].RoundScore;
                        result.text = localizable("game.game_result_win");
                    }
                    else {
                        result.text = "-";
                        result = Player[p].RoundScore;
                        result.text = localizable("game.game_result_playing");
                    }
                    result = Player[p].GameResult;
                    result.text = "-";
                    result = Player[p].GameScore;
                    result.text = "";
                }
                else {
                    // roundResult and gameResult return keys that are localized here, while scores
                    // are shown as they are.
                    result.text = localizable(m_results.roundResult(pos));
                    result = Player[p].RoundScore;
                    result.text = m_results.roundScore(pos).ToString();
                    result = Player[p].GameResult;
                    result.text = localizable(m_results.gameResult(pos));
                    result = Player[p].GameScore;
                    result.text = m_results.gameScore(pos).ToString();
                }
            }
            // Clears the unused rows from playersCount up to index 5.
            for (; p < 6; p++) {
                Player[p].Nick.text = "";
                Player[p].RoundScore.text = "";
                Player[p].RoundResult.text = "";
                Player[p].GameScore.text = "";
                Player[p].GameResult.text = "";
                if (Player[p].Flag != null) {
                    Player[p].Flag.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Must run before onStart. Null dictionaries become empty ones, and the copies keep later
        /// changes by the caller from reaching the modal.
        /// </summary>
        public void start(VELDETOGameRoundResult results, Dictionary<int, string> exiters, Dictionary<int, int> flags) {
            m_results = results;
            m_exiters = new Dictionary<int, string>(exiters ?? new Dictionary<int, string>());   // null until the game adds a user
            m_exiterFlags = new Dictionary<int, int>(flags ?? new Dictionary<int, int>());
        }

        /// <summary>
        /// Game players get exit, plus continue only while offered; other join types get close
        /// alone. An offer also plays the begin sound.
        /// </summary>
        public void update(bool offered) {
            if (offered) {
                LGApplication.app().sounds().playGameBegin();
            }
            m_offer = offered;
            continueButtonLabel.text = localizable("game.game_continue_button");
		    exitButtonLabel.text = localizable("game.game_exit_button");
		    closeButtonLabel.text = localizable("game.game_close");
		    continueButton.gameObject.SetActive(m_owner.m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame & offered);
		    exitButton.gameObject.SetActive(m_owner.m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame);
		    closeButton.gameObject.SetActive(!(m_owner.m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame));
        }

        /// <summary>
        /// The close hook does nothing; only the close button hides this modal.
        /// </summary>
        public void onCloseTouch() { }

        public void onButtonContinueTouch() {
            hideModal();
            m_owner.gameRoundAccept();
        }

        public void onButtonExitTouch() {
            hideModal();
            m_owner.exit();
        }

        public void onButtonCloseTouch() {
            hideModal();
        }

        /// <summary>
        /// On timeout, game players continue as if continue were pressed, and everyone else closes
        /// the modal.
        /// </summary>
        protected override void onTimer() {
            if (m_owner.m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame) {
                onButtonContinueTouch();
            } else {
                onButtonCloseTouch();
            }
        }
    }
}
