/*
 * Picker modal with two labelled buttons that forwards each button touch to an optional delegate
 * the caller assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;


public class EVRONIAPicker2Buttons : EVRONIAPickerBase
{
    public delegate void OnButtonTouch();

    public void setButton1Label(string label)
    {
        // The label setters do nothing when the Text reference is unassigned, since Unity's object
        // check treats it as false.
        if (Button1Label)
        {
            Button1Label.text = label;
        }
    }

    public void setButton2Label(string label)
    {
        if (Button2Label)
        {
            Button2Label.text = label;
        }
    }

    public void onButton1Touch()
    {
        if(onButton1TouchDelegat != null)
        {
            onButton1TouchDelegat();
        }
    }

    public void onButton2Touch()
    {
        if (onButton2TouchDelegat != null)
        {
            onButton2TouchDelegat();
        }
    }

    [SerializeField]
    protected Text Button1Label;

    [SerializeField]
    protected Text Button2Label;

    /// <summary>
    /// Assigning a delegate replaces the previous one; left null, the touch has no effect.
    /// </summary>
    public OnButtonTouch onButton1TouchDelegat;
    public OnButtonTouch onButton2TouchDelegat;
}
