/*
 * Shows a daily free bonus with a row of step indicators and an optional countdown. setModel draws
 * the strip from m_current and m_total. When next_buy is positive, it loads that value into m_time
 * and schedules a per-model event. onTimer decrements m_time on each event and updates the prefix;
 * at zero it marks the model available and shows the amount icon.
 */
using System.Collections.Generic;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankFreeDailyCell : EVRONIABankCell
{
    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_amount;
    [SerializeField] protected Text m_prefix;

    [SerializeField] protected List<Image> m_progressBacks;
    [SerializeField] protected List<Text> m_progressTexts;
    [SerializeField] protected List<Image> m_progressSteps;
    [SerializeField] protected List<Image> m_progressCurrents;

    [SerializeField] protected Image m_amountIcon;

    protected long m_time;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        m_name.text = m_model.m_title;

        m_amount.text = (m_model.m_amount / 100).ToString("## ### ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""));

        m_amountIcon.gameObject.SetActive(false);

        // Each list must hold at least m_total entries. With m_current 2 and m_total 5, steps 0
        // and 1 are filled, step 2 is marked current and backs show for 2 to 4. Labels use 1-based
        // keys into m_steps.
        for (int i = 0; i < m_model.m_total; ++i)
        {
            m_progressBacks[i].enabled = i >= m_model.m_current;
            m_progressSteps[i].enabled = i < m_model.m_current;
            m_progressCurrents[i].enabled = i == m_model.m_current;
            m_progressTexts[i].text = m_model.m_steps.ContainsKey(i + 1) ? m_model.m_steps[i + 1] : "";
        }

        if (m_model.m_info.attrInt("next_buy") > 0)
        {
            m_time = LGCommon.stringToLong(m_model.m_info.attrStr("next_buy"));

            if (m_prefix != null)
            {
                m_prefix.text = localizable("bank.bankTimeLeft", "jjjj") +
                    " " + (m_time / 3600).ToString("00") + ":" +
                    ((m_time % 3600) / 60).ToString("00") + ":" +
                    (m_time % 60).ToString("00");
            }

            eventSign("EVRONIABankBuyCellUpdate" + m_model.m_id.ToString(), onTimer);
            eventSchedule("EVRONIABankBuyCellUpdate" + m_model.m_id.ToString(), 0, 1000, 1000, this);
        }
        else
        {
            // No countdown applies, so the icon and the ready prefix show at once.
            m_amountIcon.gameObject.SetActive(true);

            if (m_prefix != null) m_prefix.text = localizable("bank.bankReady", "");
        }
    }

    private void onTimer(LGEvent e)
    {
        // The decrement comes before the check, so a countdown of 1 turns ready on the first
        // event.
        m_time--;

        if (m_time > 0)
        {
            m_amountIcon.gameObject.SetActive(false);
            model().m_available = false;

            if (m_prefix != null)
            {
                m_prefix.text = localizable("bank.bankTimeLeft", "jjjj") +
                    " " + (m_time / 3600).ToString("00") + ":" +
                    ((m_time % 3600) / 60).ToString("00") + ":" +
                    (m_time % 60).ToString("00");
            }
        }
        else
        {
            m_amountIcon.gameObject.SetActive(true);
            if (m_prefix != null) m_prefix.text = localizable("bank.bankReady", "jjjj");

            model().m_available = true;

            stop();
        }
    }
}
