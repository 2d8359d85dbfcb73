/*
 * Shows a pass-only dialog: its single button, or the timer running out, calls pass on the place
 * in m_data and closes the dialog. update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Tysacha.Place;

namespace SELSALIO.Game.Tysacha.Modal
{
    public class EVRONIATysachaPass : EVRONIAGameModal
    {
        public Text m_title;
        public Text m_message;
        public Button m_buttonPass;
        public Text m_buttonPassLabel;

        protected override void onAwake()
        {
            base.onAwake();

            m_title.text = localizable("tysacha.game.pass_title");
            m_message.text = localizable("tysacha.game.pass_message");
            m_buttonPassLabel.text = localizable("tysacha.game.pass_pass");
        }

        public void onButtonPassTouch()
        {
            VELDETOTysachaPlaceMy place = m_data as VELDETOTysachaPlaceMy;
            place.pass(0.01f, true);
            hideModal();
        }

        /// <summary>
        /// A timeout counts the same as pressing pass.
        /// </summary>
        protected override void onTimer()
        {
            onButtonPassTouch();
        }

        public void update()
        {
        }
    }
}
