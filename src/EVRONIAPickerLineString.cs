/*
 * Picker line that copies its m_label string into the LabelText component when created.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common;


public class EVRONIAPickerLineString : EVRONIAPickerLineBase
{
    public EVRONIAPickerLineString() : base()
    {
    }

    /// <summary>
    /// Replaces the base onCreate without calling it.
    /// </summary>
    protected override void onCreate()
    {
        LabelText.text = m_label;
    }

    public string m_label;

    public string m_value;

    public Text LabelText;
}
