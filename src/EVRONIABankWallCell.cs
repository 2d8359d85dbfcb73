/*
 * Shows a bonus cell with a wait or bonus image chosen by availability, a ready prefix, and the
 * amount divided by 100 in grouped form.
 */
using SELSALIO;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankWallCell : EVRONIABankCell
{
    [SerializeField] protected Image m_bonus;
    [SerializeField] protected Image m_wait;
    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_amount;
    [SerializeField] protected Text m_prefix;
    [SerializeField] protected Image m_amountImg;
    [SerializeField] protected Image m_amountIcon;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        m_name.text = m_model.m_title;
        m_wait.gameObject.SetActive(!m_model.m_available);
        m_bonus.gameObject.SetActive(m_model.m_available);
        m_prefix.text = localizable("bank.bankReady", "");

        // Under 1000000 the four-digit format is enough, e.g. 250000 gives "2 500"; larger amounts
        // use the wider one.
        m_amount.text = m_model.m_amount < 1000000
           ? (m_model.m_amount / 100).ToString("# ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""))
           : (m_model.m_amount / 100).ToString("## ### ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints", ""));

        // All three amount visuals hide together when the amount is zero or less.
        m_amount.gameObject.SetActive(m_model.m_amount > 0);
        m_amountImg.gameObject.SetActive(m_model.m_amount > 0);
        m_amountIcon.gameObject.SetActive(m_model.m_amount > 0);
    }
}
