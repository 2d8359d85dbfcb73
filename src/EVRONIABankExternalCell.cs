/*
 * Fills a purchasable bank offer cell from its model: title, price, currency, the amount divided
 * by 100 with space-grouped digits, and the profit. It then decides whether a next-step progress
 * label replaces the profit, which of two stickers shows, and which of three size images is
 * active. Each toggled image or label is set on every branch, so a reused cell keeps nothing from
 * a previous model.
 */
using SELSALIO;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIABankExternalCell : EVRONIABankCell
{
    [SerializeField] protected Image m_low;
    [SerializeField] protected Image m_med;
    [SerializeField] protected Image m_hi;
    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_price;
    [SerializeField] protected Text m_currency;
    [SerializeField] protected Text m_amount;
    [SerializeField] protected Text m_profit;
    [SerializeField] protected Image m_profitImg;
    [SerializeField] protected Text m_progress;
    [SerializeField] protected Image m_progressImg;
    [SerializeField] protected Image m_progressSticker;
    [SerializeField] protected Image m_progressSticker2;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        m_name.text = m_model.m_title;
        // A whole price prints without decimals, e.g. 12.0 gives "12", while 4.99 keeps two
        // places; the test compares the truncated int with the original value.
        m_price.text = (int)m_model.m_price - m_model.m_price == 0
           ? ((int)m_model.m_price).ToString("#######0")
           : m_model.m_price.ToString("#######0.00");

        // The thresholds pick a format so the literal space only falls between digits. Below
        // 100000 the shown value is under 1000; 250000 becomes 2500 and prints "2 500"; 150000000
        // becomes 1500000 and prints "1 500 000".
        if (m_model.m_amount < 100000)
        {
            m_amount.text = (m_model.m_amount / 100).ToString("##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints"));
        }
        else if (m_model.m_amount < 100000000)
        {
            m_amount.text = (m_model.m_amount / 100).ToString("### ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints"));
        }
        else
        {
            m_amount.text = (m_model.m_amount / 100).ToString("## ### ##0") + (m_usesIconForPts ? "" : localizable("bank.bankPoints"));
        }

        m_currency.text = m_model.m_currency;

        if (m_model.m_profit < 100000000)
        {
            m_profit.text = "+ " + (m_model.m_profit / 100).ToString("### ##0");
        }
        else
        {
            m_profit.text = "+ " + (m_model.m_profit / 100).ToString("## ### ##0");
        }

        // Profit text and icon show only for a positive profit, and the progress block below can
        // hide them again, so this has to run first.
        m_profit.gameObject.SetActive(m_model.m_profit > 0);
        m_profitImg.gameObject.SetActive(m_model.m_profit > 0);

        // The next-step label needs all of these: a positive bonus amount, a progress model for
        // this same bonus, and an entry after m_current. For example, m_current 2 shows
        // m_steps[3].
        if (m_model.m_amountBonus > 0 && m_model.m_progressModel != null &&
            m_model.m_progressModel.m_bonusId == m_model.m_bonusId &&
            m_model.m_progressModel.m_steps.ContainsKey(m_model.m_progressModel.m_current + 1))
        {
            m_progress.gameObject.SetActive(true);
            m_progressImg.gameObject.SetActive(true);
            m_progress.text = m_model.m_progressModel.m_steps[m_model.m_progressModel.m_current + 1];

            m_profit.gameObject.SetActive(false);
            m_profitImg.gameObject.SetActive(false);
        }
        else
        {
            m_progress.gameObject.SetActive(false);
            m_progressImg.gameObject.SetActive(false);
        }

        // Exactly one sticker shows when m_progress is positive: the second for the "pill" theme,
        // otherwise the first, which also covers a null progress model.
        if (m_model.m_progress > 0)
        {
            if (m_model.m_progressModel != null && m_model.m_progressModel.m_theme == "pill")
            {
                m_progressSticker2.gameObject.SetActive(true);
                m_progressSticker.gameObject.SetActive(false);
            }
            else
            {
                m_progressSticker.gameObject.SetActive(true);
                m_progressSticker2.gameObject.SetActive(false);
            }
        }
        else
        {
            m_progressSticker2.gameObject.SetActive(false);
            m_progressSticker.gameObject.SetActive(false);
        }

        // The three size images split all amounts without overlap: 1000000 selects low, 1000001
        // medium and 10000000 high.
        m_low.gameObject.SetActive(m_model.m_amount <= 1000000);
        m_med.gameObject.SetActive(m_model.m_amount > 1000000 && m_model.m_amount < 10000000);
        m_hi.gameObject.SetActive(m_model.m_amount >= 10000000);
    }
}
