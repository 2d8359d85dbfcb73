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
            // The modal manager finds a modal by its class name.
            LGApplication.app().modalmanager().modalHide(className());
        }
    }
}
