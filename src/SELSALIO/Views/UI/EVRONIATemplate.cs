/*
 * Unity component holding a single public context string for other code.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;

namespace SELSALIO.Views.UI
{
	public class EVRONIATemplate : MonoBehaviour
	{
		public string context;
	}
}
