/*
 * Drives the chat button on the game screen: a click shows or hides the game chat modal, and the
 * button's animator plays a new-message highlight for a limited number of timer ticks. Construct
 * it with the chat and the modal prefab, then call startButton to hook up the click and start the
 * repeating timer. lightenPicker starts the highlight, and stop hides the modal and cancels both
 * the timer and the event subscription.
 */
using SELSALIO.Common;
using SELSALIO.Modules.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal
{
	public class EVRONIASlidingSubView : SELSALIO.Common.LGObject {
        
        protected Button m_button;
        protected Animator m_animator;
        
        private const float TIME_START   = 7f;
		private const float TIME_MESSAGE = 4.5f;
		private const float TIME_CLOSED  = 2.1f;
        
        protected LGChat m_chat;
        
		protected EVRONIAObject m_chatModalViewPrefab;
		/// <summary>
		/// Timer ticks left before the highlight is switched off; each tick lowers it by one.
		/// </summary>
		private float m_time;
		protected int m_direction;
		protected bool m_unique;
		
        public EVRONIASlidingSubView(LGChat c, EVRONIAObject ChatModalPrefab)
        {
	        m_chat = c;
	        m_chatModalViewPrefab = ChatModalPrefab;
        }

        public void startButton(Button button, int direction, bool unique)
		{
			m_button = button;
			m_unique = unique;
			m_direction = direction;
            
			// The handler and the schedule share this object's unique name, and stop later removes
			// both with eventUnsignAll and eventUnscheduleAll.
			eventSign(uniqueName(), onTimer);
			eventSchedule(uniqueName(), 0, 500, 500, this);

            m_button.onClick.AddListener(showSubview2);
            m_animator = m_button.GetComponent<Animator>();
		}
        
		protected void onTimer(SELSALIO.Common.Events.LGEvent e)
		{
			// Counts down whole ticks: from TIME_MESSAGE of 4.5 the value goes 3.5, 2.5, 1.5, 0.5,
			// -0.5, so the flag is cleared on the sixth tick after show.
			if (m_time > 0) {
				m_time--;
				return;
			}

			if (m_animator && m_animator.isActiveAndEnabled)
            {
                m_animator.SetBool("NewMessage", false);
            }
		}

        public void showSubview2()
		{
			showSubview();
		}
        
        protected void showSubview()
        {
            // Clicking again closes a chat modal that is already open; otherwise the modal is
            // opened with this chat and its child components are filled in. Without a chat, the
            // click does nothing.
            if (m_chat != null)
            {
				if (LGApplication.app().modalmanager().isModal(typeof(EVRONIAGameChatModal)))
                {
                    LGApplication.app().modalmanager().modalHide(typeof(EVRONIAGameChatModal), true);
                    return;
                }

                Component prefab = LGApplication.app().modalmanager().modalShow(m_chatModalViewPrefab, m_chat, true);
                EVRONIAChat chat = prefab.GetComponentInChildren<EVRONIAChat> ();
                chat.m_chatGame = true;
                chat.m_gameId = EVRONIAGameWindow.table.gameId();
                chat.chatConnect (m_chat);
                
                EVRONIATableInfo tableInfo = prefab.GetComponentInChildren<EVRONIATableInfo>();
                if (tableInfo != null)
                {
                    tableInfo.m_gameName = EVRONIAGameWindow.table.m_handle;
                    tableInfo.createTableInfo (EVRONIAGameWindow.table, null);
                }

                EVRONIAContacts contacts = prefab.GetComponentInChildren<EVRONIAContacts>();
                if (contacts != null)
                {
	                // Turns off message notifications for the top scene when the contacts panel
	                // opens.
	                LGApplication.app().navigator().LastSceneInStack().turnOffMessageNotification();
                    contacts.contactOpen ();
                    contacts.contactUpdate ();
                }
			}
        }

		protected void hideSubview()
        {
            hideSubview(true);
        }
        
		private void hideSubview(bool show)
		{
            LGApplication.app().modalmanager().modalHide(typeof(EVRONIAGameChatModal), true);
		}
        
		public void lightenPicker()
		{
			show ();
		}

		public void stop()
		{
			LGApplication.app().modalmanager().modalHide(typeof (EVRONIAGameChatModal), true);

			eventUnsignAll ();
			eventUnscheduleAll ();
		}

		protected void show()
		{
            m_time = TIME_MESSAGE;

            if (m_animator && m_animator.isActiveAndEnabled)
            {
                m_animator.SetBool("NewMessage", true);
            }
		}
    }
}
