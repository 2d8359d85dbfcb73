/*
 * Asks whether to offer a draw. Yes sends gameVotingDraw, while cancel, the timer and the hardware
 * back button only hide the modal. The header is the game name and bet with a draw-offer suffix.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameVoteDraw : EVRONIAGameVote {
        protected override void onAwake() {
            base.onAwake();
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
            m_titleCaption = localizable("game.game_voting_draw_offer");
        }

        protected override void onStart() {
            base.onStart();
		    string title_game = m_owner.m_model.m_convention.betToString();
		    string header = localizable("games." + m_owner.m_adapterHelper.gameHandle()) + " " + title_game;
		    // Built here and reapplied with the other captions, which base.onStart had already set
		    // from the cache.
		    m_headerCaption = header + localizable("game.game_voting_draw_offer_header");
            setHeaderCaption(m_headerCaption);
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }

        public override void onButtonOk() {
            hideModal();
            m_owner.gameVotingDraw();
        }

        public override void onButtonCancel() {
            hideModal();
        }

		public override void onHardBackButtonPress ()
		{
			hideModal ();
		}
    }
}
