/*
 * Ties a user record to a table seat and an optional view. The seat and the view each get a back
 * reference, and destroy undoes them in order: hook, event subscriptions, id and user, the view's
 * model, then the seat's user.
 */
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
    public class VELDETOGameUser : VELDETOGameObject
    {
        public VELDETOUser 			m_user;
        public VELDETOGamePlace 	m_place;
        public ILGVGameUser m_view;
        
        public VELDETOGameUser() {}
        
        /// <summary>
        /// Looks the user up by id through VELDETOUser.lgUser and copies its id.
        /// </summary>
        public VELDETOGameUser(int uid)
        {
	        setUser(VELDETOUser.lgUser(uid));
        }

		public int gameId()
		{
			if (m_place != null) {
				return m_place.gameId();
			}
	        
			return 0;
        }
        
        public void setUser(VELDETOUser user)
        {
	        // A different user must be non-null because its id is read; passing the same user
	        // changes nothing.
	        if (user != m_user) {
		        m_user = user;
		        m_id = user.m_id;
	        }
        }

		public void setView(ILGVGameUser view)
		{
			// Setting the same view again is skipped, so setModel is not called twice.
			if (m_view == view) {
	            return;
	        }
	        
			m_view = view;
	        
			if (m_view != null) {
	            m_view.setModel(this);
			}
        }

        public void create()
        {
	        onCreate();
        }
        
		protected override bool onCreate()
        {
            return true;
        }

        public void destroy()
        {
            onDestroy();

			eventUnsignAll();
	        
            m_id = 0;
            m_user = null;

            if (m_view != null)
            {
	            m_view.setModel(null);
	            m_view = null;
            }

            if (m_place != null)
            {
	            m_place.setUser(null);
	            m_place = null;
            }
        }

		protected override void onDestroy()
        {
        }
    }
}
