/*
 * Sends a session pack as an HTTP request and reports the reply back on the pack's own request
 * object. queryPack turns the pack into headers and a body, replaces the headers, and hands the
 * body to the base query. Each response handler writes an error code, and on success the parsed
 * message, onto the pack's request. It then fires the callback once with eventAnswReceive. The
 * pack, the error code and the callback are state shared between the query and these handlers.
 */
using System;
using System.Collections;
using BestHTTP;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

using Debug = SELSALIO.Common.LGDebug;//替代debug

namespace SELSALIO.Modules.Session
{
    public class LGHttpPack : LGHttp
    {
        /// <summary>
        /// Set by queryPack and read by every response handler; clean sets it back to null.
        /// </summary>
        protected LGSessionPack m_pack;

        public LGHttpPack() : base()
        {
            m_pack = null;
        }

        // query =========================================
        public LGSessionPack pack()
        {
            return m_pack;
        }

        public void queryPack(string url, LGSessionPack pack, Action<LGEvent> cb)
        {
            // Http
            m_pack = pack;
            Hashtable header = null;
            byte[] body = null;
            // If the pack cannot produce a header and body, nothing is sent and cb is never
            // invoked.
            if (!pack.toHttp(out header, out body))
            {
                return;
            }

            // Clearing first keeps headers from an earlier query on this object from carrying
            // over.
            headerClear();
            headerAdd(header);//插入结构头

            query(url, body, cb);
        }

        // state ================================================
        public override void cancel()
        {
            base.cancel();
        }

        public override void clean()
        {
            base.clean();
            m_pack = null;
        }

        // http ======================================
        protected override void onRequest(HTTPRequest request)
        {
            base.onRequest(request);
        }

        protected override void onResponseVeryFail()
        {
            base.onResponseVeryFail();

            // m_error is copied onto the request so the event and the request report the same
            // code.
            m_pack.request().error(m_error);

            if (m_cb != null)
            {
                m_cb(LGEvent.lgEvent(eventAnswReceive, m_pack.request().error(), this, m_pack.request()));
                // Clearing the callback stops a later handler on this object from calling it a
                // second time.
                m_cb = null;
            }
        }

        protected override void onResponseFail(HTTPRequest request, HTTPResponse response)
        {
            base.onResponseFail(request, response);

            m_pack.request().error(m_error);

            if (m_cb != null)
            {
                m_cb(LGEvent.lgEvent(eventAnswReceive, m_pack.request().error(), this, m_pack.request()));
                m_cb = null;
            }
        }

        protected override void onResponseOk(HTTPRequest request, HTTPResponse response)
        {
            base.onResponseOk(request, response);

            // data
            LGData data = LGData.lgDataFromString(LGCommon.bytesToString(m_response));

            // A body that does not parse counts as error 1; a parsed message gives its own error
            // code, or 0 when it is not an error.
            if (data == null)
            {
                m_error = 1;
            }
            else
            {
                m_error = data.isError() ? data.error() : 0;
            }

            m_pack.request().error(m_error);
            // The parsed data is stored even when it is null, so the callback can read it from the
            // request.
            m_pack.request().msgSet(data);

            if (m_cb != null)
            {
                m_cb(LGEvent.lgEvent(eventAnswReceive, m_pack.request().error(), this, m_pack.request()));
                m_cb = null;
            }
        }
    }
}
