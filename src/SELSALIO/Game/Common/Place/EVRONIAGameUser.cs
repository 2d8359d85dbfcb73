using UnityEngine;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// The user widget of a seat: shows its game user (m_model) through the EVRONIAUser view
	/// (avatar, nick, rating) and stays linked both ways with the model.
	/// </summary>
	public class EVRONIAGameUser : EVRONIAObject, ILGVGameUser
	{
		public EVRONIAUser m_user;

		[System.NonSerialized] public EVRONIAGamePlace m_place;
		[System.NonSerialized] public VELDETOGameUser m_model;

		public void setModel(VELDETOGameUser model)
		{
			if (m_model == model)
				return;

			VELDETOGameUser old = m_model;
			m_model = model;
			if (old != null && old.m_view == (ILGVGameUser)this)
				old.setView(null);
			if (model != null)
				model.setView(this);

			if (m_user != null)
				m_user.setUser(model != null ? model.m_user : null, true);
		}

		/// <summary>
		/// Back to an empty seat.
		/// </summary>
		public void reset()
		{
			setModel(null);
			if (m_user != null)
				m_user.reset();
		}

		public void destroy()
		{
			setModel(null);
			m_place = null;
			retire();
		}
	}
}
