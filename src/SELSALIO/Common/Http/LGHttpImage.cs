/*
 * Fetches an image over HTTP and decodes the body into an LGImage. Requests are plain strings
 * converted with LGCommon.stringToBytes, and the overload without a request string sends a GET.
 * Only a successful response produces an image. Every query overload first sets m_responseImage to
 * null, so responseImage() is null until a new success arrives.
 */
using System;
using SELSALIO.Common.Events;

using BestHTTP;

namespace SELSALIO.Common.Http
{
	public class LGHttpImage : LGHttp
	{
		protected string m_requestStr;
		protected LGImage m_responseImage;

		//base
		public LGHttpImage() : base()
		{
			m_requestStr = null;
			m_responseImage = null;
		}


		protected override void onDestroy()
		{
			// Releases the last decoded image before the base class cancels and cleans the
			// request.
			if(m_responseImage != null) m_responseImage.destroy();

			m_requestStr = null;
			m_responseImage = null;

			base.onDestroy();
		}

		public string requestString()
		{
			return m_requestStr;
		}

		public LGImage responseImage()
		{
			return m_responseImage;
		}


		public void queryImage(string url, string request, Action<LGEvent> cb, Action<LGEvent> cbEvent)
		{
			m_requestStr = request;
			m_responseImage = null;

            // The converted body makes the base query send a POST.
            query(url, LGCommon.stringToBytes(request), cb, cbEvent);
		}

		public void queryImage(string url, string request, Action<LGEvent> cb)
		{
			m_requestStr = request;
			m_responseImage = null;

            query(url, LGCommon.stringToBytes(request), cb);
		}

		public void queryImage(string url, Action<LGEvent> cb)
		{
			m_requestStr = null;
			m_responseImage = null;

			query(url, cb);
		}

		public void queryImage(string url, string request)
		{
			m_requestStr = request;
			m_responseImage = null;

			query(url, LGCommon.stringToBytes(m_requestStr));
		}

		public override void cancel()
		{
			base.cancel();
		}

		public override void clean()
		{
            base.clean();

			m_requestStr = null;
			m_responseImage = null;
		}

		//internal вызовы

		protected override void onRequest(HTTPRequest request)
		{
			base.onRequest(request);
		}

		protected override void onResponseVeryFail()
		{
			base.onResponseVeryFail();
		}

		protected override void onResponseFail(HTTPRequest request, HTTPResponse response)
		{
			base.onResponseFail(request, response);
		}

		protected override void onResponseOk(HTTPRequest request, HTTPResponse response)
		{ 
			base.onResponseOk(request, response);

			m_responseImage = new LGImage();

			// LoadImage resizes the 0x0 RGBA32 texture and fills it from the body bytes.
			UnityEngine.Texture2D image = new UnityEngine.Texture2D(0, 0, UnityEngine.TextureFormat.RGBA32, false);
			UnityEngine.ImageConversion.LoadImage(image, response.Data);

			m_responseImage.imageSet(image);
		}
	}
}
