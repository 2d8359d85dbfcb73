/*
 * Shows a result popup after the match3 turn animation ends, choosing win or game-over text from
 * the parent LGWMatch3 model. Start finds that parent, subscribes to the turn-end event and hides
 * the popup. A turn-end event carrying 0 schedules winShow 2.1 seconds later. winShow fills the
 * three texts and the backgrounds for a bonus or gamble result, then schedules hidePopup, which
 * deactivates the object and clears the texts.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Match3
{
    //--------------------------------------------------------------
    // View for bonus results
    //--------------------------------------------------------------
    public class EVRONIAMatch3Popup : EVRONIAObject
    {
        #region Properties
        [SerializeField] protected Text m_txt1, m_txt2, m_txt3;
        [SerializeField] protected GameObject m_backWin, m_backLose;
        protected LGWMatch3 m_match3;
        #endregion

        #region Methods
        private void Start()
        {
            // winShow reads the model, sounds and points text through this reference, so the popup
            // must sit under an LGWMatch3.
            m_match3 = GetComponentInParent<LGWMatch3>();
            
            eventSign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
            
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            eventUnsign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
        }
        
        protected void onAnimTurnEnd(LGEvent e)
        {
            // The event data is cast to int; only the value 0 schedules the popup.
            if ((int)e.m_data == 0)
                Invoke("winShow", 2.1f);
        }

		protected void winShow()
		{
			gameObject.SetActive(true);
			
			if (m_match3.m_txtPoints != null)
				m_match3.m_txtPoints.text = "";
			
			// Set only on a gamble loss, and used to choose the shorter hide delay below.
			bool isBackLose = false;
			
			if (m_match3.model().isBonus())
			{
				m_match3.m_sounds.playBonuswin();
				
                m_txt1.text = "Your winnings are";
                m_txt2.text = VELDETOSlotUtil.points(m_match3.model().win(), false);
                m_txt3.text = "points!";

				if (m_backWin != null)
                    m_backWin.SetActive(true);

				if (m_backLose != null)
                    m_backLose.SetActive(false);
			}
			// This is not an else. If the model reports both bonus and gamble, the gamble branch
			// overwrites the bonus texts and backgrounds.
			if (m_match3.model().isGamble())
			{
				if (m_match3.model().gambleWin() > 0)
				{
					m_match3.m_sounds.playBonuswin();
					
					m_txt1.text = "Gamble winnings are";
					m_txt2.text = VELDETOSlotUtil.points(m_match3.model().win(), false);
					m_txt3.text = "points!";
					
					if (m_backWin != null)
                        m_backWin.SetActive(true);

					if (m_backLose != null)
                        m_backLose.SetActive(false);
				}
				else
				{
					isBackLose = true;
					
					m_txt1.text = "";
					m_txt2.text = "GAME OVER";
					m_txt3.text = "";
					
					if (m_backWin != null)
                        m_backWin.SetActive(false);

					if (m_backLose != null)
                        m_backLose.SetActive(true);
				}
			}
			
            // A loss closes after 3.5 s and anything else after 4.5 s. If neither branch ran, the
            // texts keep whatever they already held.
            Invoke("hidePopup", isBackLose ? 3.5f : 4.5f);
		}

		protected void hidePopup()
		{
			gameObject.SetActive(false);
			
            m_txt1.text = "";
            m_txt2.text = "";
            m_txt3.text = "";
		}
        #endregion
    }
}
