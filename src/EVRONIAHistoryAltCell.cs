/*
 * Shows one row of a user's summary results: the profile, a place number, profit, win, draw and
 * lose totals, and a rating. setStat stripes the row by index parity and fills only those text
 * fields that are assigned. onRetire clears the stored stat before the base class retires the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

using SELSALIO.Modules.Prefab;

/// <summary>
/// Результат
/// </summary>
public class EVRONIAHistoryAltCell : EVRONIAObject
{
    /// <summary>
    /// Сборник
    /// </summary>
    protected VELDETOUserHistoryAlt m_stat;

    /// <summary>
    /// Профиль
    /// </summary>
    [SerializeField]
    protected EVRONIAUser m_user;

    /// <summary>
    /// Место
    /// </summary>
    [SerializeField]
    protected Text m_place;

    /// <summary>
    /// Профит
    /// </summary>
    [SerializeField]
    protected Text m_profit;

    /// <summary>
    /// Выигрышей
    /// </summary>
    [SerializeField]
    protected Text m_win;

    /// <summary>
    /// Ничья
    /// </summary>
    [SerializeField]
    protected Text m_draw;

    /// <summary>
    /// Проигрышей
    /// </summary>
    [SerializeField]
    protected Text m_lose;

    /// <summary>
    /// Рейтинг
    /// </summary>
    [SerializeField]
    protected Text m_rate;

    protected override void onRetire()
    {
        m_stat = null;
        base.onRetire();
    }
    /// <summary>
    /// The user is set only when a stat is given.
    /// </summary>
    public void setStat(VELDETOUserHistoryAlt stat, int index)
    {
        m_stat = stat;

        {
            Image image = GetComponent<Image>();
            if ( image)
            {
                Color color = image.color;
                // Even indexes leave the background transparent and odd indexes set alpha 0.1,
                // alternating row shading.
                if (index % 2 == 0)
                {
                    color.a = 0.0f;
                }
                else
                {
                    color.a = 0.1f;
                }

                image.color = color;
            }
        }
        if (m_stat != null)
        {
            // The place text is filled here inside the null check. A null stat therefore leaves
            // the place and every number field with whatever text it already had.
            m_user.setUser(m_stat.m_user, false);
            if ( m_place )
            {
                m_place.text = index.ToString() + ".";
            }
            if ( m_profit )
            {
                // The value is cast to long before printing. If the field holds a fraction, the
                // cast drops it toward zero, so 12.7 shows as 12 and -3.9 shows as -3. Each field
                // below follows the same rule.
                m_profit.text = ((long)m_stat.m_profit).ToString();
            }
            if (m_win)
            {
                m_win.text = ((long)m_stat.m_win).ToString();
            }
            if (m_draw)
            {
                m_draw.text = ((long)m_stat.m_draw).ToString();
            }
            if (m_lose)
            {
                m_lose.text = ((long)m_stat.m_lose).ToString();
            }
            if (m_rate)
            {
                m_rate.text = ((long)m_stat.m_rate).ToString();
            }
        }
    }

}
