using SELSALIO.Common;

namespace SELSALIO.Game.Common.Context
{
	/// <summary>
	/// Context of a casino table, where one user may hold several seats and each seat carries its
	/// own game node: a seat maps to its place node, not to the user node.
	/// </summary>
	public class VELDETOCasinoGameContext : VELDETOGameContext
	{
		protected override void loadUser(LGData user)
		{
			base.loadUser(user);

			for (int i = 0; i < user.nodeCount(); i++)
			{
				LGData place = user.node(i);
				if (place.isName("place"))
					m_dataUsers[place.attrInt("id")] = place;
			}
		}
	}
}
