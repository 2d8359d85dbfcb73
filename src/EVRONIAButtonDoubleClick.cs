using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using UnityEngine.Events;

/// <summary>
/// Кнопка с логикой двойного клика
/// </summary>

// Описание кнопки double-click 

public class EVRONIAButtonDoubleClick : Button
{
    [System.Serializable]
    public class EVRONIADoubleClickEvent : UnityEvent { }

    public EVRONIADoubleClickEvent m_OnDoubleClick;

	/// <summary>
	/// Возможность использовать m_onClick если сработал m_onDoubleClick (обычно при минимальном времени меньше doubleClickTimeLimit)
	/// </summary>
    public bool doubleClickIncludesClick = false;
    /// <summary>
    /// Не вызывать одиночный клик по истечении времени ожидания двойного клика
    /// </summary>
    public bool clickOnPointerUp = false;

	/// <summary>
	/// Старт нажатия для проверки длинны нажатия (<= doubleClickTimeLimit)
	/// </summary>
    protected long clickStart = 0;

    /// <summary>
    /// Set by the first press and cleared either by a second press or by Update once the time
    /// window has passed.
    /// </summary>
    protected bool m_readyForDoubleTap = false;

	/// <summary>
	/// Делегат двойного клика
	/// </summary>
    public EVRONIADoubleClickEvent onDoubleClick
    {
        get { return m_OnDoubleClick; }
        set { m_OnDoubleClick = value; }
    }

    /// <summary>
    /// Время отведенное на определения двойного клика в миллисекундах с предыдущего нажатия
    /// </summary>
    public long doubleClickTimeLimit = 250;

	/// <summary>
	/// Создать кнопку
	/// </summary>
    protected EVRONIAButtonDoubleClick()
    {
        m_OnDoubleClick = new EVRONIADoubleClickEvent();
        m_readyForDoubleTap = false;
    }

	/// <summary>
	/// Делегат поднятия кнопки право, лево, вниз и прочее.
	/// </summary>
	/// <param name="eventData">Данные события, информация о клике, его координат и прочем</param>
    public override void OnPointerDown(PointerEventData eventData)
    {
        // Only the left button counts; other buttons leave the pending state unchanged.
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (!m_readyForDoubleTap)
        {
			//зарегистраровали первый щелчок по кнопке
            clickStart = LGCommon.now();
            m_readyForDoubleTap = true;

            // In this mode the single click fires at once on the first press, so no delayed click
            // is needed later.
            if (doubleClickIncludesClick)
            {
                onClick.Invoke();
            }
        }
        else
        {
			//повторный щелчок по кнопке, необходимо определить время между ними
            if (LGCommon.now() - clickStart < doubleClickTimeLimit)
            {
				//вызов делегата подтверждения двойного клика
                onDoubleClick.Invoke();
            }
            else if (!doubleClickIncludesClick)
            {
				//вызов делегата подтверждения единичного клика
                onClick.Invoke();
            }

            clickStart = 0;
            m_readyForDoubleTap = false;
        }
    }

    /// <summary>
    /// Одиночный клик вызывается из OnPointerDown и Update; при отпускании кнопки только в режиме clickOnPointerUp.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (clickOnPointerUp) base.OnPointerClick(eventData);
    }

    /// <summary>
    /// Fires the pending single click once the double-click window has passed with no second press.
    /// </summary>
    protected void Update()
    {
        if (!m_readyForDoubleTap) return;

        if (LGCommon.now() - clickStart < doubleClickTimeLimit) return;

        // No click fires here if it was already sent on the first press, or if clickOnPointerUp is
        // set.
        if (!doubleClickIncludesClick && !clickOnPointerUp)
        {
            onClick.Invoke();
        }
        clickStart = 0;
        m_readyForDoubleTap = false;
    }
}
