using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using UnityEngine.Events;

/// <summary>
/// Лонг / шорт клик
/// </summary>
public class EVRONIAButtonLongShort : Button
{

    [System.Serializable]
    public class EVRONIALongPressEvent : UnityEvent { }

    [SerializeField]
    protected EVRONIALongPressEvent m_OnLongPress;   // Serialized property for long click

    /// <summary>
    /// Holds 0 while nothing is held; any value above 0 means a press is being timed.
    /// </summary>
    protected long clickStart = 0;//B

    protected bool m_longPressOccured;

	/// <summary>
	/// Делегат лонг клика
	/// </summary>
    public EVRONIALongPressEvent onLongPress
    {
        get { return m_OnLongPress; }
        set { m_OnLongPress = value; }
    }

    public long longPressDelay = 1000;

	/// <summary>
	/// Создать кнопку
	/// </summary>
    protected EVRONIAButtonLongShort()
    {
        m_OnLongPress = new EVRONIALongPressEvent();
        m_longPressOccured = false;
    }

	/// <summary>
	/// Обработка щелчка кнопки
	/// </summary>
	/// <param name="eventData">Данные события, информация о клике, его координат и прочем</param>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;

        // Covers a release in the same frame the delay ran out, before Update could fire the long
        // press.
        if (clickStart > 0 && (LGCommon.now() - clickStart) > longPressDelay)
        {
            onLongPress.Invoke();
            clickStart = 0;
            m_longPressOccured = true;
        }
        else if (!m_longPressOccured)
        {
            onClick.Invoke();
        }
    }

	/// <summary>
	/// Обработка удержания кнопки
	/// </summary>
	/// <param name="eventData">Данные события, информация о клике, его координат и прочем</param>
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        m_longPressOccured = false;
        clickStart = LGCommon.now();//B
    }

	/// <summary>
	/// Обработка отжатия кнопки
	/// </summary>
	/// <param name="eventData">Данные события, информация о клике, его координат и прочем</param>
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // Releasing before the delay stops the timer, so Update will not fire a long press
        // afterwards.
        clickStart = 0;//B
    }

    protected void Update()
    {
        // Fires while the button is still held; clearing clickStart makes it fire only once per
        // press.
        if (clickStart > 0 && (LGCommon.now() - clickStart) > longPressDelay)//B
        {
            onLongPress.Invoke();
            clickStart = 0;//B
            m_longPressOccured = true;
        }
    }

}
