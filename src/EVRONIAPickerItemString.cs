/*
 * Scroll cell that shows the Value of the KeyValuePair<string,string> it is given as its caption
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;


public class EVRONIAPickerItemString : EVRONIAScrollCell
{
    public override void setItem(object Context)
    {
        base.setItem(Context);
        caption.text = ((System.Collections.Generic.KeyValuePair<string, string>)Context).Value;
    }

    [SerializeField]
    protected Text caption;
}
