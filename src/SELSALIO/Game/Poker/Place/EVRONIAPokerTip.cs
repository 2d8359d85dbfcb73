/*
 * Shows a short text tip as a popup. tipShow tints the background with the theme's dim colour if
 * an Image is present, sets the text, shows the object and brings it to the front. It then starts
 * an alpha fade, with onTipShowEnd assigned as the fade's end callback. tipHide and onTipShowEnd
 * both reset the alpha and hide the object.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Poker.Place {
    public class EVRONIAPokerTip : EVRONIAGameObject {
        [SerializeField]
        public Text m_text;

        protected override void onCreate() {
            base.onCreate();
        }

        void OnEnable() {
        }

        public void tipHide(MonoBehaviour oo = null) {
            alphaTo(1, 0, 0);
            this.gameObject.SetActive(false);
        }

        public void tipShow(string text, float duration = 3) {
            Image my = this.GetComponent<Image>();
            if(my != null) {
                Color col = VELDETOPokerColor.themeColorDim();
                my.color = col;
            }

            m_text.text = text;
            this.gameObject.SetActive(true);
            // The callback is assigned before alphaTo starts the fade.
            onAlphaEnd = onTipShowEnd;
            alphaTo(0, 1.2f, duration);
            this.bringToFront();

        }
        public void onTipShowEnd(MonoBehaviour oo = null) {
            alphaTo(1, 0f, 0);
            this.gameObject.SetActive(false);
        }

    }
}
