/*
 * Notifies the onDestroy listener, passing this line, and then destroys the line's own game
 * object.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;

using SELSALIO.Game.Slots;


namespace SELSALIO.Slot.Match3
{
    public class EVRONIAMatch3Line : EVRONIAObject
    {
        public Action<MonoBehaviour> onDestroy;
        
		public void destroy()
		{
			if (onDestroy != null)
				onDestroy(this);

			GameObject.Destroy(gameObject);
		}
    }
}
