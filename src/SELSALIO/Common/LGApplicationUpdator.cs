/*
 * Watches the application root for changes to screen type, screen, orientation, scale and logical
 * width and height, keeping the last seen value of each in fields that onCreate seeds. On each
 * update it compares every property with the root, logs and stores any new value, and if at least
 * one changed it reschedules the "/event/application/screen" event. onScreen is signed to that
 * event in onCreate and only logs when the event arrives.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	public class LGApplicationUpdator : LGObjectUpdate
	{
		#region METHODS
		
		public LGApplicationUpdator() 
		{
		}
		/// <summary>
		/// Seeding the fields from the current root values means the first onUpdate reports only
		/// changes made after creation, not the starting state.
		/// </summary>
		protected override bool onCreate()
		{
			
			m_type = LGApplication.root().type();
			m_screen = LGApplication.root().screen();
	        m_orientation = LGApplication.root().orientation();
	        m_scale = LGApplication.root().scale();
	        m_width = LGApplication.root().widthLogical();
			m_height = LGApplication.root().heightLogical();

			eventSign("/event/application/screen",onScreen);	
			return true;
		}
		protected override void onDestroy()
		{	
			base.onDestroy();
		}
		protected override bool onStart()
		{	
			
			return true;
		}
		/// <summary>
		/// All six properties are checked on every call without stopping at the first difference,
		/// so several changes in one update are each logged and stored but lead to a single
		/// reschedule.
		/// </summary>
		protected override void onUpdate(long now)
		{	
			bool changed = false;
			if (m_type != LGApplication.root().type())
			{
				logMsg("screen is changing type " + m_type.ToString() + " != " + LGApplication.root().type().ToString());
				m_type = LGApplication.root().type();
				changed = true;
			}
			if (m_screen != LGApplication.root().screen())
			{
				logMsg("screen is changing screen " + m_screen.ToString() + " != " + LGApplication.root().screen().ToString());
				m_screen = LGApplication.root().screen();
				changed = true;
			}
			if (m_orientation != LGApplication.root().orientation())
			{
				logMsg("screen is changing orientation " + m_orientation.ToString() + " != " + LGApplication.root().orientation().ToString());
				m_orientation = LGApplication.root().orientation();
				changed = true;
			}
			if (m_scale != LGApplication.root().scale())
			{
				logMsg("screen is changing scale " + m_scale.ToString() + " != " + LGApplication.root().scale().ToString());
				m_scale = LGApplication.root().scale();
				changed = true;
			}
			if (m_width != LGApplication.root().widthLogical())
			{
				logMsg("screen is changing widthLogical " + m_width.ToString() + " != " + LGApplication.root().widthLogical().ToString());
				m_width = LGApplication.root().widthLogical();
				changed = true;
			}
            if (m_height != LGApplication.root().heightLogical())
            {
				logMsg("screen is changing heightLogical " + m_height.ToString() + " != " + LGApplication.root().heightLogical().ToString());
                m_height = LGApplication.root().heightLogical();
	           	changed = true;
            }
			if (changed)
			{
				logMsg("screen is changing...","blue");
				// The pending event is removed before scheduling again, so changes on successive
				// updates restart the schedule instead of adding another pending event.
				eventUnschedule("/event/application/screen");
				eventSchedule("/event/application/screen",1,0,750,LGApplication.app());
			}
		}

		protected void onScreen(LGEvent e)
		{
			logMsg("screen was changed","red");
		}
		#endregion

		#region HEADER

		protected EVRONIARoot.LGTType m_type;
		protected EVRONIARoot.LGTScreen m_screen;
		protected EVRONIARoot.LGTOrientation m_orientation;

		protected float m_width;
		protected float m_height;
		/// <summary>
		/// Starts at 1 only until onCreate overwrites it with the root's scale.
		/// </summary>
		protected float m_scale = 1f;

		#endregion
	}
}
