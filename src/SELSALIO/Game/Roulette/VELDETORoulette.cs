using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Roulette
{
	/// <summary>
	/// Client-side model of a roulette table: the round's stage, the stakes of every seat by spot,
	/// the last numbers, the chip chosen and the actions my seat is offered. The server decides
	/// everything; this keeps its pushes and tells the views through "/event/roulette/..." events.
	/// </summary>
	public class VELDETORoulette : VELDETOGame
	{
		public enum LGRouletteState
		{
			LGRouletteStateNone = 0,
			LGRouletteStateBetStart,
			LGRouletteStateBetStop,
			LGRouletteStateSpinStart,
			LGRouletteStateSpinStop,
			LGRouletteStateWatLockStart,
		}

		public LGRouletteState m_state;
		public VELDETORouletteDescription m_desc = new VELDETORouletteDescription();

		// The ball's number, known from bet_stop on; the history lists the newest first.
		public int m_numberLastOnRoulette;
		public List<int> m_history = new List<int>();

		// Seconds left to bet.
		public int m_timerSpin;

		protected int m_coinId = 1;
		public bool m_isDelPosition;

		/// <summary>
		/// My stakes of the last round that had any, as "spot:chips,..." for "repeat", and their sum.
		/// </summary>
		public string m_lastStakes = "";
		public int m_lastStakesInCoins;

		// Stakes by seat id, then by spot id, in chips.
		protected Dictionary<int, Dictionary<int, int>> m_stakes = new Dictionary<int, Dictionary<int, int>>();

		// My seat's offered actions; a sent add or del is held back until the server answers.
		protected List<string> m_actions = new List<string>();
		protected bool m_addDetach;
		protected bool m_delDetach;

		public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
		{
			VELDETOGamePlace result = (place == null) ? new VELDETORoulettePlace(0, null, null) : new VELDETORoulettePlace(place.m_id, place, place.m_user);
			result.m_game = this;
			return result;
		}

		protected sealed override void onContext(VELDETOGameContext context)
		{
			VELDETORouletteContext c = context as VELDETORouletteContext;
			if (c == null || c.m_dataRoulette == null)
				return;
			gameLoad(c.m_dataRoulette);
			foreach (VELDETORoulettePlace place in m_places)
			{
				if (c.m_dataUsers.ContainsKey(place.m_id))
					placeLoad(place, c.m_dataUsers[place.m_id]);
			}
		}

		/// <summary>
		/// "game.roulette" of a change_state push, then every seat. At bet_stop my stakes are kept
		/// for "repeat".
		/// </summary>
		public void onChangeState(LGData data)
		{
			LGData game = data.node("game.roulette");
			if (game == null)
				return;
			gameLoad(game);
			LGData users = data.node("users");
			for (int i = 0; users != null && i < users.nodeCount(); i++)
			{
				LGData place = users.node(i).node("place");
				VELDETORoulettePlace p = (place == null) ? null : placeById(place.attrInt("id")) as VELDETORoulettePlace;
				if (p != null)
					placeLoad(p, place);
			}
			if (m_state == LGRouletteState.LGRouletteStateBetStop)
				lastStakesKeep();
			eventSend("/event/roulette/change/state", this);
			if (m_state == LGRouletteState.LGRouletteStateBetStart)
				eventSend("/event/roulette/stakes/update");
		}

		public void onTurnOfferForActions(LGData place)
		{
			m_actions = new List<string>(place.attrStr("turn.actions").Split(','));
			m_addDetach = false;
			m_delDetach = false;
			if (place.isAttr("timer.roundtime"))
			{
				m_timerSpin = place.attrInt("timer.roundtime");
				eventSend("/event/roulette/update/timer/spin");
			}
			eventSend("/event/roulette/turn/offer/my");
		}

		public void onTurnMakeMy(LGData place)
		{
			m_addDetach = false;
			m_delDetach = false;
			turnMake(place, "/event/roulette/stake/add/my");
		}

		public void onTurnMakeOther(LGData place)
		{
			turnMake(place, "/event/roulette/stake/add/other");
		}

		/// <summary>
		/// The seat's stakes are taken from its data; the spots named in the turn are redrawn.
		/// </summary>
		protected void turnMake(LGData place, string eventAdd)
		{
			VELDETOGamePlace p = placeById(place.attrInt("id"));
			if (p == null)
				return;
			stakesLoad(p, place);
			string action = place.attrStr("turn.action");
			if (action == "add" || action == "del")
			{
				foreach (int pos in stakesParse(place.attrStr("turn.stakes")).Keys)
					eventSend(action == "add" ? eventAdd : "/event/roulette/stake/del", pos);
			}
			else if (action == "del_all")
			{
				eventSend("/event/roulette/stakes/update");
			}
			else if (action == "spin")
			{
				eventSend("/event/roulette/turn_make/spin");
			}
		}

		protected sealed override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
		{
			if (m_stakes.Remove(place.m_id))
				eventSend("/event/roulette/stakes/update");
		}

		protected void gameLoad(LGData game)
		{
			string state = game.attrStr("state");
			m_state = LGRouletteState.LGRouletteStateNone;
			if (state == "bet_start") m_state = LGRouletteState.LGRouletteStateBetStart;
			else if (state == "bet_stop") m_state = LGRouletteState.LGRouletteStateBetStop;
			else if (state == "spin_start") m_state = LGRouletteState.LGRouletteStateSpinStart;
			else if (state == "spin_stop") m_state = LGRouletteState.LGRouletteStateSpinStop;
			else if (state == "wat_lock_start") m_state = LGRouletteState.LGRouletteStateWatLockStart;

			if (game.isAttr("number"))
				m_numberLastOnRoulette = game.attrInt("number");
			if (game.isAttr("history"))
			{
				string history = game.attrStr("history");
				m_history = (history.Length == 0) ? new List<int>() : LGCommon.arrayToListInt(history.Split(','));
			}
			if (game.isAttr("timerspin"))
				m_timerSpin = game.attrInt("timerspin");
			if (game.isNode("coin") || game.isNode("position"))
				m_desc = new VELDETORouletteDescription(game);
		}

		protected void placeLoad(VELDETORoulettePlace place, LGData data)
		{
			place.updatePlaceModelByXmlData(data);
			stakesLoad(place, data);
		}

		// A seat's "game.stakes" ("spot:chips,...") replaces what it had.
		protected void stakesLoad(VELDETOGamePlace place, LGData data)
		{
			if (!place.isOccupy() || !data.isNode("game"))
				return;
			m_stakes[place.m_id] = stakesParse(data.attrStr("game.stakes"));
		}

		protected Dictionary<int, int> stakesParse(string stakes)
		{
			Dictionary<int, int> result = new Dictionary<int, int>();
			foreach (string one in stakes.Split(','))
			{
				string[] pv = one.Split(':');
				if (pv.Length == 2)
					result[LGCommon.stringToInt(pv[0])] = LGCommon.stringToInt(pv[1]);
			}
			return result;
		}

		protected void lastStakesKeep()
		{
			VELDETOGamePlace my = placeMy();
			Dictionary<int, int> stakes;
			if (my == null || !m_stakes.TryGetValue(my.m_id, out stakes) || stakes.Count == 0)
				return;
			List<string> parts = new List<string>();
			m_lastStakesInCoins = 0;
			foreach (KeyValuePair<int, int> s in stakes)
			{
				parts.Add(s.Key + ":" + s.Value);
				m_lastStakesInCoins += s.Value;
			}
			m_lastStakes = string.Join(",", parts);
		}

		protected int stakesOf(int placeId, int posId)
		{
			Dictionary<int, int> stakes;
			int value;
			return (m_stakes.TryGetValue(placeId, out stakes) && stakes.TryGetValue(posId, out value)) ? value : 0;
		}

		/// <summary>
		/// The stakes on a spot for every seat, index = seat id - 1.
		/// </summary>
		public List<int> stakes(int posId)
		{
			List<int> result = new List<int>();
			foreach (VELDETOGamePlace place in m_places)
				result.Add(stakesOf(place.m_id, posId));
			return result;
		}

		public int stakesMy(int posId)
		{
			VELDETOGamePlace my = placeMy();
			return (my == null) ? 0 : stakesOf(my.m_id, posId);
		}

		public int stakesOther(int posId)
		{
			VELDETOGamePlace my = placeMy();
			int sum = 0;
			foreach (VELDETOGamePlace place in m_places)
			{
				if (my == null || place.m_id != my.m_id)
					sum += stakesOf(place.m_id, posId);
			}
			return sum;
		}

		public int lastWin()
		{
			VELDETORoulettePlace my = placeMy() as VELDETORoulettePlace;
			return (my == null) ? 0 : my.m_lastWin;
		}

		public VELDETORouletteCoin coinCurrent()
		{
			return m_desc.coin(m_coinId);
		}

		/// <summary>
		/// Choosing a chip leaves the "remove" mode the clear toggle sets.
		/// </summary>
		public void coinIdSet(int id)
		{
			m_coinId = id;
			m_isDelPosition = false;
		}

		/// <summary>
		/// Whether my seat is offered the action; with bets true, also only while bets are taken
		/// (bet_start, spin_start, wat_lock_start).
		/// </summary>
		protected bool isAction(string action, bool bets)
		{
			if (bets && m_state != LGRouletteState.LGRouletteStateBetStart && m_state != LGRouletteState.LGRouletteStateSpinStart &&
				m_state != LGRouletteState.LGRouletteStateWatLockStart)
				return false;
			return m_actions.Contains(action);
		}

		public bool isActionAdd(bool bets) { return !m_addDetach && isAction("add", bets); }
		public bool isActionDel(bool bets) { return !m_delDetach && isAction("del", bets); }
		public bool isActionDelAll(bool bets) { return isAction("del_all", bets); }
		public bool isActionSpin(bool bets) { return isAction("spin", bets); }

		public void actionAddDetach() { m_addDetach = true; }
		public void actionDelDetach() { m_delDetach = true; }
	}
}
