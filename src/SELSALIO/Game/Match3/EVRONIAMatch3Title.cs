/*
 * Shows full-screen titles over a shadow overlay for multiplier progress, game win, total clear,
 * chest drop and the end-of-game result. Each title uses the same two-stage tween: it pops from
 * 0.2 to full size while the shadow fades in, then its onScaleEnd callback shrinks it to 0.1 and
 * fades the shadow out. The second callback hides both and usually sends a follow-up event
 * (eAnimProgressMultiEnd, eAnimDoublewinEnd, eAnimChestScore or eTitleShowEnd) that other code
 * waits on. m_current and m_currentWin record which title the shared callbacks act on.
 */
using UnityEngine;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Match3
{
	public class EVRONIAMatch3Title : EVRONIAObject
	{
		/// <summary>
		/// Multiplier titles, indexed by progress level minus 4. They are hidden in onCreate and
		/// shown one at a time by anim.
		/// </summary>
		[SerializeField] protected EVRONIAObject[] m_titles;
		[SerializeField] protected EVRONIAObject m_shadow;
		[SerializeField] protected EVRONIAObject m_gamewin;
		[SerializeField] protected EVRONIAObject m_gameover;
		[SerializeField] protected EVRONIAObject m_youwin;
		[SerializeField] protected EVRONIAObject m_bigwin;
		[SerializeField] protected EVRONIAObject m_megawin;
		/// <summary>
		/// Result title chosen by titleShow; the TitleShow callbacks act on it.
		/// </summary>
		protected EVRONIAObject m_currentWin;
		[SerializeField] protected EVRONIAObject m_totalclear;
		[SerializeField] protected EVRONIAObject m_chestisdown;
		/// <summary>
		/// Title currently shown by anim; the next anim call hides it first.
		/// </summary>
		protected EVRONIAObject m_current;

		protected LGWMatch3 m_match3;
		protected LGAMatch3 m_lgaMatch3;
		protected VELDETOMatch3Model m_model;

		protected override void onCreate()
		{
			base.onCreate();
			m_match3 = m_context as LGWMatch3;
			m_model = m_match3.model();
			m_lgaMatch3 = m_match3.lgaMatch3();
			for (int i = 0; i < m_titles.Length; i++)
			{
				m_titles[i].gameObject.SetActive(false);
			}
			m_gamewin.gameObject.SetActive(false);
			// m_gameover, m_chestisdown and m_totalclear may be unassigned. The other titles and
			// m_shadow are used without checks.
			if (m_gameover != null)
			{
				m_gameover.gameObject.SetActive(false);
			}
			m_youwin.gameObject.SetActive(false);
			m_bigwin.gameObject.SetActive(false);
			m_megawin.gameObject.SetActive(false);
			if (m_chestisdown != null)
			{
				m_chestisdown.gameObject.SetActive(false);
			}
			if (m_totalclear != null)
			{
				m_totalclear.gameObject.SetActive(false);
			}
			m_shadow.gameObject.SetActive(false);
			eventSign("/event/m3/eAnimProgressMulti", onAnimProgressMulti);
			eventSign("/event/m3/eAnimGamewin", onAnimGamewin);
			eventSign("/event/m3/eAnimTotalClear", onAnimTotalClear);
			eventSign("/event/m3/eAnimChestTitle", onAnimChestTitle);
			eventSign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
		}
		void OnDestroy()
		{
			eventUnsign("/event/m3/eAnimProgressMulti", onAnimProgressMulti);
			eventUnsign("/event/m3/eAnimGamewin", onAnimGamewin);
			eventUnsign("/event/m3/eAnimTotalClear", onAnimTotalClear);
			eventUnsign("/event/m3/eAnimChestTitle", onAnimChestTitle);
			eventUnsign("/event/m3/eAnimTurnEnd", onAnimTurnEnd);
    }
		protected void onAnimChestTitle(LGEvent e)
		{
			// This sound plays even when no chest title is assigned; in that case eAnimChestScore
			// is never sent from here.
			m_match3.m_sounds.playChestisdown();
			if (m_chestisdown == null)
			{
				return;
			}
			m_chestisdown.scaleTo(0.2f, 0.2f);
		  m_chestisdown.scaleTo(1.0f, 1.0f, 0.4f, 0.0f);
		  m_chestisdown.onScaleEnd = onScaleEnd1Chestisdown;
			m_chestisdown.gameObject.SetActive(true);
		  m_shadow.gameObject.SetActive(true);
		  // Shadow alpha is reset to 0 at once before fading to 1, so a repeat show starts from
		  // transparent.
		  m_shadow.alphaTo(0.0f, 0.0f, 0.0f);
		  m_shadow.alphaTo(1.0f, 0.4f, 0.0f);
		}
		protected void onScaleEnd1Chestisdown(MonoBehaviour ob)
		{
			if (m_chestisdown == null)
			{
				return;
			}
		  m_chestisdown.scaleTo(0.1f, 0.1f, 0.2f, 1.5f);
		  m_chestisdown.onScaleEnd = onScaleEnd2Chestisdown;
		  m_shadow.alphaTo(0.0f, 0.2f, 1.5f);
		}
		protected void onScaleEnd2Chestisdown(MonoBehaviour ob)
		{
			if (m_chestisdown == null)
			{
				return;
			}
			m_chestisdown.gameObject.SetActive(false);
		  m_shadow.gameObject.SetActive(false);
			// Hands over to EVRONIAMatch3Score.onAnimChestScore, which shows the chest score
			// label.
			eventSend("/event/m3/eAnimChestScore", null);
		}
		protected void onAnimGamewin(LGEvent e)
		{
			m_gamewin.scaleTo(0.2f, 0.2f);
		  m_gamewin.scaleTo(1.0f, 1.0f, 0.4f, 0.0f);
		  m_gamewin.onScaleEnd = onScaleEnd1Gamewin;
			m_gamewin.gameObject.SetActive(true);
		  m_shadow.gameObject.SetActive(true);
		  m_shadow.alphaTo(0.0f, 0.0f, 0.0f);
		  m_shadow.alphaTo(1.0f, 0.4f, 0.0f);
		}
		protected void onScaleEnd1Gamewin(MonoBehaviour ob)
		{
		  m_gamewin.scaleTo(0.1f, 0.1f, 0.2f, 1.1f);
		  m_gamewin.onScaleEnd = onScaleEnd2Gamewin;
		  m_shadow.alphaTo(0.0f, 0.2f, 1.4f);
		}
		protected void onScaleEnd2Gamewin(MonoBehaviour ob)
		{
		  m_gamewin.gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
			eventSend("/event/m3/eAnimDoublewinEnd", null);
		}
		private void onAnimProgressMulti(LGEvent e)
		{
			Debug.Log("EVRONIAMatch3Title::onAnimTurnEnd");
			// The payload must be a boxed int, or the cast throws. Level 4 maps to the first
			// title, so level 5 shows m_titles[1] with the fantastic sound.
			int index = (int)e.m_data - 4;
			// With no steps left the title is skipped, but the end event is still sent.
			if (m_model.step() > 0)
			{
				anim(index);
				return;
			}
			eventSend("/event/m3/eAnimProgressMultiEnd", null);
		}
		protected void anim(int index)
		{
			// Every path that shows nothing still sends eAnimProgressMultiEnd, so whatever waits
			// on it can continue.
			if (index < 0)
			{
				eventSend("/event/m3/eAnimProgressMultiEnd", null);
				return;
			}
			if (index >= m_titles.Length)
			{
				eventSend("/event/m3/eAnimProgressMultiEnd", null);
				return;
			}
			if (m_current != null)
			{
				m_current.gameObject.SetActive(false);
			}
			m_current = m_titles[index];
			// A retired title is treated like a missing one.
			if (m_current == null || m_current.isRetire())
			{
				eventSend("/event/m3/eAnimProgressMultiEnd", null);
				return;
			}
			m_current.scaleTo(0.2f, 0.2f);
		  m_current.scaleTo(1.0f, 1.0f, 0.4f, 0.0f);
		  m_current.onScaleEnd = onScaleEnd1;
			m_current.gameObject.SetActive(true);
		  m_shadow.gameObject.SetActive(true);
		  m_shadow.alphaTo(0.0f, 0.0f, 0.0f);
		  m_shadow.alphaTo(1.0f, 0.4f, 0.0f);
			// Only the first two levels have a voice clip.
			if (index == 0)
			{
				m_match3.m_sounds.playExcellent();
			}
			else if (index == 1)
			{
				m_match3.m_sounds.playFantastic();
			}
		}
		protected void onScaleEnd1(MonoBehaviour ob)
		{
		  // The hold before shrinking grows with the model multiplier: multi 3 gives 0.2 + 0.3 =
		  // 0.5 in the last argument of both tweens.
		  m_current.scaleTo(0.1f, 0.1f, 0.2f, 0.2f + m_match3.model().multi() * 0.1f);
		  m_current.onScaleEnd = onScaleEnd2;
		  m_shadow.alphaTo(0.0f, 0.2f, 0.2f + m_match3.model().multi() * 0.1f);
		}
		protected void onScaleEnd2(MonoBehaviour ob)
		{
		  m_current.gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
			eventSend("/event/m3/eAnimProgressMultiEnd", null);
		}
		protected void onAnimTotalClear(LGEvent e)
		{
			if (m_totalclear == null)
			{
				return;
			}
		  m_totalclear.scaleTo(0.2f, 0.2f);
		  m_totalclear.scaleTo(1.0f, 1.0f, 0.4f, 0.0f);
		  m_totalclear.onScaleEnd = onScaleEnd1Totalclear;
			m_totalclear.gameObject.SetActive(true);
		  m_shadow.gameObject.SetActive(true);
		  m_shadow.alphaTo(0.0f, 0.0f, 0.0f);
		  m_shadow.alphaTo(1.0f, 0.4f, 0.0f);
			m_match3.m_sounds.playWin(1);
		}
		protected void onScaleEnd1Totalclear(MonoBehaviour ob)
		{
		  m_totalclear.scaleTo(0.1f, 0.1f, 0.2f, 2.0f);
		  m_totalclear.onScaleEnd = onScaleEnd2Totalclear;
		  m_shadow.alphaTo(0.0f, 0.2f, 1.9f);
		}
		protected void onScaleEnd2Totalclear(MonoBehaviour ob)
		{
		  // Total clear ends without sending any event.
		  m_totalclear.gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
		}
		protected void onAnimTurnEnd(LGEvent e)
		{
			// Result titles appear only when the model reports zero steps, 0.3 s later, through a
			// name-based Invoke.
			if (m_model.step() == 0)
			{
				Invoke("titleShow", 0.3f);
			}
		}
		protected void titleShow()
		{
			m_currentWin = null;
			// Thresholds are checked from the highest: with pointWin 100, a score of 250 shows big
			// win and 300 shows mega win. In one-step mode, scores below twice pointWin show
			// nothing.
			if (m_model.score() >= m_model.pointWin() * 3)
			{
				m_currentWin = m_megawin;
				m_match3.m_sounds.playWin(3);
			}
			else if (m_model.score() >= m_model.pointWin() * 2)
			{
				m_currentWin = m_bigwin;
				m_match3.m_sounds.playWin(2);
			}
			else if (m_model.score() >= m_model.pointWin() && !m_lgaMatch3.isOneStep())
			{
				m_currentWin = m_youwin;
				m_match3.m_sounds.playWin(1);
			}
			else if (!m_lgaMatch3.isOneStep())
			{
				m_currentWin = m_gameover;
				m_match3.m_sounds.playGameOver();
			}
			// Also reached when m_gameover is unassigned. The game-over sound has then already
			// played, and no eTitleShowEnd is sent.
			if (m_currentWin == null)
			{
				return;
			}
		  m_currentWin.scaleTo(0.2f, 0.2f);
		  m_currentWin.scaleTo(1.0f, 1.0f, 0.4f, 0.0f);
		  m_currentWin.onScaleEnd = onScaleEnd1TitleShow;
		  m_currentWin.gameObject.SetActive(true);
			m_shadow.gameObject.SetActive(true);
		  m_shadow.alphaTo(0.0f, 0.0f, 0.0f);
		  m_shadow.alphaTo(1.0f, 0.4f, 0.0f);
		}
		protected void onScaleEnd1TitleShow(MonoBehaviour ob)
		{
			// Game over shrinks with BounceOut and a shorter hold than the win titles (1.5 against
			// 1.7).
			if (m_currentWin == m_gameover)
			{
				m_currentWin.scaleTo(0.1f, 0.1f, 0.5f, 1.5f, EVRONIATweenBase.Method.BounceOut);
				m_shadow.alphaTo(0.0f, 0.3f, 1.5f);
			}
			else
			{
				m_currentWin.scaleTo(0.1f, 0.1f, 0.3f, 1.7f);
				m_shadow.alphaTo(0.0f, 0.3f, 1.7f);
			}
		  	m_currentWin.onScaleEnd = onScaleEnd2TitleShow;
		}
		protected void onScaleEnd2TitleShow(MonoBehaviour ob)
		{
		  m_currentWin.gameObject.SetActive(false);
			m_shadow.gameObject.SetActive(false);
			eventSend("/event/m3/eTitleShowEnd", null);
		}
	}
}
