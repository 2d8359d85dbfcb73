/*
 * Shows a video bonus cell: the title, the amount divided by 100, a wait or bonus image by
 * availability, and a prefix chosen from two localized keys by availability.
 */
using SELSALIO;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankFreeVideoCell : EVRONIABankCell
{
    [SerializeField] protected Image m_bonus;
    [SerializeField] protected Image m_wait;
    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_amount;
    [SerializeField] protected Text m_prefix;
    [SerializeField] protected Image m_amountIcon;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        m_name.text = m_model.m_title;

        m_amount.text = (m_model.m_amount / 100).ToString() + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""));

        // An amount of zero or less hides both the amount text and its icon.
        m_amount.gameObject.SetActive(m_model.m_amount > 0);
        m_amountIcon.gameObject.SetActive(m_model.m_amount > 0);
        // The wait and bonus images are complementary, so exactly one is shown.
        m_wait.gameObject.SetActive(!m_model.m_available);
        m_bonus.gameObject.SetActive(m_model.m_available);

        m_prefix.text = m_model.m_available ? localizable("bank.bankVideo", "") : localizable("bank.bankNoVideos", "");
    }

}
