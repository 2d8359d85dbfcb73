/*
 * Shows a vote prompt for starting a new round and routes the answer to the owner. Captions are
 * set in onAwake and written to the view in onStart, after the header is built from the localized
 * game name, the bet and a header suffix.
 */
namespace SELSALIO.Game.Common.Modal
{
    public class EVRONIAGameVoteRound : EVRONIAGameVote
    {
        protected override void onAwake()
        {
            base.onAwake();
            
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_exit", "Exit");
            m_titleCaption = localizable("game.game_round_voting_start");
        }

        protected override void onStart()
        {
            base.onStart();
            
            string bet = m_owner.m_model.m_convention.betToString();
            string title = localizable("games." + m_owner.m_adapterHelper.gameHandle()) + " " + bet;
            m_headerCaption = title + localizable("game.game_voting_start_header");
            
            setHeaderCaption(m_headerCaption);
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }

        public override void onButtonOk()
        {
            hideModal();
            m_owner.gameRoundAccept();
        }
        
        public override void onButtonCancel()
        {
            hideModal();
            // Declining a round leaves the game through the owner's exit, not through a decline
            // call.
            m_owner.exit();
        }

        /// <summary>
        /// When the vote timer runs out, the round is accepted just as if the player had pressed
        /// Yes.
        /// </summary>
        protected override void onTimer()
        {
            onButtonOk();
        }
    }
}
