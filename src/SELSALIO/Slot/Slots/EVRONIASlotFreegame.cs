/*
 * Shows the free-spin panel with the current round, the total rounds, the multiplier and the
 * running free-round win, all read from the slot model when slot events arrive. The panel appears
 * on the first free spin and updates after each later free-spin result. It refreshes the win text
 * only while visible, and it hides when the feature-win popup event fires.
 */
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using UnityEngine.UI;
using UnityEngine;

namespace SELSALIO.Slot.Slots
{
    /** EVRONIASlotFreegame
     */
    public class EVRONIASlotFreegame : EVRONIAObject
    {
        // member
        [SerializeField]
        protected LGWSlot m_slot;
        protected VELDETOSlotModel m_model;

        [SerializeField]
        protected Text m_txtFreespinCurrent;
        [SerializeField]
        protected Text m_txtFreespinAll;
        [SerializeField]
        protected Text m_txtMulti;
        [SerializeField]
        protected Text m_txtWin;

        // scene
        protected override void onCreate()
        {
            base.onCreate();

            // member
            if(m_slot == null)
            {
                m_slot = GetComponentInParent<LGWSlot>();
            }
            m_model = m_slot.m_modelSlot;

            // view
            m_txtFreespinCurrent.text = "";
            m_txtFreespinAll.text = "";
            m_txtMulti.text = "";
            m_txtWin.text = "";

            // evnet
            eventSign("/event/slot/freespin/first", onFreespinFirst);
            eventSign("/event/slot/freespin/result", onFreespinResult);
            eventSign("/event/slot/anim/passive", onAnimPassive);
            eventSign("/event/slot/popup/feature/win", onPopupFreespinsResult);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/freespin/first", onFreespinFirst);
            eventUnsign("/event/slot/freespin/result", onFreespinResult);
            eventUnsign("/event/slot/anim/passive", onAnimPassive);
            eventUnsign("/event/slot/popup/feature/win", onPopupFreespinsResult);
            base.onRetire();
        }

        protected void onFreespinFirst(LGEvent e)
        {
            Debug.LogWarning("onFreespinFirst");
            show();
            // The first round is shown as 1 directly, before any result arrives.
            m_txtFreespinCurrent.text = 1 + "";
            m_txtFreespinAll.text = m_model.freeroundAll() + "";
            m_txtMulti.text = m_model.multiplicator() + "";
        }

        protected void onFreespinResult(LGEvent e)
        {
            // Skips the first round, which onFreespinFirst has already shown.
            if(!m_model.isActionFirstRound())
            {
                show();
                if(m_model.isActionBetAfterRound())
                {
                    // When the model reports a bet-after round, the current counter is copied from
                    // the total text and the multiplier is left unchanged.
                    m_txtFreespinCurrent.text = m_txtFreespinAll.text;
                }
                else
                {
                    // The current round is freeroundAll() minus freeround(); with 10 and 7 it
                    // shows 3.
                    m_txtFreespinCurrent.text = m_model.freeroundAll() - m_model.freeround() + "";
                    m_txtFreespinAll.text = m_model.freeroundAll() + "";
                    m_txtMulti.text = m_model.multiplicator() + "";
                }
            }
        }

        protected void onAnimPassive(LGEvent e)
        {
            if(isShow())
            {
                m_txtWin.text = VELDETOSlotUtil.points(m_model.freeroundWin());
            }
        }

        protected void onPopupFreespinsResult(LGEvent e)
        {
            hidePopup();
        }

        /// <summary>
        /// Does nothing once retired. Otherwise, if the panel is showing, it hides it and
        /// CancelInvoke drops any Invoke calls pending on this component.
        /// </summary>
        public void hidePopup()
        {
            if(isRetire())
            {
                return;
            }

            if(isShow())
            {
                hide();
                CancelInvoke();
            }
        }
    }
}
