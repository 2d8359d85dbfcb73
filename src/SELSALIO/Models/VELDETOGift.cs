/*
 * Represents a gift and its availability, stake and unit settings. lgGift returns the gift stored
 * for an id, or builds one and adds it to the application storage. Building it fills the localized
 * title and description from keys "gifts.g<id>title" and "gifts.g<id>desc" and takes the icon URL
 * from the session. skipQuery and setUpdate act as a 300000-unit cache window, so callers can skip
 * re-querying a gift that setUpdate recently marked.
 */
using SELSALIO.Common;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
    public class VELDETOGift : VELDETOObject
    {
        public LGStorage m_storage;
        public string m_name;
        public string m_desc;
        public string m_icon;
        public double m_weight;
        public int m_order;
        long m_lastUpdate;

        public int m_avlUser;
        public int m_avlFrom;
        public int m_avlTill;
        public int m_exsFrom;
        public int m_exsTill;

        public int m_unit;
        public int m_unitPrice;
        public int m_unitMin;
        public int m_unitMax;
        public int m_unitDef;

        /// <summary>
        /// This constructor leaves m_storage null; gift() is the factory that fills it.
        /// </summary>
        public VELDETOGift()
        {
            m_unitMin = 0;
            m_unitMax = 0;
            m_unitDef = 1;
            m_lastUpdate = -1;
        }
        protected VELDETOGift(int id) : base(id)
        {
            m_unitMin = 0;
            m_unitMax = 0;
            m_unitDef = 1;
            m_id = id;
            m_index = id.ToString();
            // An id of zero or below gets no name, description or icon; only m_id, m_index and
            // m_storage are set.
            if (id > 0)
            {
                string prefix = "gifts.g" + id + "title";
                m_name = localizable(prefix, "");
                prefix = "gifts.g" + id + "desc";
                m_desc = localizable(prefix, "");
                m_icon = LGApplication.app().session().urlGift(id);
            }
            m_storage = LGApplication.app().storage();
            m_lastUpdate = -1;
        }
        public static VELDETOGift gift()
        {
            return new VELDETOGift()
            {
                m_storage = LGApplication.app().storage()
            };
        }
        public static VELDETOGift lgGift(int gid)
        {
            // Storage lookup comes first, so each id maps to one shared instance once added.
            VELDETOGift g = LGApplication.app().storage().giftFind(gid);
            if (g != null)
                return g;
            g = new VELDETOGift(gid);
            g.m_storage.giftAdd(g);
            return g;
        }
        public bool skipQuery()
        {
            // With m_lastUpdate at 1000, queries are skipped while now() is at most 301000. At -1,
            // skipQuery is true only while now() is at most 299999.
            long cache = 300000;
            long now = LGCommon.now();
            return m_lastUpdate + cache >= now;
        }
        public void setUpdate()
        {
            // Starts the skipQuery window from the current time.
            m_lastUpdate = LGCommon.now();
        }
        public string eventInfoName()
        {
            return "/gift/info/" + m_id;
        }
    }
}
