/*
 * Base class for yes/no vote modals. Captions for the header, title, timer and both buttons are
 * cached in fields and pushed to their labels. Subclasses fill the cached captions, usually in
 * onAwake, and override onButtonOk and onButtonCancel. The touch handlers only forward to those
 * hooks. onStart reapplies every cached caption, and the timer acts as cancel.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameVote : EVRONIAGameModal {
        [SerializeField] protected Text buttonOkLabel;
        [SerializeField] protected Text buttonCancelLabel;
        [SerializeField] protected Text headerLabel;
        [SerializeField] protected Text titleLabel;

        /// <summary>
        /// Cached captions, reapplied by onStart, so a caption set earlier is applied again on
        /// start.
        /// </summary>
        protected string m_buttonOkCaption;
        protected string m_buttonCancelCaption;
        protected string m_headerCaption;
        protected string m_titleCaption;
        protected string m_timerCaption;

        public virtual void onCloseTouch() { }

        public void onButtonOkTouch() {
            onButtonOk();
        }

        public virtual void onButtonOk() { }

        public void onButtonCancelTouch() {
            onButtonCancel();
        }

        public virtual void onButtonCancel() { }

        public void setButtonOkCaption(string caption) {
            m_buttonOkCaption = caption;
            // Unity's bool test skips an unassigned or destroyed label, but the caption is still
            // kept.
            if (buttonOkLabel) {
                buttonOkLabel.text = m_buttonOkCaption;
            }
        }
        
        public void setButtonCancelCaption(string caption) {
            m_buttonCancelCaption = caption;
            if (buttonCancelLabel) {
                buttonCancelLabel.text = m_buttonCancelCaption;
            }
        }

        public void setTimerCaption(string caption) {
            m_timerCaption = caption;
            if (timerLabel) {
                timerLabel.text = m_timerCaption;
            }
        }

        public void setTitleCaption(string caption) {
            m_titleCaption = caption;
            if (titleLabel) {
                titleLabel.text = caption;
            }
        }

        public void setHeaderCaption(string caption) {
            m_headerCaption = caption;
            if (headerLabel) {
                headerLabel.text = caption;
            }
        }

        protected override void onStart() {
            base.onStart();
            setHeaderCaption(m_headerCaption);
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }

		/// <summary>
		/// Letting the timer run out counts as cancel.
		/// </summary>
		protected override void onTimer() {
			onButtonCancel();
		}


    }
}
