/*
 * Builds a three-level state machine: a space contains rooms, and a room contains tables. Each
 * level has an entered state and an updating state. Every condition is signed to a virtual handler
 * that subclasses override, so they react when that condition's event fires. Compound paths chain
 * conditions across levels. Expiring or updating the space routes through space, room and table
 * conditions in that order. Leaving goes from table, then room, then space.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Models
{
    public class VELDETOSpaceSlot : VELDETOSpace
	{
		public const string m_ctRoomEnter = "ctRoomEnter";
		public const string m_ctRoomExpire = "ctRoomExpire";
		public const string m_ctRoomUpdate = "ctRoomUpdate";
		public const string m_ctRoomLeave = "ctRoomLeave";
		public const string m_ctTableEnter = "ctTableEnter";
		public const string m_ctTableExpire = "ctTableExpire";
		public const string m_ctTableUpdate = "ctTableUpdate";
		public const string m_ctTableLeave = "ctTableLeave";

		public const string m_stRoomEntered = "stRoomEntered";
		public const string m_stRoomUpdating = "stRoomUpdating";
		public const string m_stTableEntered = "stTableEntered";
		public const string m_stTableUpdating = "stTableUpdating";

		public const string m_ptRoomEnter = "ptRoomEnter";
		public const string m_ptRoomExpire = "ptRoomExpire";
		public const string m_ptRoomUpdate = "ptRoomUpdate";
		public const string m_ptRoomLeave = "ptRoomLeave";
		public const string m_ptTableEnter = "ptTableEnter";
		public const string m_ptTableExpire = "ptTableExpire";
		public const string m_ptTableUpdate = "ptTableUpdate";
		public const string m_ptTableLeave = "ptTableLeave";
		
		/// <summary>
		/// These single-condition routes are used by paths that touch only one level.
		/// </summary>
		protected const string m_rtRoomEnter = m_ctRoomEnter + ";";
		protected const string m_rtRoomExpire = m_ctRoomExpire + ";";
		protected const string m_rtRoomUpdate = m_ctRoomUpdate + ";";
		protected const string m_rtRoomLeave = m_ctRoomLeave + ";";

		protected const string m_rtTableEnter = m_ctTableEnter + ";";
		protected const string m_rtTableExpire = m_ctTableExpire + ";";
		protected const string m_rtTableUpdate = m_ctTableUpdate + ";";
		protected const string m_rtTableLeave = m_ctTableLeave + ";";

		public VELDETOSpaceSlot() : base()
		{
		}

		protected override bool onCreate()
		{
			if (!base.onCreate())
				return false;

			// This replaces the machine that base.onCreate created with a named one that holds
			// this class's states, conditions and paths.
			m_state = new LGStateMachine2("VELDETOSpaceSlot.machine");

			// stNone is the start state, and the others are added as named states.
			m_state.stateDefault(m_stNone);
			m_state.stateNew(m_stSpaceEntered);
			m_state.stateNew(m_stSpaceUpdating);
			m_state.stateNew(m_stSpaceLeaved);
			m_state.stateNew(m_stRoomEntered);
			m_state.stateNew(m_stRoomUpdating);
			m_state.stateNew(m_stTableEntered);
			m_state.stateNew(m_stTableUpdating);

			// Each ct constant becomes a condition. Its event is signed below to the matching
			// virtual handler.
			m_state.conditionNew(m_ctSpaceEnter);
			m_state.conditionNew(m_ctSpaceExpire);
			m_state.conditionNew(m_ctSpaceUpdate);
			m_state.conditionNew(m_ctSpaceLeave);
			m_state.conditionNew(m_ctRoomEnter);
			m_state.conditionNew(m_ctRoomExpire);
			m_state.conditionNew(m_ctRoomUpdate);
			m_state.conditionNew(m_ctRoomLeave);
			m_state.conditionNew(m_ctTableEnter);
			m_state.conditionNew(m_ctTableExpire);
			m_state.conditionNew(m_ctTableUpdate);
			m_state.conditionNew(m_ctTableLeave);

			// Each condition's event goes to a handler of the same name. The handlers here are
			// empty, so behavior comes from subclass overrides.
			eventSign(m_state.conditionEvent(m_ctSpaceEnter), ctSpaceEnter);
			eventSign(m_state.conditionEvent(m_ctSpaceExpire), ctSpaceExpire);
			eventSign(m_state.conditionEvent(m_ctSpaceUpdate), ctSpaceUpdate);
			eventSign(m_state.conditionEvent(m_ctSpaceLeave), ctSpaceLeave);
			eventSign(m_state.conditionEvent(m_ctRoomEnter), ctRoomEnter);
			eventSign(m_state.conditionEvent(m_ctRoomExpire), ctRoomExpire);
			eventSign(m_state.conditionEvent(m_ctRoomUpdate), ctRoomUpdate);
			eventSign(m_state.conditionEvent(m_ctRoomLeave), ctRoomLeave);
			eventSign(m_state.conditionEvent(m_ctTableEnter), ctTableEnter);
			eventSign(m_state.conditionEvent(m_ctTableExpire), ctTableExpire);
			eventSign(m_state.conditionEvent(m_ctTableUpdate), ctTableUpdate);
			eventSign(m_state.conditionEvent(m_ctTableLeave), ctTableLeave);

			m_state.pathNew(m_ptSpaceEnter, m_rtSpaceEnter);
			// The route lists space, room and table expire in that order. Leave routes below run
			// the other way, table first.
			m_state.pathNew(m_ptSpaceExpire, m_ctSpaceExpire + ";" + m_ctRoomExpire + ";" + m_ctTableExpire + ";");
			m_state.pathNew(m_ptSpaceUpdate, m_ctSpaceUpdate + ";" + m_ctRoomUpdate + ";" + m_ctTableUpdate + ";");
			m_state.pathNew(m_ptSpaceLeave, m_ctTableLeave + ";" + m_ctRoomLeave + ";" + m_ctSpaceLeave + ";");
			m_state.pathNew(m_ptRoomEnter, m_rtRoomEnter);
			m_state.pathNew(m_ptRoomExpire, m_ctRoomExpire + ";" + m_ctTableExpire + ";");
			m_state.pathNew(m_ptRoomUpdate, m_ctRoomUpdate + ";" + m_ctTableUpdate + ";");
			m_state.pathNew(m_ptRoomLeave, m_ctTableLeave + ";" + m_ctRoomLeave + ";");
			m_state.pathNew(m_ptTableEnter, m_rtTableEnter);
			m_state.pathNew(m_ptTableExpire, m_rtTableExpire);
			m_state.pathNew(m_ptTableUpdate, m_rtTableUpdate);
			m_state.pathNew(m_ptTableLeave, m_rtTableLeave);

			// These transitions are declared as path, from-state, to-state.
			m_state.pathAdd(m_ptSpaceEnter, m_stNone, m_stSpaceEntered);
			// Expire moves an entered level to updating, and the matching update returns it to
			// entered.
			m_state.pathAdd(m_ptSpaceExpire, m_stSpaceEntered, m_stSpaceUpdating);
			m_state.pathAdd(m_ptSpaceUpdate, m_stSpaceUpdating, m_stSpaceEntered);
			// Leaving the space is allowed from each of the six entered and updating states. No
			// path added here leaves stSpaceLeaved.
			m_state.pathAdd(m_ptSpaceLeave, m_stSpaceEntered, m_stSpaceLeaved);
			m_state.pathAdd(m_ptSpaceLeave, m_stSpaceUpdating, m_stSpaceLeaved);
			m_state.pathAdd(m_ptSpaceLeave, m_stRoomEntered, m_stSpaceLeaved);
			m_state.pathAdd(m_ptSpaceLeave, m_stRoomUpdating, m_stSpaceLeaved);
			m_state.pathAdd(m_ptSpaceLeave, m_stTableEntered, m_stSpaceLeaved);
			m_state.pathAdd(m_ptSpaceLeave, m_stTableUpdating, m_stSpaceLeaved);
			// A room can be entered only from stSpaceEntered, and a table only from stRoomEntered.
			m_state.pathAdd(m_ptRoomEnter, m_stSpaceEntered, m_stRoomEntered);
			m_state.pathAdd(m_ptRoomExpire, m_stRoomEntered, m_stRoomUpdating);
			m_state.pathAdd(m_ptRoomUpdate, m_stRoomUpdating, m_stRoomEntered);
			// Leaving a room, including while a table is entered or updating, returns to
			// stSpaceEntered.
			m_state.pathAdd(m_ptRoomLeave, m_stRoomEntered, m_stSpaceEntered);
			m_state.pathAdd(m_ptRoomLeave, m_stRoomUpdating, m_stSpaceEntered);
			m_state.pathAdd(m_ptRoomLeave, m_stTableEntered, m_stSpaceEntered);
			m_state.pathAdd(m_ptRoomLeave, m_stTableUpdating, m_stSpaceEntered);
			m_state.pathAdd(m_ptTableEnter, m_stRoomEntered, m_stTableEntered);
			m_state.pathAdd(m_ptTableExpire, m_stTableEntered, m_stTableUpdating);
			m_state.pathAdd(m_ptTableUpdate, m_stTableUpdating, m_stTableEntered);
			// Leaving a table returns to stRoomEntered from either table state.
			m_state.pathAdd(m_ptTableLeave, m_stTableEntered, m_stRoomEntered);
			m_state.pathAdd(m_ptTableLeave, m_stTableUpdating, m_stRoomEntered);

			return true;
		}
		protected override void onDestroy()
		{
			// Only the base teardown runs, which destroys m_state.
			base.onDestroy();
		}
		/// <summary>
		/// Empty by default. This is called when the ctSpaceEnter condition's event fires, and
		/// subclasses override it to act on entering a space.
		/// </summary>
		protected virtual void ctSpaceEnter(LGEvent e)
		{

		}
		protected virtual void ctSpaceExpire(LGEvent e)
		{

		}
		protected virtual void ctSpaceUpdate(LGEvent e)
		{

		}
		protected virtual void ctSpaceLeave(LGEvent e)
		{

		}
		protected virtual void ctRoomEnter(LGEvent e)
		{

		}
		protected virtual void ctRoomExpire(LGEvent e)
		{

		}
		protected virtual void ctRoomUpdate(LGEvent e)
		{

		}
		protected virtual void ctRoomLeave(LGEvent e)
		{

		}
		protected virtual void ctTableEnter(LGEvent e)
		{

		}
		protected virtual void ctTableExpire(LGEvent e)
		{

		}
		protected virtual void ctTableUpdate(LGEvent e)
		{

		}
		protected virtual void ctTableLeave(LGEvent e)
		{

		}
	}
}
