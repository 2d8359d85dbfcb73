/*
 * Keeps one seat's widgets in step with its model. onSetModel stores the cast model, and onCreate
 * uses it to build the hand fan, trick and trump widgets before drawing the labels, so the model
 * must be set before creation. Player enter and leave, round end and game end all redraw through
 * updateTysacha, which reads game state through m_tysacha.m_gameTysacha. onDestroy tears the three
 * card widgets down before the base view goes.
 */
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Tysacha.Place
{
	/// <summary>
	/// Seat view for another player at the table. It shows that player's scores, bid, penalty
	/// counters, hand, trick and trump from an VELDETOTysachaPlace model.
	/// </summary>
	public class EVRONIATysachaPlace : SELSALIO.Game.Common.Place.EVRONIAGamePlace, ILGVTysachaPlace
    {
        /// <summary>
        /// Shown only while a game and a round run and isGameOption() is false, except where later
        /// steps of updateTysacha override that.
        /// </summary>
        public Text m_roundVzatka;

		public Text        m_gamePalka;
		public Image       m_gamePalkaPanel;
		public Text        m_gameBochka;
		public Image       m_gameBochkaPanel;
		public Text        m_roundBochka;
		public Image       m_roundBochkaPanel;
        
		/// <summary>
		/// The model and the card widgets are built at run time, so they are kept out of Unity
		/// serialization.
		/// </summary>
		[System.NonSerialized]
		public VELDETOTysachaPlace		m_tysacha;

		[System.NonSerialized]
		public EVRONIACardHand			m_hand;

		[System.NonSerialized]
		public EVRONIACardTrick			m_trick;

		[System.NonSerialized]
		public EVRONIACardTrump			m_trump;
		
		#region Event Linstener

		protected override void onSetModel(SELSALIO.Game.Common.Place.VELDETOGamePlace model)
		{
			base.onSetModel(model);

			// Stays null if the model is not an VELDETOTysachaPlace, and every later use of m_tysacha
			// would then throw.
			m_tysacha = model as VELDETOTysachaPlace;
		}
		
		protected override void onCreate()
		{
			base.onCreate();

			m_hand = EVRONIACardHandFan.handFan(m_tysacha.hand(), m_game as EVRONIAGame, this, "");
			// Moves the hand to the start of its parent's children, so Unity UI draws it beneath
			// its later siblings.
			m_hand.transform.SetAsFirstSibling();
			m_trick = EVRONIACardTrick.trick(m_tysacha.trick(), m_game as EVRONIAGame, this, "Trash");
			m_trump = EVRONIACardTrump.trump(m_tysacha.trump(), this, "trump1", "trump1");
			
			updateTysacha();
		}
		
		protected override void onDestroy()
		{
			// Each widget is destroyed and its reference cleared, so a repeated call skips it.
			// base.onDestroy runs last, after the widgets are gone.
			if(m_hand != null)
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
			// Until the view is created there are no widgets to update; onCreate calls this again
			// once they exist. Every label is null-checked because any of them may be left
			// unassigned.
			if(!isCreate())
			{	
				return;
			}

			// Visibility and text are set in passes, and a later pass overwrites an earlier one
			// within the same call. The first pass uses game, round and option state. Then come
			// the bid state, then the m_roundBochka count, and last a hide step when no game runs.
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
			if(m_scoreOrderLabel != null)
			{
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
			
			// In stage kon of a running round a passer's order label is hidden. This if has no
			// braces and guards only the two lines under it.
			if (m_tysacha.m_gameTysacha.isRoundRun() && m_tysacha.m_gameTysacha.m_stage == VELDETOTysacha.stageKon)
                if (m_scoreOrderLabel != null)
                    m_scoreOrderLabel.gameObject.SetActive(!m_tysacha.m_bidPasser);
			// Sets the order label's final text: the pass text for a passer and m_scoreOrder for
			// the bid winner. Anyone else gets the pass text during stages prikup, stavka and kon,
			// and an empty string otherwise.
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


                // The round bochka pair is shown only when its count is above zero, replacing the
                // game-run visibility set earlier.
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
            

                if (m_gamePalka != null)
                    m_gamePalka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
                if (m_gamePalkaPanel != null)
                    m_gamePalkaPanel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
                if (m_gameBochka != null)
                    m_gameBochka.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
                if (m_gameBochkaPanel != null)
                    m_gameBochkaPanel.gameObject.SetActive(m_tysacha.m_gameTysacha.isGameRun());
            
		    // With no game running, the order label and the round bochka widgets end hidden,
		    // whatever the earlier passes chose.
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
