using System;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

namespace SELSALIO.Common
{
	/// <summary>
	/// A Texture2D with its server identity. fromHttp downloads it (LGHttpImage) and calls back
	/// with an event whose m_data is this image; toHttp uploads it and reports on
	/// eventImageUploaded (the callback is signed there for its own object, which unsigns it),
	/// after which id() and url() hold the server's photo id and file.
	/// The texture is not destroyed with the image: images share textures (imageSet(other.image())).
	/// </summary>
	public class LGImage : LGObject
	{
		public string eventImageUploaded;

		protected Texture2D m_image;
		protected int m_id;
		protected string m_url;
		protected LGHttp m_http;
		protected Action<LGEvent> m_cbDownload;

		public LGImage()
		{
			eventImageUploaded = "/event/image/uploaded/" + uniqueId().ToString();
			m_image = null;
			m_id = 0;
			m_url = "";
			m_http = null;
			m_cbDownload = null;
		}

		public static LGImage imageEmpty()
		{
			LGImage image = new LGImage();
			image.create();
			return image;
		}

		protected override void onDestroy()
		{
			httpRelease();
			m_cbDownload = null;
			m_image = null;

			base.onDestroy();
		}

		public Texture2D image()
		{
			return m_image;
		}

		public void imageSet(Texture2D image)
		{
			m_image = image;
		}

		public int id()
		{
			return m_id;
		}

		public string url()
		{
			return m_url;
		}

		// Quarter turn clockwise into a new texture.
		public bool rotate()
		{
			if (m_image == null)
				return false;

			int w = m_image.width;
			int h = m_image.height;
			Color[] pixels = new Color[w * h];

			// destination (x, y) in an h x w texture comes from source (w - 1 - y, x)
			for (int y = 0; y < w; y++)
			{
				for (int x = 0; x < h; x++)
				{
					pixels[y * h + x] = m_image.GetPixel(w - 1 - y, x);
				}
			}

			Texture2D rotated = new Texture2D(h, w, TextureFormat.ARGB32, false);
			rotated.SetPixels(pixels);
			rotated.Apply();
			m_image = rotated;
			return true;
		}

		// From the application's asset storage.
		public bool fromResource(string name)
		{
			LGApplication app = LGApplication.app();
			Texture2D image = (app != null && app.assets() != null && app.assets().isRun()) ? app.assets().getImage(name) : null;
			if (image == null)
			{
				logWrn("resource image '" + name + "' not found");
				return false;
			}

			m_image = image;
			return true;
		}

		public void fromHttp(string url, Action<LGEvent> cb)
		{
			httpRelease();
			m_cbDownload = cb;

			if (url == null || url.Length == 0)
			{
				onDownload(LGEvent.lgEvent("", LGError.errorUnknown, this, null));
				return;
			}

			LGHttpImage http = new LGHttpImage();
			m_http = http;
			http.queryImage(url, onDownload);
		}

		protected void onDownload(LGEvent e)
		{
			LGHttpImage http = e.m_data as LGHttpImage;
			long error = e.m_error;

			if (error == 0 && http != null && http.responseImage() != null && http.responseImage().image() != null)
				m_image = http.responseImage().image();
			else if (error == 0)
				error = LGError.errorUnknown;

			httpRelease();

			Action<LGEvent> cb = m_cbDownload;
			m_cbDownload = null;
			if (cb != null)
				cb(LGEvent.lgEvent(e.m_name, error, this, this));
		}

		// Posts the texture (PNG when png, else JPG). The answer is XML holding the new photo's
		// id and file, as in the photo lists.
		public void toHttp(string url, Action<LGEvent> cb, bool png)
		{
			httpRelease();

			LGEventManager manager = LGEventManager.manager();
			if (cb != null && manager != null)
				manager.eventSign(cb.Target != null ? cb.Target : this, eventImageUploaded, cb);

			byte[] body = m_image != null ? (png ? m_image.EncodeToPNG() : m_image.EncodeToJPG()) : null;
			if (url == null || url.Length == 0 || body == null || body.Length == 0)
			{
				logErr("upload failed - no image or url");
				eventSend(eventImageUploaded, this, LGError.errorUserPhotoUpload);
				return;
			}

			LGHttpData http = new LGHttpData();
			m_http = http;
			http.headerAdd("Content-Type", png ? "image/png" : "image/jpeg");
			http.query(url, body, onUpload);
		}

		protected void onUpload(LGEvent e)
		{
			LGHttpData http = e.m_data as LGHttpData;
			LGData data = (e.isOk() && http != null) ? http.responseData() : null;
			long error = LGError.errorUserPhotoUpload;

			if (data != null && !data.isName("error") && data.isAttr("id"))
			{
				m_id = data.attrInt("id");
				m_url = data.attrStr("file");
				error = LGError.errorNone;
			}

			logMsg("upload " + (error == 0 ? "ok id " + m_id.ToString() : "failed"));

			httpRelease();
			eventSend(eventImageUploaded, this, error);
		}

		protected void httpRelease()
		{
			if (m_http == null)
				return;

			LGHttp http = m_http;
			m_http = null;
			http.destroy();
		}
	}
}
