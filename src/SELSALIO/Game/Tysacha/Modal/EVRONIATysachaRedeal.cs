/*
 * Offers the local player a redeal or a continue. Both buttons call peresdat on the place in
 * m_data and differ only in the first flag, true for redeal and false for continue, then close the
 * dialog. When the timer runs out the dialog continues, as the continue button does.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Tysacha.Place;

namespace SELSALIO.Game.Tysacha.Modal
{
    public class EVRONIATysachaRedeal : EVRONIAGameModal
    {
        public Text m_title;
        public Text m_message;

        public Button m_buttonRedeal;
        public Text m_buttonRedealLabel;

        public Button m_buttonContinue;
        public Text m_buttonContinueLabel;

        protected override void onAwake()
        {
            base.onAwake();

            m_title.text = localizable("tysacha.game.redeal_title");
            m_message.text = localizable("tysacha.game.redeal_message");
            m_buttonRedealLabel.text = localizable("tysacha.game.redeal_redeal");
            m_buttonContinueLabel.text = localizable("tysacha.game.redeal_continue");
        }

        public void onPeresdatTouch()
        {
            VELDETOTysachaPlaceMy place = m_data as VELDETOTysachaPlaceMy;
            // The second and third flags are the same for both choices.
            place.peresdat(0.01f, true, true);
            hideModal();
        }

        public void onProdolzitTouch()
        {
            VELDETOTysachaPlaceMy place = m_data as VELDETOTysachaPlaceMy;
            place.peresdat(0.01f, false, true);
            hideModal();
        }

        /// <summary>
        /// A timeout takes the continue path, calling peresdat with false.
        /// </summary>
        protected override void onTimer()
        {
            onProdolzitTouch();
        }

        public void update()
        {
        }
    }
}
