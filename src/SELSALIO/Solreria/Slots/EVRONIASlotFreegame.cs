/*
 * Shows the free-spin panel, filling its text fields from the slot's VELDETOSlotModel as free-spin
 * events arrive. The first free spin shows the panel with counter 1, the total and the multiplier.
 * Later results show the played count, the total and the multiplier, and the passive animation
 * event copies the accumulated free-round win while the panel is visible. The feature-win popup
 * event hides the panel. The four subscriptions made in onCreate are removed in onRetire before
 * base.onRetire runs.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotFreegame : EVRONIAObject
    { 
        [SerializeField] protected LGWSlot m_slot;
        protected VELDETOSlotModel m_model;
        [SerializeField] protected Text m_txtFreespinCurrent;
        [SerializeField] protected Text m_txtFreespinAll;
        [SerializeField] protected Text m_txtMulti;
        [SerializeField] protected Text m_txtWin;

        protected override void onCreate()
        {
            base.onCreate();
            // A slot assigned in the inspector takes precedence; otherwise the nearest LGWSlot
            // parent is used. The model is read once here, so later handlers use that same model.
            if( m_slot == null) m_slot = GetComponentInParent<LGWSlot>();
            m_model = m_slot.m_modelSlot;
            m_txtFreespinCurrent.text = "";
            m_txtFreespinAll.text     = "";
            m_txtMulti.text           = "";
            m_txtWin.text             = "";

            eventSign("/event/slot/freespin/first",   onFreespinFirst);
            eventSign("/event/slot/freespin/result",  onFreespinResult);
            eventSign("/event/slot/anim/passive",     onAnimPassive);
            eventSign("/event/slot/popup/feature/win", onPopupFreespinsResult);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/freespin/first",   onFreespinFirst);
            eventUnsign("/event/slot/freespin/result",  onFreespinResult);
            eventUnsign("/event/slot/anim/passive",     onAnimPassive);
            eventUnsign("/event/slot/popup/feature/win", onPopupFreespinsResult);
            base.onRetire();
        }

        protected void onFreespinFirst(LGEvent e)
        {
            Debug.LogWarning("onFreespinFirst");
            show();
            m_txtFreespinCurrent.text = "1";
            m_txtFreespinAll.text     = m_model.freeroundAll().ToString(); 
            m_txtMulti.text           = m_model.multiplicator().ToString();
        }

        protected void onFreespinResult(LGEvent e)
        {
            // When the model reports the first free spin, this handler leaves the display to
            // onFreespinFirst.
            if( m_model.isActionFirstFreespin() ) return;
            show();
            // When the model reports bet-after-round, the current count is copied from the total
            // text, for example 10 of 10, and the other fields are left as they are.
            if( m_model.isActionBetAfterRound() )
            {
                m_txtFreespinCurrent.text = m_txtFreespinAll.text;
                return;
            }

            // Example: 10 rounds in all with 3 left shows 7 as the current count.
            m_txtFreespinCurrent.text = (m_model.freeroundAll() - m_model.freeround()).ToString();    // set number of freeround freespin
            m_txtFreespinAll.text     = m_model.freeroundAll().ToString();                            // max number freeround in freespins
            m_txtMulti.text           = m_model.multiplicator().ToString();                           // current multiplicator
        }

        protected void onAnimPassive(LGEvent e)
        {
            if( isShow()) m_txtWin.text = VELDETOSlotUtil.points(m_model.freeroundWin(), true);
        }

        protected void onPopupFreespinsResult(LGEvent e)
        {
            hidePopup();
        }

        public void hidePopup()
        {
            if( isRetire()) return;
            if( isShow())
            {
                hide();
                // CancelInvoke also drops any pending Invoke calls on this component.
                CancelInvoke();
            }
        }



    } // EVRONIASlotFreegame
}
