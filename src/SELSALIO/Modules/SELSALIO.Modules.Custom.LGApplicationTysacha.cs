/*
 * Wraps the base application lifecycle in log lines. onCreate and onStart log progress, call the
 * base, and return false when the base fails. onDestroy and onStop log before and after the base
 * call.
 */
using SELSALIO.Common;

namespace SELSALIO.Modules
{
	public class LGApplicationTysacha : LGApplicationBase
	{
		public LGApplicationTysacha()
		{
		}
		protected override bool onCreate() 
		{
			logMsg("create...");
			if (!base.onCreate()) 
			{
				logMsg("create failed");
				return false;
			}
			logMsg("create ok");
			return true;
		}
		protected override void onDestroy() 
		{
			logMsg("destroy...");
			base.onDestroy();
			logMsg("destroy ok");
		}
		protected override bool onStart() 
		{
			logMsg("start...");
			if (!base.onStart()) 
			{
				logMsg("start failed");
				return false;
			}
			logMsg("start ok");
			return true;
		}
		protected override void onStop() 
		{
			logMsg("stop...");
			base.onStop();
			logMsg("stop ok");
		}
	}
}
