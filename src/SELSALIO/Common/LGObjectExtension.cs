namespace SELSALIO.Common
{
	/// <summary>
	/// Null test for Unity objects that also treats a destroyed object as null.
	/// </summary>
	public static class LGObjectExtension
	{
		public static bool IsNotNull(this UnityEngine.Object o)
		{
			return o != null;
		}
	}
}
