/*
 * Shows a bonus cell whose visuals depend only on the amount, not on availability, and whose
 * prefix always reads as ready.
 */
using SELSALIO;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankRateCell : EVRONIABankCell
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

        // Below 1000000 the shown value has at most four digits, e.g. 250000 prints "2 500".
        m_amount.text = m_model.m_amount < 1000000
            ? (m_model.m_amount / 100).ToString("# ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""))
            : (m_model.m_amount / 100).ToString("## ### ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""));

        m_amount.gameObject.SetActive(m_model.m_amount > 0);
        m_amountIcon.gameObject.SetActive(m_model.m_amount > 0);
        // Wait shows only at exactly zero and bonus only above zero, so a negative amount shows
        // neither.
        m_wait.gameObject.SetActive(m_model.m_amount == 0);
        m_bonus.gameObject.SetActive(m_model.m_amount > 0);

        m_prefix.text = localizable("bank.bankReady", "");
    }
}
