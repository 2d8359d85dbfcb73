/*
 * Holds one frame of socket bytes in m_data, copied from a caller buffer with an optional trailing
 * zero byte; m_data stays null until a load succeeds, which is what complete reports.
 */
using UnityEngine;

namespace SELSALIO.Common.Sockets
{
    public class LGSocketData
    {
        public byte[] m_data;
        public object m_object;

        public LGSocketData()
        {
            m_data = null;
        }

        /// <summary>
        /// Copies the first length bytes; with end set, one extra zero byte follows, e.g. length 3
        /// gives a 4-byte array ending in 0. Fails on null data or a length below 1.
        /// </summary>
        public virtual bool load(byte[] data, int length, bool end)
        {
            if (length < 1 || data == null) { return false; }

            int len;
            if (end) { len = length + 1; }
            else { len = length; }

            m_data = new byte[len];
            for (int i = 0; i < length; i++)
            {
                m_data[i] = data[i];
            }
            if (end) { m_data[length] = 0; }

            return m_data != null;
        }

        /// <summary>
        /// Always appends the zero byte, so an empty array yields a single zero byte.
        /// </summary>
        public virtual bool loadBytes(byte[] data)
        {
            if (data == null) { return false; }

            int len = data.Length + 1;
            m_data = new byte[len];
            for (int i = 0; i < data.Length; i++)
            {
                m_data[i] = data[i];
            }
            m_data[data.Length] = 0;

            return m_data != null;
        }

        public virtual bool complete()
        {
            return m_data != null;
        }
    }
}
