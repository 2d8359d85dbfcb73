namespace SELSALIO.Common
{
	/// <summary>
	/// Target of `using Debug = SELSALIO.Common.LGDebug;`: the project's Debug, forwarding to
	/// Unity's log.
	/// </summary>
	public static class LGDebug
	{
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void LogWarning(object message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}
