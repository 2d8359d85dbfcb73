/*
 * An effect object that, when destroyed, first passes itself to the optional onDestroy callback
 * and then destroys its game object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Slot.Match3
{
    public class EVRONIAMatch3Explosion : EVRONIAObject
    {
        public System.Action<MonoBehaviour> onDestroy;

        public void destroy()
        {
            if (onDestroy!=null)
            {
                onDestroy(this);
            }

            GameObject.Destroy(gameObject);
        }
    }
}
