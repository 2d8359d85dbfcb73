/*
 * Shows a vote prompt for surrendering the current game. Captions are prepared in the onAwake
 * overload that takes an EVRONIAObject. onStart writes them to the view along with a header made
 * of the localized game name, the bet and a header suffix. Only Yes reaches the owner, by casting
 * the surrender vote; Cancel and the hardware back button just close the modal.
 */
namespace SELSALIO.Game.Common.Modal
{
    public class EVRONIAGameVoteSurrender : EVRONIAGameVote
    {
        public override void onAwake(EVRONIAObject o)
        {
            base.onAwake(o);
            
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
            m_titleCaption = localizable("game.game_voting_surrender");
        }

        protected override void onStart()
        {
            base.onStart();
            
            string bet = m_owner.m_model.m_convention.betToString();
            string title = localizable("games." + m_owner.m_adapterHelper.gameHandle()) + " " + bet;
            m_headerCaption = title + localizable("game.game_voting_surrender_header");
            
            setHeaderCaption(m_headerCaption);
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }

        public override void onButtonOk()
        {
            hideModal();
            m_owner.gameVotingSurrender();
        }
        
        public override void onButtonCancel()
        {
            hideModal();
        }

        public override void onHardBackButtonPress()
        {
            hideModal();
        }
    }
}
