using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Modal;

namespace SELSALIO.Common.Modal {
    public class EVRONIAGameChat : SELSALIO.Modules.Modal.EVRONIAModal {
        /// <summary>
        /// The hardware back button closes the chat window the same way the close button does.
        /// </summary>
        public override void onHardBackButtonPress()
        {
            onCloseTouch();
        }

        public void onCloseTouch()
        {
            // The modal is found by this GameObject's name, so the name has to match what the
            // modal manager registered.
            LGApplication.app().modalmanager().modalHide(gameObject.name);
        }
    }
}
