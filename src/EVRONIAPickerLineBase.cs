/*
 * Picker line base object that runs create() on awake and holds a ScrollRect reference and a width
 * for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;


public class EVRONIAPickerLineBase : EVRONIAObject
{
    public EVRONIAPickerLineBase() : base()
    {
    }

    protected override void onAwake()
    {
        create();
    }

    protected override void onCreate()
    {
        base.onCreate();
    }

    public ScrollRect m_scroll;

    public int m_width;
}
