/*
 * Fills one ranked row of a gift list. setStat writes the position text, shades the row by index
 * parity and shows the sending user's profile. It then instantiates one gift cell per element
 * under m_gifts until a size budget given by m_capacity is passed. onRetire drops the stat
 * reference before base retirement.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common.Events;
using SELSALIO.Models;

using SELSALIO.Modules.Prefab;

/// <summary>
/// Результат
/// </summary>
public class EVRONIAGiftStatsCell : EVRONIAObject
{
    /// <summary>
    /// Текст позиции
    /// </summary>
    [SerializeField]
    protected Text m_pos;

    /// <summary>
    /// Сборник
    /// </summary>
    protected VELDETOUserGiftStat m_stat;

    /// <summary>
    /// Профиль
    /// </summary>
    [SerializeField]
    protected EVRONIAUser m_user;

    /// <summary>
    /// Количество побед
    /// </summary>
    [SerializeField]
    protected RectTransform m_gifts;

    /// <summary>
    /// Префаб побед
    /// </summary>
    [SerializeField]
    protected EVRONIAObject m_giftPrefab;

    /// <summary>
    /// Сколько побед 100
    /// </summary>
    [SerializeField]
    protected int m_capacity;

    protected override void onRetire()
    {
        m_stat = null;
        base.onRetire();
    }
    public void setStat(VELDETOUserGiftStat stat, int index)
    {
        m_stat = stat;

        if (m_pos != null)
        {
            m_pos.text = index.ToString() + ".";
        }

        {
            Image image = GetComponent<Image>();
            // Even indexes get a transparent background and odd ones get alpha 0.1, which gives
            // alternating row stripes.
            if ( image)
            {
                Color color = image.color;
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

        m_user.setUser(stat.m_userFrom, false);

        int count = 0;

        // Each gift element is capped at the prefab gift cell's m_capacity plus m_textSize units.
        int awardSize = m_giftPrefab.GetComponent<EVRONIAUserGiftStatCell>().m_capacity +
            m_giftPrefab.GetComponent<EVRONIAUserGiftStatCell>().m_textSize;

        foreach ( VELDETOUserGiftStatElement element in m_stat.m_gifts )
        {
            // Each element counts 1 plus its clamped count. The loop breaks as soon as the running
            // total passes m_capacity, so the element that overflows and all later ones are
            // skipped. For example, with a capacity of 6, an awardSize of 3 and counts 2 and 5,
            // the totals are 3, then 7, and only the first cell is shown.
            count += 1 + Mathf.Min(element.m_count, awardSize);
            if ( count > m_capacity)
            {
                break;
            }

            EVRONIAUserGiftStatCell item = m_giftPrefab.instantiate<EVRONIAUserGiftStatCell>(m_gifts);
            item.setItem( element );
        }
    }

}
