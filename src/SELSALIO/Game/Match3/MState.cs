
/*
 * Holds the match-3 game state in static fields shared by all callers: one current State value
 * plus three independent flags. The state starts as Nogame, the default of the static enum field,
 * and each setter replaces it outright.
 */
namespace SELSALIO.Game.Match3
{
	public class MState
	{
		public enum State
		{
			Nogame = 0,
			Wait,
			Swap,
			Chest,
			InsteadSteps,
		}
		protected static State m_state;
		/// <summary>
		/// Cleared by swapSet and set only while the state is Wait.
		/// </summary>
		static bool m_isPossibleTurn;
		static bool m_isDouble;
		static bool m_isSuperGame;

		public static  void nogameSet()
		{
			m_state = State.Nogame;
		}
		public static  bool isNoGame()
		{
			return m_state == State.Nogame;
		}
		public static  void waitSet()
		{
			DebugM.Log("waitSet");
			m_state = State.Wait;
		}
		public static  bool isWait()
		{
			return m_state == State.Wait;
		}
		public static  void chestSet()
		{
			m_state = State.Chest;
		}
		public static  bool isChest()
		{
			return m_state == State.Chest;
		}

		public static  void insteadStepsSet()
		{
			m_state = State.InsteadSteps;
		}
		public static  bool isInsteadSteps()
		{
			return m_state == State.InsteadSteps;
		}
		public static  void swapSet()
		{
			m_state = State.Swap;
			m_isPossibleTurn = false;
		}
		public static  bool isSwap()
		{
			return m_state == State.Swap;
		}
		public static  void possibleTurnSet()
		{
			// Ignored outside Wait. Once set, it stays true until the next swapSet, even if the
			// state changes in between.
			if (isWait())
			{
				m_isPossibleTurn = true;
			}
		}
		public static  bool isPossibleTurn()
		{
			return m_isPossibleTurn;
		}
		/// <summary>
		/// Plain flags, set and read independently of m_state.
		/// </summary>
		public static  void doubleSet(bool b)
		{
			m_isDouble = b;
		}
		public static  bool isDouble()
		{
			return m_isDouble;
		}
		public static  void superGameSet(bool b)
		{
			m_isSuperGame = b;
		}
		public static  bool isSuperGame()
		{
			return m_isSuperGame;
		}
	}
}
