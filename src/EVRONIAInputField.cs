using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Поле ввода с дополнительной логикой
/// </summary>
public class EVRONIAInputField : InputField
{
	/// <summary>
	/// Поле деактивировалось (полезно, когда требуется узнать было ли поле активно, а теперь поле неактивно, при активном поле)
	/// </summary>
    public bool wasDeselected = false;

	/// <summary>
	/// Вызывается каждый раз, как только нажали на поле ввода
	/// </summary>
	/// <param name="eventData">Данные события, информация о клике, его координат и прочем</param>
    public override void OnSelect(BaseEventData eventData)
    {
        wasDeselected = false;
        base.OnSelect(eventData);
    }

	/// <summary>
	/// Вызывается каждый раз как только происходит нажатие на клавишу Enter
	/// </summary>
	/// <param name="eventData">Данные события, информация о клике, его координат и прочем</param>
    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
    }

	/// <summary>
	/// Вызывается каждый раз при сбросе фокуса
	/// </summary>
	/// <param name="eventData">Данные события, информация о клике, его координат и прочем</param>
    public override void OnDeselect(BaseEventData eventData)
    {
        // Set before the base deselect runs, so handlers triggered from there already see it as
        // true.
        wasDeselected = true;
        base.OnDeselect(eventData);
        
    }
}
