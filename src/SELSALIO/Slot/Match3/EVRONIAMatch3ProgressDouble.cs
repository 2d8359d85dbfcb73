/*
 * Shows a cursor climbing toward a double-win target as combination scores add up during a turn.
 * initProgress stores the model, reads the target from doublewin(), resets points, cursor, colours
 * and animations, and subscribes to combination-start and turn-end. clear resets the visuals and
 * unsubscribes. Each combination start adds its score times the price, capped at the model's total
 * win, and moves the cursor in proportion, up to twice the target. Reaching the target whitens the
 * backgrounds, starts the animations and sends eAnimDoublewin on the combination that crosses the
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Match3
{
    //--------------------------------------------------------------
    // View for double progress bar
    //--------------------------------------------------------------
    public class EVRONIAMatch3ProgressDouble : EVRONIAObject
    {
		[SerializeField] protected Text m_txtPoints;
		[SerializeField] protected RectTransform m_cursor;
		[SerializeField] protected Image m_cursorBack;
		/// <summary>
		/// Scene-authored cursor anchors, captured in onCreate and restored by initProgress and
		/// clear.
		/// </summary>
		protected Vector2 m_cursorAnchorMin, m_cursorAnchorMax;
		[SerializeField] protected GameObject m_animCursor, m_animBack;
		[SerializeField] protected Image m_back, m_backSteps;
		
		protected VELDETOMatch3Model m_model;
		
		protected long m_points;
		protected long m_doublewin;

		/// <summary>
		/// The cursor's local y at the target; at twice the target it sits at 2 × m_zero.
		/// </summary>
		[SerializeField] protected float m_zero = 350;


		/// <summary>
		/// When true the cursor moves by its anchors, otherwise by local position.
		/// </summary>
		[SerializeField] protected bool m_isAnchorsToCorners = false;

        protected override void onCreate()
        {
            base.onCreate();

			m_cursorAnchorMin = m_cursor.anchorMin;
			m_cursorAnchorMax = m_cursor.anchorMax;
        }

        protected override void onRetire()
        {
			// Unsubscribes here as well as in clear, so a view retired mid-turn stops receiving
			// events.
			eventUnsign("/event/match3/eAnimCombStart", onAnimCombScoreEnd);
			eventUnsign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);

            base.onRetire();
        }

		/// <summary>
		/// Subscribes last, after m_model and m_doublewin are set, because the handlers read both.
		/// </summary>
		public void initProgress(VELDETOMatch3Model model)
		{			
			show();

			m_model = model;
			
			m_points = 0;
			m_doublewin = m_model.doublewin();
			
			m_animCursor.SetActive(false);
			m_animBack.SetActive(false);
			
			if (m_back != null)
				m_back.color = new Color(0.7f, 0.7f, 0.7f);

			if (m_backSteps != null)
				m_backSteps.color = new Color(0.7f, 0.7f, 0.7f);

			// Before any combination counts up, the text shows the turn's total win.
			m_txtPoints.text = VELDETOSlotUtil.points(m_model.win());
			
			if (m_isAnchorsToCorners)
			{
				m_cursor.anchorMin = m_cursorAnchorMin;
				m_cursor.anchorMax = m_cursorAnchorMax;
			}
			else
			{
				m_cursor.localPosition = new Vector3(0, 0);
			}
			
			if (m_cursorBack != null)
				m_cursorBack.color = new Color(0.75f, 0.75f, 0.75f);

			eventSign("/event/match3/eAnimCombStart", onAnimCombScoreEnd);
			eventSign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
		}

		public void clear()
		{
			m_animCursor.SetActive(false);
			m_animBack.SetActive(false);

			if (m_back != null)
				m_back.color = new Color(0.7f, 0.7f, 0.7f);

			if (m_backSteps != null)
				m_backSteps.color = new Color(0.7f, 0.7f, 0.7f);

			m_txtPoints.text = "";

			if (m_isAnchorsToCorners)
			{
				m_cursor.anchorMin = m_cursorAnchorMin;
				m_cursor.anchorMax = m_cursorAnchorMax;
			}
			else
			{
				m_cursor.localPosition = new Vector3(0, 0);
			}

			if (m_cursorBack != null)
				m_cursorBack.color = new Color(0.75f, 0.75f, 0.75f);

			eventUnsign("/event/match3/eAnimCombStart", onAnimCombScoreEnd);
			eventUnsign("/event/match3/eAnimTurnEnd", onAnimTurnEnd);
		}

		// cursor animation
		protected void onAnimCombScoreEnd(LGEvent e)
		{
			// Combination score times price. For example, score 4 at price 25 adds 100 points.
			long ls = (e.m_data as VELDETOMatch3Combination).score()*m_model.price();
			long startPoints = m_points;
			
			m_points += ls;
			
			// Capping at the total win keeps the counter from passing the turn's result.
			if (m_points > m_model.win())
				m_points = m_model.win();
				
            m_txtPoints.text = VELDETOSlotUtil.points(m_points);
            
            // The fraction of the target, capped at 2. For example, 150 of 100 gives 1.5, which
            // puts the cursor at 1.5 × m_zero or raises its anchors by 0.75.
            float procent = m_points / (float)m_doublewin;
            
            if (procent > 2)
				procent = 2;
				
			float y = procent*m_zero;
			
			if (m_isAnchorsToCorners)
			{
				m_cursor.anchorMin = new Vector2(m_cursorAnchorMin.x, m_cursorAnchorMin.y + procent/2);
				m_cursor.anchorMax = new Vector2(m_cursorAnchorMax.x, m_cursorAnchorMax.y + procent/2);
			}
			else
			{
				m_cursor.localPosition = new Vector3(0, y);
			}
            
           	if (m_points >= m_doublewin)
           	{
				m_animCursor.SetActive(true);
				m_animBack.SetActive(true);

				// The red-channel check skips recolouring once the colour is already white.
				if (m_back != null && m_back.color.r < 0.99f)
					m_back.color = new Color(1f, 1f, 1f);
					
				if (m_backSteps != null && m_backSteps.color.r < 0.99f)
					m_backSteps.color = new Color(1f, 1f, 1f);

				if (m_cursorBack != null && m_cursorBack.color.r < 0.99f)
					m_cursorBack.color = new Color(1f, 1f, 1f);
				
				// Fires only on the combination that crosses the target, not on later ones above
				// it.
				if (m_points >= m_doublewin && startPoints < m_doublewin)
					eventSend("/event/match3/eAnimDoublewin");
			}
		}

        protected void onAnimTurnEnd(LGEvent e)
        {
            // At turn end the running count is replaced by the model's total win.
            m_txtPoints.text = VELDETOSlotUtil.points(m_model.win());
        }
    }
}
