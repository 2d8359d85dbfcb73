/*
 * Notifies the onDestroy callback, if one is set, with this object, then destroys its own
 * GameObject.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;


namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3Line : EVRONIAObject
    {
        public System.Action<MonoBehaviour> onDestroy;
        public void destroy()
        {
            if (onDestroy!=null) onDestroy(this);
            Object.Destroy(gameObject);
        }
    }
}
