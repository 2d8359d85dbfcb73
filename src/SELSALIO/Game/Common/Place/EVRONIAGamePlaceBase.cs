using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// The seat's base plate: the user widget, the avatar frame shown when seated, and the join
	/// button (or its "no join" marker) shown on an empty seat.
	/// </summary>
	public class EVRONIAGamePlaceBase : EVRONIAObject
	{
		public EVRONIAGameUser m_user;
		public GameObject m_avatarFrame;
		public Button m_joinButton;
		public Button m_joinNoButton;
	}
}
