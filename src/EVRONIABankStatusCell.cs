/*
 * Fills a status offer cell with title, price, currency, period in days, formatted daily points
 * and a sprite chosen by status.
 */
using SELSALIO;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankStatusCell : EVRONIABankCell
{
    [SerializeField] protected Image m_hi;
    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_price;
    [SerializeField] protected Text m_currency;
    [SerializeField] protected Text m_period;
    [SerializeField] protected Text m_amount;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        m_name.text = m_model.m_title;
        m_price.text = (int)m_model.m_price - m_model.m_price == 0
           ? ((int)m_model.m_price).ToString("#######0")
           : m_model.m_price.ToString("#######0.00");
        m_currency.text = m_model.m_currency;
        m_period.text = m_model.m_amountStatusPeriod.ToString() + localizable("bank.bankDays");
        // Points are not divided by 100, and the format widens past 999 and past 999999, e.g. 1500
        // gives "1 500". The suffix depends on whether an icon stands for points.
        m_amount.text = m_model.m_amountStatusPoints.ToString(m_model.m_amountStatusPoints > 999999 ? "## ### ##0" : m_model.m_amountStatusPoints > 999 ? "### ##0" : "##0") +
        (m_usesIconForPts ? localizable("bank.bankPerDay") : localizable("bank.bankPointsPerDay"));

        // The sprite is looked up in the "bankStatuses" set by the fixed prefix plus
        // m_amountStatus.
        m_hi.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("bankStatuses", "ui_shop_status_" + m_model.m_amountStatus);
    }
}
