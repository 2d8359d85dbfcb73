/*
 * Shows a vote prompt for leaving a running game and routes the answer to the owner. onAwake sets
 * the button and title captions, and onStart, which runs after it, builds the header and writes
 * every caption to the view. Yes drops the game, while Cancel and the hardware back button both
 * decline.
 */
namespace SELSALIO.Game.Common.Modal
{
    public class EVRONIAGameVoteExit : EVRONIAGameVote
    {
        protected override void onAwake()
        {
            base.onAwake();
            
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
            m_titleCaption = localizable("game.game_voting_exit");
        }

        protected override void onStart()
        {
            base.onStart();
            
            string bet = m_owner.m_model.m_convention.betToString();
            // The header is the localized game name, a space and the bet text, followed directly
            // by the localized header suffix with no separator.
            string title = localizable("games." + m_owner.m_adapterHelper.gameHandle()) + " " + bet;
            m_headerCaption = title + localizable("game.game_voting_exit_header");
            
            setHeaderCaption(m_headerCaption);
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }

        public override void onButtonOk()
        {
            hideModal();
            m_owner.gameDrop();
        }
        
        public override void onButtonCancel()
        {
            hideModal();
            m_owner.decline();
        }

        public override void onHardBackButtonPress()
        {
            hideModal();
            m_owner.decline();
        }
    }
}
