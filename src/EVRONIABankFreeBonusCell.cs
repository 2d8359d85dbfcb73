/*
 * Shows a free bonus cell: its title, the amount divided by 100 without grouping, optional free
 * and ready labels, and a bonus image shown only while the model is available.
 */
using SELSALIO;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankFreeBonusCell : EVRONIABankCell
{
    [SerializeField] protected Image m_bonus;
    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_amount;
    [SerializeField] protected Text m_prefix;
    [SerializeField] protected Text m_free;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        m_name.text = m_model.m_title;
        m_amount.text = (m_model.m_amount / 100).ToString() + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""));

        // Both labels may be unassigned in the prefab, so each is written only when present.
        if (m_free != null) m_free.text = localizable("bank.bankFree", "jjjj");
        if (m_prefix != null) m_prefix.text = localizable("bank.bankReady", "");

        m_bonus.gameObject.SetActive(m_model.m_available);
    }
}
