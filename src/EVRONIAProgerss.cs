using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Полоса прогрузки
/// </summary>
public class EVRONIAProgerss : MonoBehaviour {

    public Image m_progress;

    /// <summary>
    /// Установить значение прогресса
    /// </summary>
	/// <param name="progress">Прогресс</param>
    public void setProgress(float progress)
    {
        // Image fill takes values from 0 to 1.
        m_progress.fillAmount = progress;
    }
}
