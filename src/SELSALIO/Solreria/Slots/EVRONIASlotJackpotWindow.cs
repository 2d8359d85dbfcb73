/*
 * Pops up a jackpot window. showJackpot shows the title and the value in points, then schedules
 * hideWindow after time seconds, 6 by default. hideWindow hides the window and cancels pending
 * invokes, and it does nothing once the object is retired.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;


namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotJackpotWindow : EVRONIAObject
    {
        [SerializeField] protected Text m_txtTitle;
        [SerializeField] protected Text m_txtValue;

        protected override void onCreate()
        {
            base.onCreate();
        }

        public void showJackpot(long value, string title = "Jackpot", float time = 6f)
        {
            show();
            // Integer division drops the last two digits, so 123456 is shown as the points for
            // 1234.
            m_txtValue.text = VELDETOSlotUtil.points(value/100, false);
            m_txtTitle.text = title;

            Invoke("hideWindow", time);
        }

        public void hideWindow()
        {
            if( isRetire()) return;
            if( isShow())
            {
                hide();
                CancelInvoke();
            }
        }

    } // EVRONIASlotJackpotWindow
}
