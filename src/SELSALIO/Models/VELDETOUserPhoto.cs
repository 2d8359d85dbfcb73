/*
 * Caches a user's photo record. The factory methods return the instance already in application
 * storage for an id, or create one and register it there. Every assignment to title, url or user
 * stamps m_lastUpdate, and skipQuery uses that stamp to decide whether a fresh query can be
 * skipped. Raw file names are turned into full image URLs under the image host's "userpic" path.
 */
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
    public class VELDETOUserPhoto : VELDETOObject
    {
        public LGStorage m_storage;
        public long      m_lastUpdate = 0;
    
        protected string _m_title = null;
        protected string _m_url   = null;
    
        protected VELDETOUser _m_user = null;

        public string m_title
        {
            get { return _m_title; }
            // Setting any of these three properties refreshes m_lastUpdate, even when the value
            // does not change.
            set { m_lastUpdate = LGCommon.now(); _m_title = value; }
        }
    
        public string m_url
        {
            get { return _m_url; }
            set { m_lastUpdate = LGCommon.now(); _m_url = value; }
        }
    
        public VELDETOUser m_user
        {
            get { return _m_user; }
            set { m_lastUpdate = LGCommon.now(); _m_user = value; }
        }

        public bool skipQuery()
        {
            long expired = 30 * 1000;      // Grace time
            long now     = LGCommon.now(); // Now when we're querying
        
            // True only within 30 * 1000 units of LGCommon.now() after the last assignment, and
            // only when user, url and title are all set. For example, with m_lastUpdate 1000 it
            // returns true until now passes 31000.
            return (m_lastUpdate + expired >= now) && (m_user != null) && (m_url != null) && (m_title != null);
        }

        public string eventInfoName()
        {
            return "/user/info/photo_info/" + m_id;
        }

        /// <summary>
        /// Looks the id up first, and uses the user argument only when a new photo has to be
        /// created.
        /// </summary>
        public static VELDETOUserPhoto lgPhoto(int id, VELDETOUser user)
        {
            VELDETOUserPhoto photo = LGApplication.app().storage().userPhotoFind(id);
            if (photo != null)
            {
                return photo;
            }
        
            photo = new VELDETOUserPhoto(id, user);
            // The new photo is added to storage, so the next lookup by the same id finds it.
            user.storage().userPhotoAdd(photo);
        
            return photo;
        }
    
        /// <summary>
        /// Uses the constructor that sets m_storage from application storage, and then registers
        /// the new photo through it.
        /// </summary>
        public static VELDETOUserPhoto lgPhoto(int id)
        {
            VELDETOUserPhoto photo = LGApplication.app().storage().userPhotoFind(id);
            if (photo != null)
            {
                return photo;
            }
        
            photo = new VELDETOUserPhoto();
            photo.m_id = id;
            photo.m_storage.userPhotoAdd(photo);
        
            return photo;
        }
    
        public static VELDETOUserPhoto lgPhoto(int id, string url)
        {
            VELDETOUserPhoto photo = lgPhoto(id);
            if (photo == null)
            {
                photo = new VELDETOUserPhoto();
                photo.m_id = id;
                photo.m_storage.userPhotoAdd(photo);
            }

            // Создаем правильный URL для фото
            int fromIndex = 2;
            // The folder is the two characters just before the first '_'. For "abcde_1.jpg",
            // IndexOf gives 5, toIndex is 3 and Substring(3, 2) is "de". If '_' is missing or sits
            // before index 2, Substring throws ArgumentOutOfRangeException.
            int toIndex = url.IndexOf('_') - fromIndex;
            photo.m_url = "https://" + SELSALIO.Modules.Session.LGSession.getUrlImg() + "/userpic/" + url.Substring(toIndex, fromIndex) + "/" + url;
            return photo;
        }

        protected VELDETOUserPhoto(int id, VELDETOUser user) : base(id)
        {
            m_user = user;
        }

        protected VELDETOUserPhoto()
        {
            m_storage = LGApplication.app().storage();
        }
    
        public static VELDETOUserPhoto photoFromData(LGData photo)
        {
            VELDETOUserPhoto p = VELDETOUserPhoto.lgPhoto(photo.attrInt("id"));
    
            p.m_title = LGCommon.urlDecode(photo.attrStr("title"));
            // The raw file name is stored first and then replaced by the full URL below, and both
            // assignments refresh m_lastUpdate.
            p.m_url = photo.attrStr("file");

            // Создаем правильный URL для фото
            int fromIndex = 2;
            int toIndex = p.m_url.IndexOf('_') - fromIndex;
            p.m_url = "https://" + SELSALIO.Modules.Session.LGSession.getUrlImg() + "/userpic/" + p.m_url.Substring(toIndex, fromIndex) + "/" + p.m_url;

            // The owner comes from the "user" attribute and is looked up through
            // VELDETOUser.lgUser.
            p.m_user = VELDETOUser.lgUser(photo.attrInt("user"));
    
            return p;
        }
    }
}
