/*
 * Drives the local player's own seat from a VELDETOTysachaPlaceMy model. onSetModel stores the
 * cast model. onCreate builds an active hand, the trick and the trump from it and then draws the
 * labels, so the model has to be set first. Each event handler redraws through updateTysacha, and
 * onDestroy removes the three card widgets before the base teardown.
 */
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Tysacha.Place
{
	/// <summary>
	/// Seat view whose hand is built as an active hand and whose state comes from a
	/// VELDETOTysachaPlaceMy model.
	/// </summary>
	public class EVRONIATysachaPlaceMy : SELSALIO.Game.Common.Place.EVRONIAGamePlaceMy, ILGVTysachaPlaceMy
    {
        /// <summary>
        /// Visible only while a game and a round run and isGameOption() is false, unless a later
        /// step of updateTysacha changes it.
        /// </summary>
        public Text m_roundVzatka;

		public Text        m_gamePalka;
		public Image       m_gamePalkaPanel;
		public Text        m_gameBochka;
		public Image       m_gameBochkaPanel;
		public Text        m_roundBochka;
		public Image       m_roundBochkaPanel;
        
		/// <summary>
		/// These references are created at run time and are not saved by Unity serialization.
		/// </summary>
		[System.NonSerialized]
		public VELDETOTysachaPlaceMy		m_tysacha;

		[System.NonSerialized]
		public EVRONIACardHandActive	m_hand;
		
		[System.NonSerialized]
		public EVRONIACardTrick			m_trick;

		[System.NonSerialized]
		public EVRONIACardTrump			m_trump;

		protected override void onSetModel(SELSALIO.Game.Common.Place.VELDETOGamePlace model)
		{
			base.onSetModel(model);
            
			// Stays null if the model is not an VELDETOTysachaPlaceMy, and later uses would then
			// throw.
			m_tysacha = model as VELDETOTysachaPlaceMy;
		}

		protected override void onCreate()
		{
			base.onCreate();
            
			// Web, Windows and Mac builds get the click-driven hand; every other platform gets the
			// plain active hand. Both results go into m_hand, so the click variant must return
			// something assignable to EVRONIACardHandActive.
			if(LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac())
			{
				m_hand = EVRONIACardHandActiveClick.handActive(m_tysacha.hand(), m_game as EVRONIAGame, this, "Player 0 Field");
			}
			else
			{
				m_hand = EVRONIACardHandActive.handActive(m_tysacha.hand(), m_game as EVRONIAGame, this, "Player 0 Field");
			}
			
			m_trick = EVRONIACardTrick.trick(m_tysacha.trick(), m_game as EVRONIAGame, this, "Trash");

			m_trump = EVRONIACardTrump.trump(m_tysacha.trump(), this, "trump1", "trump1");

			updateTysacha();
		}
		
		protected override void onDestroy()
		{
			// References are nulled after destroy, so a second call does nothing to the widgets.
			// The base teardown comes last.
			if (m_hand != null)
			{
				m_hand.destroy();
				m_hand = null;
			}

			if (m_trick != null)
			{
				m_trick.destroy();
				m_trick = null;
			}

			if (m_trump != null)
			{
				m_trump.destroy();
				m_trump = null;
			}

			base.onDestroy();
		}

		#region Event Linstener

		protected override void onPlayerEnter()
		{
			updateTysacha();
		}
		
		protected override void onPlayerLeave()
		{
			updateTysacha();
		}

		protected override void onRoundEnd()
		{
			updateTysacha();
		}
		
		protected override void onGameEnd()
		{
			updateTysacha();
		}

		#endregion
		#region Public
 
		public void updateTysacha()
		{
			// Does nothing before the view exists. onCreate calls it again after building the
			// widgets, and each label is null-checked because it may be left unassigned.
			if(!isCreate()){    	
				return;
			}

			// First pass: visibility follows isGameRun, isRoundRun and isGameOption. Later passes
			// in this method may overwrite these choices, and within one call the last SetActive
			// wins.
			if (m_scoreGameLabel != null)
			{
				m_scoreGameLabel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
			}
			if (m_scoreRoundLabel != null)
			{
				m_scoreRoundLabel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun() && m_tysacha.m_gameTysacha.isGameOption());
			}
			if (m_scoreOrderLabel != null)
			{
				m_scoreOrderLabel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun() && m_tysacha.m_gameTysacha.isRoundRun());	
			}

			if(m_scoreGameLabel != null){
				m_scoreGameLabel.text = m_tysacha.m_scoreGame.ToString();
			}
			if(m_scoreOrderLabel != null){
				m_scoreOrderLabel.text = m_tysacha.m_scoreRound.ToString();
			}
			
			
			if (m_gamePalka != null)
			{
				m_gamePalka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
			}
			if (m_gamePalkaPanel != null)
			{
				m_gamePalkaPanel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
			}
			if (m_gameBochka != null)
			{
				m_gameBochka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
			}
			if (m_gameBochkaPanel != null)
			{
				m_gameBochkaPanel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
			}
			if (m_roundVzatka != null)
			{
                m_roundVzatka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun() && m_tysacha.m_gameTysacha.isRoundRun() && !m_tysacha.m_gameTysacha.isGameOption());
			}
			if (m_roundBochka != null)
			{
				m_roundBochka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());	
			}
			if (m_roundBochkaPanel != null)
			{
				m_roundBochkaPanel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
			}
 
			if (m_gamePalka != null)
			{
				m_gamePalka.text = m_tysacha.m_gamePalka.ToString();
			}
			if (m_gameBochka != null)
			{
				m_gameBochka.text = m_tysacha.m_gameBochka.ToString();
			}
			if (m_roundBochka != null)
			{
				m_roundBochka.text = m_tysacha.m_roundBochka.ToString();
			}
			if (m_roundVzatka != null)
			{
				
				m_roundVzatka.text = m_tysacha.m_roundVzatka.ToString();
			}
 
 			// During stage kon of a running round, a player who passed has the order label hidden.
 			// Without braces, this condition covers only the next two lines.
 			if (m_tysacha.m_gameTysacha.isRoundRun() && m_tysacha.m_gameTysacha.m_stage == VELDETOTysacha.stageKon)
                if (m_scoreOrderLabel != null)
                    m_scoreOrderLabel.gameObject.SetActive(!m_tysacha.m_bidPasser);
			// The order label ends up with the pass text for a passer and m_scoreOrder for the bid
			// winner. Other players get the pass text while the stage is prikup, stavka or kon,
			// and an empty string in any other stage.
			if (m_tysacha.m_bidPasser) 
			{
                if (m_scoreOrderLabel != null)
                    m_scoreOrderLabel.text = localizable("tysacha.game.place_pass", "");
			}
			else if (m_tysacha.m_bidWinner)
			{
                if (m_scoreOrderLabel != null)
                    m_scoreOrderLabel.text = m_tysacha.m_scoreOrder.ToString();
			}
			else if (m_tysacha.m_gameTysacha.m_stage == VELDETOTysacha.stagePrikup || m_tysacha.m_gameTysacha.m_stage == VELDETOTysacha.stageStavka || m_tysacha.m_gameTysacha.m_stage == VELDETOTysacha.stageKon)
			{
                if (m_scoreOrderLabel != null)
                    m_scoreOrderLabel.text = localizable("tysacha.game.place_pass", "");
			}
			else
			{
                if (m_scoreOrderLabel != null)
                    m_scoreOrderLabel.text = "";
			}


                // A positive m_roundBochka shows the round bochka text and panel, and zero or less
                // hides them. This replaces the earlier game-run rule for that pair.
                if (m_tysacha.m_roundBochka > 0)
                {
                    if (m_roundBochka != null)
                        m_roundBochka.gameObject.SetActive(true);
                    if (m_roundBochkaPanel != null)
                        m_roundBochkaPanel.gameObject.SetActive(true);

                }
                else
                {
                    if (m_roundBochka != null)
                        m_roundBochka.gameObject.SetActive(false);
                    if (m_roundBochkaPanel != null)
                        m_roundBochkaPanel.gameObject.SetActive(false);
			   }
            

                // Applies the game-run rule again to the palka and game bochka widgets.
                if (m_gamePalka != null)
                    m_gamePalka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
                if (m_gamePalkaPanel != null)
                    m_gamePalkaPanel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
                if (m_gameBochka != null)
                    m_gameBochka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
                if (m_gameBochkaPanel != null)
                    m_gameBochkaPanel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
            
		    // When no game runs, the order label and round bochka widgets are hidden last, so
		    // nothing earlier can leave them on.
		    if (!m_tysacha.m_gameTysacha.isGameRun())
		    {
	            if (m_scoreOrderLabel != null)
	                m_scoreOrderLabel.gameObject.SetActive(false);
	            if (m_roundBochka != null)
	                m_roundBochka.gameObject.SetActive(false);
	            if (m_roundBochkaPanel != null)
	                m_roundBochkaPanel.gameObject.SetActive(false);
		  }
		}

		#endregion
	}
}
