/*
 * Rating view in which n picks exactly one object: 0 for m_noRate, 1 to 3 for silver, 4 to 6 for
 * gold. The chosen object's Text component, if it has one, shows rate rounded down to a whole
 * number. Each object is switched by equality with n, so an earlier selection is hidden without a
 * separate reset.
 */
using UnityEngine;
using System;
using SELSALIO.Common;

/// <summary>
/// Представление рейтинга
/// </summary>
public class EVRONIARating2 : EVRONIARating
{
	/// <summary>
	/// Конструктор (защищен)
	/// </summary>
    protected EVRONIARating2()
    { }

	/// <summary>
	/// Установить рейтинг
	/// </summary>
	/// <param name="n">Количество очков</param>
	/// <param name="rate">Отображаемый рейтинг</param>
	/// <param name="level">Уровень рейтинга</param>
    public override void setRating(int n, double rate, int level = -1)
    {
        // For example, n = 0 and rate = 12.7 show m_noRate with the text "12".
        if (m_noRate != null)
        {
            m_noRate.SetActive(n == 0);
            if (n == 0)
            {
                UnityEngine.UI.Text t = m_noRate.GetComponent<UnityEngine.UI.Text>();
                // Floor before the cast rounds toward negative infinity: 4.99 gives "4" and -0.5
                // gives "-1".
                if (t) t.text = ((int)Math.Floor(rate)).ToString();
            }
        }
        // An n outside 0 to 6, such as 7, hides all six star objects and m_noRate.
        if (m_silverRate1 != null)
        {
            m_silverRate1.SetActive(n == 1);
            if (n == 1)
            {
                UnityEngine.UI.Text t = m_silverRate1.GetComponent<UnityEngine.UI.Text>();
                if (t) t.text = ((int)Math.Floor(rate)).ToString();
            }
        }
        if (m_silverRate2 != null)
        {
            m_silverRate2.SetActive(n == 2);
            if (n == 2)
            {
                UnityEngine.UI.Text t = m_silverRate2.GetComponent<UnityEngine.UI.Text>();
                if (t) t.text = ((int)Math.Floor(rate)).ToString();
            }
        }
        if (m_silverRate3 != null)
        {
            m_silverRate3.SetActive(n == 3);
            if (n == 3)
            {
                UnityEngine.UI.Text t = m_silverRate3.GetComponent<UnityEngine.UI.Text>();
                if (t) t.text = ((int)Math.Floor(rate)).ToString();
            }
        }
        if (m_goldRate1 != null)
        {
            m_goldRate1.SetActive(n == 4);
            if (n == 4)
            {
                UnityEngine.UI.Text t = m_goldRate1.GetComponent<UnityEngine.UI.Text>();
                if (t) t.text = ((int)Math.Floor(rate)).ToString();
            }
        }
        if (m_goldRate2 != null)
        {
            m_goldRate2.SetActive(n == 5);
            if (n == 5)
            {
                UnityEngine.UI.Text t = m_goldRate2.GetComponent<UnityEngine.UI.Text>();
                if (t) t.text = ((int)Math.Floor(rate)).ToString();
            }
        }
        if (m_goldRate3 != null)
        {
            m_goldRate3.SetActive(n == 6);
            if (n == 6)
            {
                UnityEngine.UI.Text t = m_goldRate3.GetComponent<UnityEngine.UI.Text>();
                if (t) t.text = ((int)Math.Floor(rate)).ToString();
            }
        }
    }
}
