/*
 * Shows a star rating made of silver tiers (1 to 3) and gold tiers (4 to 6), or a level number
 * instead. setRating first hides every rating object and then shows at most one group.
 */
using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// Рейтинг
/// </summary>
public class EVRONIARating : EVRONIAObject
{
    [SerializeField]
    protected GameObject m_noRate;
    [SerializeField]
    protected GameObject m_silverRate1;
    [SerializeField]
    protected GameObject m_silverRate2;
    [SerializeField]
    protected GameObject m_silverRate3;
    [SerializeField]
    protected GameObject m_goldRate1;
    [SerializeField]
    protected GameObject m_goldRate2;
    [SerializeField]
    protected GameObject m_goldRate3;

    public GameObject m_level;

    [SerializeField]
    protected UnityEngine.UI.Text m_levelLabel;


	/// <summary>
	/// Конструктор (защищен)
	/// </summary>
    protected EVRONIARating()
    { }

	/// <summary>
	/// Установить рейтинг
	/// </summary>
	/// <param name="n">Количество звезд</param>
	/// <param name="rate">Отображаемый рейтинг</param>
	/// <param name="level">Уровень рейтинга</param>
    public virtual void setRating(int n, double rate, int level = -1)
    {
        // Everything is reset first, so only the branch chosen below decides what is visible.
        if (m_noRate != null)
        {
            m_noRate.SetActive(false);
        }
        if (m_silverRate1 != null)
        {
            m_silverRate1.SetActive(false);
        }
        if (m_silverRate2 != null)
        {
            m_silverRate2.SetActive(false);
        }
        if (m_silverRate3 != null)
        {
            m_silverRate3.SetActive(false);
        }
        if (m_goldRate1 != null)
        {
            m_goldRate1.SetActive(false);
        }
        if (m_goldRate2 != null)
        {
            m_goldRate2.SetActive(false);
        }
        if (m_goldRate3 != null)
        {
            m_goldRate3.SetActive(false);
        }
        if (m_level != null)
        {
            m_level.SetActive(false);
        }
        // A given level takes priority: when m_level is assigned, the stars stay hidden whatever n
        // is.
        if (level != -1 && m_level != null)
        {
            m_level.SetActive(true);
            m_levelLabel.text = level.ToString();
        }
        else
        if (n > 0 && n < 4)
        {
            // Silver stars build up: n = 2 shows silver 1 and 2 and keeps silver 3 hidden.
            if (m_silverRate1 != null)
            {
                m_silverRate1.SetActive(n >= 1);
            }
            if (m_silverRate2 != null)
            {
                m_silverRate2.SetActive(n >= 2);
            }
            if (m_silverRate3 != null)
            {
                m_silverRate3.SetActive(n >= 3);
            }
        }else
        if (n > 3 && n < 7)
        {
            // Gold stars replace silver rather than adding to it: n = 5 shows gold 1 and 2 while
            // every silver star stays hidden. Any n outside 1 to 6 leaves all objects hidden,
            // including m_noRate.
            if (m_goldRate1 != null)
            {
                m_goldRate1.SetActive(n >= 4);
            }
            if (m_goldRate2 != null)
            {
                m_goldRate2.SetActive(n >= 5);
            }
            if (m_goldRate3 != null)
            {
                m_goldRate3.SetActive(n >= 6);
            }
        }
    }
}
