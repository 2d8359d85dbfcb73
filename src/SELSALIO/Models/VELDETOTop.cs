/*
 * Keeps a named ranking in application storage, holding an ordinary user list and a win user list
 * along with the time either list was last set. lgTop returns the stored instance for a name or
 * creates and registers one. isValid and isExpire judge freshness from that time and m_life.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
    public class VELDETOTop : VELDETOObject
    {
        protected LGStorage m_storage;
        protected List<VELDETOTopUser> m_users;
        protected List<VELDETOTopUser> m_users2;

        /// <summary>
        /// Both event names append the key to a fixed path, and assigning either one throws.
        /// </summary>
        public string eventInfoName { get => "/event/top/info/" + m_key; set => throw new Exception( "try to set constant" ); }
        public string eventInfoWinName { get => "/event/top/win/" + m_key; set => throw new Exception( "try to set constant" ); }

        /// <summary>
        /// Gives null for a null or empty name, and otherwise returns the instance topFind already
        /// holds.
        /// </summary>
        public static VELDETOTop lgTop( string name )
        {
            if ( name == null )
                return null;

            if ( name.Length < 1 )
                return null;

            // === 最初は、ローカルストレージでファイルを見つけることを試す ===
            VELDETOTop found = LGApplication.app().storage().topFind( name );
            if ( found != null )
                return found;

            // A new top is registered through topAdd, so the next lgTop call with the same name
            // finds it.
            VELDETOTop n = new VELDETOTop( name );
            n.m_storage = LGApplication.app().storage();
            n.m_storage.topAdd( n );
            return n;
        }

        protected long m_life = 300000L; // 5分生かす
        /// <summary>
        /// A value of -1 means neither list has been set yet, and both setters stamp it with now.
        /// </summary>
        protected long m_last = -1;

        public VELDETOTop( string name ) : base( name )
        {
            m_storage = LGApplication.app().storage();
            m_users = new List<VELDETOTopUser>();
            m_users2 = new List<VELDETOTopUser>();
        }

        public string name() { return m_key; }

        public bool isName( string name ) { return m_key.Equals( name ); }

        public void usersSet( List<VELDETOTopUser> users )
        {
            m_last = LGCommon.now();
            m_users = users;
        }

        public List<VELDETOTopUser> usersGet() { return m_users; }

        public void usersWinSet( List<VELDETOTopUser> users )
        {
            m_last = LGCommon.now();
            m_users2 = users;
        }

        public List<VELDETOTopUser> usersWinGet() { return m_users2; }

        public bool isFirst() { return 0 > m_last; }

        public bool isValid() { return isValid( LGCommon.now() ); }

        /// <summary>
        /// With m_last = 1000 and m_life = 300000, the top stays valid while now is below 301000.
        /// </summary>
        public bool isValid( long now )
        {
            // 初見は絶対に有効ではないので -1 で未アクセスを表現する
            if ( 0 >= m_last )
                return false;

            // 永久に生きていいので True になる
            if ( 0 > m_life )
                return true;

            // 生存しているか、
            return m_last + m_life > now;
        }

        /// <summary>
        /// Gives true only after a list has been set and the life window has passed, so an unfilled
        /// top is neither valid nor expired.
        /// </summary>
        public bool isExpire() { if ( isValid() ) return false; if ( 0 >= m_last ) return false; return true; }

        public bool isExpire( long now ) { if ( isValid( now ) ) return false; if ( 0 >= m_last ) return false; return true; }

        // API
        public void queryInfo() { m_storage.topInfo( m_key ); }
    }
}
