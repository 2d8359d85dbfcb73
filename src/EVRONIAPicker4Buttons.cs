/*
 * Adds a third and a fourth button to the two-button picker in the same pattern: label setters
 * that skip unassigned Text fields and touch handlers that call an assigned delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;


public class EVRONIAPicker4Buttons : EVRONIAPicker2Buttons
{
    public void setButton3Label(string label)
    {
        if (Button3Label)
        {
            Button3Label.text = label;
        }
    }

    public void setButton4Label(string label)
    {
        if (Button4Label)
        {
            Button4Label.text = label;
        }
    }

    public void onButton3Touch()
    {
        if (onButton3TouchDelegat != null)
        {
            onButton3TouchDelegat();
        }
    }

    public void onButton4Touch()
    {
        if (onButton4TouchDelegat != null)
        {
            onButton4TouchDelegat();
        }
    }

    [SerializeField]
    protected Text Button3Label;

    [SerializeField]
    protected Text Button4Label;

    /// <summary>
    /// These use the same OnButtonTouch type as the first two; left unassigned, the touch does
    /// nothing.
    /// </summary>
    public OnButtonTouch onButton3TouchDelegat;
    public OnButtonTouch onButton4TouchDelegat;
}
