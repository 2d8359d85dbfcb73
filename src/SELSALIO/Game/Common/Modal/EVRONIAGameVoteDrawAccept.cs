/*
 * Asks whether to accept a draw. Yes sends gameDrawAccept and cancel sends gameDrawDecline. Since
 * the base timer calls onButtonCancel, a timeout also declines. The header is the game name and
 * bet with a draw-accept suffix.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameVoteDrawAccept : EVRONIAGameVote {
        protected override void onAwake() {
            base.onAwake();
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
            m_titleCaption = localizable("game.game_voting_draw_accept");
        }

        protected override void onStart() {
            base.onStart();
		    string title_game = m_owner.m_model.m_convention.betToString();
		    string header = localizable("games." + m_owner.m_adapterHelper.gameHandle()) + " " + title_game;
		    // Built here and reapplied with the other captions, which base.onStart had already set
		    // from the cache.
		    m_headerCaption = header + localizable("game.game_voting_draw_accept_header");
            setHeaderCaption(m_headerCaption);
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }

        public override void onButtonOk() {
            hideModal();
            m_owner.gameDrawAccept();
        }

        public override void onButtonCancel() {
            hideModal();
            m_owner.gameDrawDecline();
        }
    }
}
