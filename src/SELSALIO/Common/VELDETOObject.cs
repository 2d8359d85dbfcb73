/*
 * Keeps identity as an int id, a string key and a string index. Setting any one of them rewrites
 * the index and calls onIndexChange, and setting the index also parses it into the id. For
 * example, m_id = 7 gives index "7", while m_key = "a" gives index "a" and keeps the id.
 */
using System;

//
// VELDETOObject - base Object for memory storage
//
namespace SELSALIO.Common {
    public class VELDETOObject: LGObject {
        protected int _m_id;

        protected String _m_key;
        protected String _m_index;

        public int m_id {
            get {
                return _m_id;
            }
            set {
                _m_id = value;
                _m_index = _m_id.ToString();
                onIndexChange();
            }
        }
        public String m_key {
            get {
                return _m_key;
            }
            set {
                _m_key = value;
                _m_index = _m_key;
                onIndexChange();
            }
        }

        public String m_index {
            get {
                return _m_index;
            }
            set {
                _m_id = Common.LGCommon.stringToInt(value);
                _m_index = value;
                onIndexChange();
            }
        }

        public VELDETOObject() {
            m_id = 0;
            m_key = "";
        }

        /// <summary>
        /// Sets the key before the id, so the index ends up as the id's digits.
        /// </summary>
        public VELDETOObject(int id) {
            m_key = "";
            m_id = id;
        }
        public VELDETOObject(String key) {
            m_id = 0;
            m_key = key;
        }

        protected virtual void onIndexChange() {
        }

    }

}
