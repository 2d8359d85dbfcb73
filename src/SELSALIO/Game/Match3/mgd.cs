/*
 * Keeps a single static mgd instance. Creating a new one first destroys the previous one through
 * Destroy, then stores itself and its game name in static fields.
 */
using SELSALIO.Common;

namespace SELSALIO.Game.Match3
{
	public class mgd : LGObject
	{
		private static mgd m_game;
		private static string m_gameName = "slots_m3goldbag";

		private static float m_price;
		private static int m_coinId;
		private static int m_pointWin;
		private static double m_balance;

		public mgd(string gameName)
		{
			Destroy();
			m_game = this;
			m_gameName = gameName;
		}
		
		/// <summary>
		/// With no instance stored, it only sets the static reference to null.
		/// </summary>
		public static void Destroy()
		{
			if (m_game != null)
				m_game.destroy();
			m_game = null;
		}
	}
}
