/*
 * Asks whether to start a game: yes accepts through gameAccept, while exit or a timeout drops
 * through gameDrop. The header combines the localized game name, the bet and a voting suffix. A
 * grid lists the convention's fields as label/value pairs.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameVoteBegin : EVRONIAGameVote {
        public EVRONIAGrid m_grid;

        protected override void onAwake() {
            base.onAwake();
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_exit", "Exit");
            m_titleCaption = localizable("game.game_voting_start");
        }

        protected override void onStart() {
            base.onStart();
			LGApplication.app().sounds().playGameOffer();
		    string title_game = m_owner.m_model.m_convention.betToString();
		    string header = localizable("games." + m_owner.m_adapterHelper.gameHandle()) + " " + title_game;
		    // base.onStart has already applied the cached captions. The header is only known here,
		    // so all captions are set again.
		    m_headerCaption = header + localizable("game.game_voting_start_header");
            setHeaderCaption(m_headerCaption);
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);

            var fields = m_owner.m_model.m_convention.displayableFields2();
            // Fields come as a flat list of pairs, and an odd count leaves the last label with an
            // empty value. For example, five entries give the pairs (0, 1), (2, 3) and (4, "").
            for (var i = 0; i < fields.Count; i += 2) {
                m_grid.addField(fields[i], fields.Count < i + 2 ? "" : fields[i + 1]);
            }
        }

        /// <summary>
        /// Closing does nothing here; the vote is answered by its buttons or the timer.
        /// </summary>
        public override void onCloseTouch() {
        }        
        
        public override void onButtonOk() {
            hideModal();
            m_owner.gameAccept();
        }

        public override void onButtonCancel() {
            hideModal();
            m_owner.gameDrop();
        }

    }
}
