/*
 * Shows the large on-screen titles for multiplier progress, double win and the chest closing, each
 * over a shadow overlay that fades in and out with it. onInitWindowEnd adds the animation handlers
 * only for this object's own window, and the result event removes them. Each title pops in, holds,
 * shrinks and hides, then sends a follow-up event: eAnimProgressMultiEnd for the multiplier title,
 * eAnimDoublewinEnd for double win, and eAnimChestScore for the chest, which starts the chest
 * total popup and the magic sound. All title and shadow objects are hidden in onCreate until they
 * are needed.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Slot.Match3
{
	//анимация title
	public class EVRONIAMatch3Title : EVRONIAObject
	{
		[SerializeField] protected EVRONIAObject[] m_titles;
		[SerializeField] protected EVRONIAObject m_shadow;
		[SerializeField] protected EVRONIAObject m_doublewin;
		[SerializeField] protected EVRONIAObject m_chestisdown;

		protected EVRONIAObject m_current;

		protected LGWMatch3 m_match3;
		
		protected override void onCreate()
		{
			base.onCreate();
			
			m_match3 = m_context as LGWMatch3;

			// All titles start hidden; anim activates one at a time.
			for (int i = 0; i < m_titles.Length; i++)
			{
				m_titles[i].gameObject.SetActive(false);
			}

			m_doublewin.gameObject.SetActive(false);
			m_chestisdown.gameObject.SetActive(false);
			
			m_shadow.gameObject.SetActive(false);

			eventSign("/event/match3/window/init/end", onInitWindowEnd);
			eventSign("/event/match3/result", onResult);
		}

		//инициализация окна завершена
		protected void onInitWindowEnd(LGEvent e)
		{
			LGWMatch3 match3 = e.m_data as LGWMatch3;
			// Only the init event of this object's own window enables the animation handlers.
			if (m_match3.uniqueId() == match3.uniqueId()) {
				eventSign("/event/match3/eAnimProgressMulti", onAnimProgressMulti);
				eventSign("/event/match3/eAnimDoublewin", onAnimDoublewin);
				eventSign("/event/match3/eAnimChestTitle", onAnimChestTitle);
			}
		}

		//получен результат от модели
		protected void onResult(LGEvent e)
		{
			eventUnsign("/event/match3/eAnimProgressMulti", onAnimProgressMulti);
			eventUnsign("/event/match3/eAnimDoublewin", onAnimDoublewin);
			eventUnsign("/event/match3/eAnimChestTitle", onAnimChestTitle);
		}

		private void OnDestroy()
		{
			eventUnsign("/event/match3/window/init/end", onInitWindowEnd);
			eventUnsign("/event/match3/result", onResult);
			eventUnsign("/event/match3/eAnimProgressMulti", onAnimProgressMulti);
			eventUnsign("/event/match3/eAnimDoublewin", onAnimDoublewin);
			eventUnsign("/event/match3/eAnimChestTitle", onAnimChestTitle);
		}


		//показ хода "сундучок закрылся"
		protected void onAnimChestTitle(LGEvent e)
		{
			m_match3.m_sounds.playChestisdown();
			// The title grows from 0.2 to full size over 0.4 s while the shadow fades in over the
			// same time.
			m_chestisdown.scaleTo(0.2f, 0.2f);
			m_chestisdown.scaleTo(1.0f, 1.0f, 0.4f, 0, EVRONIATweenBase.Method.EaseInOut);
			m_chestisdown.onScaleEnd = onScaleEnd1Chestisdown;
			m_chestisdown.gameObject.SetActive(true);
			
			m_shadow.gameObject.SetActive(true);
			// The zero-length fade first snaps the shadow to transparent, so the fade-in always
			// starts from 0.
			m_shadow.alphaTo(0, 0, 0);
			m_shadow.alphaTo(1, 0.4f, 0);
		}
		protected void onScaleEnd1Chestisdown(MonoBehaviour ob)
		{
			// The title holds 1.4 s, then shrinks to 0.1 over 0.2 s, with the shadow fading out on
			// the same timing.
			m_chestisdown.scaleTo(0.1f, 0.1f, 0.2f, 1.4f, EVRONIATweenBase.Method.EaseInOut);
			m_chestisdown.onScaleEnd = onScaleEnd2Chestisdown;
			m_shadow.alphaTo(0.0f, 0.2f, 1.4f);
		}

		protected void onScaleEnd2Chestisdown(MonoBehaviour ob)
		{
			m_chestisdown.gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
			// This starts the chest total popup in the score display and the magic sound.
			eventSend("/event/match3/eAnimChestScore", null, 0);
		}
	
		//отображение текста "удвоение"
		protected void onAnimDoublewin(LGEvent e)
		{
			m_doublewin.scaleTo(0.2f, 0.2f);
			m_doublewin.scaleTo(1.0f, 1.0f, 0.4f, 0, EVRONIATweenBase.Method.EaseInOut);
			m_doublewin.onScaleEnd = onScaleEnd1Doublewin;
			m_doublewin.gameObject.SetActive(true);
			
			m_shadow.gameObject.SetActive(true);
			m_shadow.alphaTo(0, 0, 0);
			m_shadow.alphaTo(1, 0.4f, 0);
		}
		protected void onScaleEnd1Doublewin(MonoBehaviour ob)
		{
			m_doublewin.scaleTo(0.1f, 0.1f, 0.2f, 1.4f, EVRONIATweenBase.Method.EaseInOut);
			m_doublewin.onScaleEnd = onScaleEnd2Doublewin;
			m_shadow.alphaTo(0.0f, 0.2f, 1.4f);
		}

		protected void onScaleEnd2Doublewin(MonoBehaviour ob)
		{
			m_doublewin.gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
			// This signals that the double-win title is finished, so the sequence can go on.
			eventSend("/event/match3/eAnimDoublewinEnd", null, 0);
		}

		//анимация при конце хода "множитель"
		private void onAnimProgressMulti(LGEvent e )
		{
			Debug.Log( "EVRONIAMatch3Title::onAnimTurnEnd" );
			// The event carries the multiplier as a boxed int. A value of 4 shows m_titles[0] with
			// the excellent sound, 5 shows m_titles[1] with the fantastic sound, and anything
			// under 4 shows nothing.
			int multi = (int)e.m_data;
			
			anim( multi - 4 );
		}

		//анимационный эффект текста
		protected void anim( int index )
		{
			// Each early exit still sends eAnimProgressMultiEnd, so the end event goes out whether
			// or not a title plays.
			if( index < 0 ) {
				eventSend( "/event/match3/eAnimProgressMultiEnd", null, 0 );
				return;
			}
			if( index >= m_titles.Length ) {
				eventSend( "/event/match3/eAnimProgressMultiEnd", null, 0 );
				return;
			}
			// A title still showing from an earlier call is hidden before switching.
			if (m_current != null) {
				m_current.gameObject.SetActive(false);
			}

			m_current = m_titles[ index ];
			if (m_current == null || m_current.isRetire()) {
				eventSend( "/event/match3/eAnimProgressMultiEnd", null, 0 );
				return;
			}

			m_current.scaleTo( 0.2f, 0.2f );
			m_current.scaleTo( 1.0f, 1.0f, 0.4f, 0, EVRONIATweenBase.Method.EaseInOut );
			m_current.onScaleEnd = onScaleEnd1;
			m_current.gameObject.SetActive(true);
			
			m_shadow.gameObject.SetActive(true);
			m_shadow.alphaTo(0, 0, 0);
			m_shadow.alphaTo(1, 0.4f, 0);

			if (index == 0) {
				m_match3.m_sounds.playExcellent();
			} else 
			if (index == 1) {
				m_match3.m_sounds.playFantastic();
			}
		}
		
		//после появления текста 
		protected void onScaleEnd1( MonoBehaviour ob )
		{
			// The hold grows with the model's multiplier, 0.2 s plus 0.1 s per step: a multiplier
			// of 5 holds 0.7 s before the 0.2 s shrink.
			m_current.scaleTo( 0.1f, 0.1f, 0.2f, 0.2f + m_match3.model().multi() * 0.1f
				, EVRONIATweenBase.Method.EaseInOut );
			m_current.onScaleEnd = onScaleEnd2;

			m_shadow.alphaTo(0.0f, 0.2f, 0.2f + m_match3.model().multi() * 0.1f);
		}
		protected void onScaleEnd2(MonoBehaviour ob)
		{
			m_current.gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
			eventSend("/event/match3/eAnimProgressMultiEnd", null, 0);
		}
	}
}
