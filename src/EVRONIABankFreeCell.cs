/*
 * Drives a free bonus cell whose state depends on the session balance and a cooldown. setModel
 * renders the amount and picks one of three states. A balance at or above the model's min_balance
 * shows that threshold, a positive next_buy starts a per-second countdown held in m_time, and
 * otherwise the bonus shows as ready. onTick decrements m_time and hands off to onTimer, which
 * applies the same rules again, writes m_available back to the model and refreshes the wait and
 * bonus images.
 */
using System;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankFreeCell : EVRONIABankCell
{
    [SerializeField] protected Image m_bonus;
    [SerializeField] protected Image m_wait;

    [SerializeField] protected Image m_bonus1;
    [SerializeField] protected Image m_wait1;

    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_expire;
    [SerializeField] protected Text m_prefix;
    [SerializeField] protected Text m_expirePrefix;

    [SerializeField] protected Text m_amount;
    [SerializeField] protected Text m_free;

    [SerializeField] protected Image m_amountIcon;

    protected long m_time;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        // Subscribing to balance updates re-runs the balance check and display (onTimer) even when
        // no countdown is scheduled; only the scheduled tick (onTick) counts m_time down.
        eventSign("/event/session/balance/update", onTimer);

        m_name.text = m_model.m_title;

        // Amounts under 1000000 print without grouping, e.g. 250000 gives "2500". Larger ones are
        // grouped, e.g. 1500000 gives "15 000".
        m_amount.text = m_model.m_amount < 1000000
            ? (m_model.m_amount / 100).ToString("###0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""))
            : (m_model.m_amount / 100).ToString("## ### ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""));

        // Hidden by default; only the ready states turn it back on.
        m_amountIcon.gameObject.SetActive(false);

        // A product id containing "day" uses the first wait and bonus pair and hides the second,
        // otherwise the reverse, so only one pair is visible.
        if (m_model.m_productId.Contains("day"))
        {
            m_wait.gameObject.SetActive(!m_model.m_available);
            m_bonus.gameObject.SetActive(m_model.m_available);

            m_wait1.gameObject.SetActive(false);
            m_bonus1.gameObject.SetActive(false);
        }
        else
        {
            m_wait1.gameObject.SetActive(!m_model.m_available);
            m_bonus1.gameObject.SetActive(m_model.m_available);

            m_wait.gameObject.SetActive(false);
            m_bonus.gameObject.SetActive(false);
        }

        if (m_free != null) m_free.text = localizable("bank.bankFree", "jjjj");

        // min_balance is compared in the same raw units as the session balance, then divided by
        // 100 for display, so 50000 shows "500.00".
        if (m_model.m_info.attrInt("min_balance") <= LGApplication.app().session().balance())
        {
            
            if (m_expire != null)
            {
                m_expire.text = (m_model.m_info.attrInt("min_balance") / 100).ToString() + ".00";
            }
            if (m_prefix != null)
            {
                m_prefix.text = localizable("bank.bankHighBalance", "jjjj");
            }
            if (m_expirePrefix != null)
            {
                m_expirePrefix.text = localizable("bank.bankHighBalance", "jjjj") + 
                    " " + (m_model.m_info.attrInt("min_balance") / 100).ToString();
            }
        }
        else
        {
            if (m_model.m_info.attrInt("next_buy") > 0)
            {
                // The countdown is read as a long from the attribute's string form and treated as
                // seconds by the hh:mm:ss formatting.
                m_time = LGCommon.stringToLong(m_model.m_info.attrStr("next_buy"));

                if (m_expire != null)
                {
                    // Hours are not wrapped at 24: 3725 gives "01:02:05" and 90000 gives
                    // "25:00:00".
                    m_expire.text =
                        (m_time / 3600).ToString("00") + ":" +
                        ((m_time % 3600) / 60).ToString("00") + ":" +
                        (m_time % 60).ToString("00");
                }
                if (m_prefix != null)
                {
                    m_prefix.text = localizable("bank.bankTimeLeft", "jjjj");
                }

                if (m_expirePrefix != null)
                {
                    m_expirePrefix.text = localizable("bank.bankTimeLeft", "jjjj") + " " +
                    (m_time / 3600).ToString("00") + ":" +
                    ((m_time % 3600) / 60).ToString("00") + ":" +
                    (m_time % 60).ToString("00");
                }

                // The event name carries the model id so each cell's countdown has its own
                // channel, and the handler is attached before the repeating schedule is set.
                eventSign("EVRONIABankBuyCellUpdate" + m_model.m_id.ToString(), onTick);
                eventSchedule("EVRONIABankBuyCellUpdate" + m_model.m_id.ToString(), 0, 1000, 1000, this);
            }
            else
            {
                // Neither the balance limit nor a cooldown applies, so the bonus is presented as
                // ready at once.
                m_amountIcon.gameObject.SetActive(true);

                if (m_prefix != null) m_prefix.text = localizable("bank.bankReady", "jjjj");
                if (m_expire != null) m_expire.text = "";
                if (m_expirePrefix != null) m_expirePrefix.text = localizable("bank.bankReady", "");
            }
        }
        
    }

    /// <summary>
    /// Only the scheduled tick decrements, so the first tick after a next_buy of N displays N-1.
    /// </summary>
    private void onTick(LGEvent e)
    {
        m_time--;
        onTimer(e);
    }

    /// <summary>
    /// Checks run in priority order. The balance limit wins over any remaining cooldown, then a
    /// positive m_time keeps counting, and only otherwise is the bonus marked available.
    /// </summary>
    private void onTimer(LGEvent e)
    {
        if (model().m_info.attrInt("min_balance") <= LGApplication.app().session().balance())
        {
            model().m_available = false;

            if (m_expire != null)
            {
                m_expire.text = (model().m_info.attrInt("min_balance") / 100).ToString() + ".00";
            }
            if (m_prefix != null)
            {
                m_prefix.text = localizable("bank.bankHighBalance", "jjjj");
            }
            if (m_expirePrefix != null)
            {
                m_expirePrefix.text = localizable("bank.bankHighBalance", "jjjj") +
                    " " + (m_model.m_info.attrInt("min_balance") / 100).ToString();
            }
            m_amountIcon.gameObject.SetActive(false);
            stop();
        }
        else if (m_time > 0)
        {
            model().m_available = false;

            if (m_expire != null)
            {
                m_expire.text =
                    (m_time / 3600).ToString("00") + ":" +
                    ((m_time % 3600) / 60).ToString("00") + ":" +
                    (m_time % 60).ToString("00");
            }
            if (m_expirePrefix != null)
            {
                m_expirePrefix.text = localizable("bank.bankTimeLeft", "jjjj") +
                    " " + (m_time / 3600).ToString("00") + ":" +
                    ((m_time % 3600) / 60).ToString("00") + ":" +
                    (m_time % 60).ToString("00");
            }
            m_amountIcon.gameObject.SetActive(false);
        }
        else
        {
            // Reached when m_time hits 0, or on a balance update in a cell that never started a
            // countdown, since m_time is then still at its default 0.
            if (m_prefix != null) m_prefix.text = localizable("bank.bankReady", "jjjj");
            if (m_expire != null) m_expire.text = "";

            m_amountIcon.gameObject.SetActive(true);

            model().m_available = true;

            stop();
        }

        // The images are refreshed from the m_available value written just above.
        if (m_model.m_productId.Contains("day"))
        {
            m_wait.gameObject.SetActive(!m_model.m_available);
            m_bonus.gameObject.SetActive(m_model.m_available);

            m_wait1.gameObject.SetActive(false);
            m_bonus1.gameObject.SetActive(false);
        }
        else
        {
            m_wait1.gameObject.SetActive(!m_model.m_available);
            m_bonus1.gameObject.SetActive(m_model.m_available);

            m_wait.gameObject.SetActive(false);
            m_bonus.gameObject.SetActive(false);
        }
       
    }
}
