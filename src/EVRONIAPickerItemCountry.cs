/*
 * Scroll cell showing a country caption with a flag. The flag prefab is instantiated under
 * flagPlace on awake. setItem takes a KeyValuePair<string,string>: its Value is the caption and
 * its Key is parsed to an int for the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;


public class EVRONIAPickerItemCountry : EVRONIAPickerItemString
{
    protected override void onAwake()
    {
        base.onAwake();

        var obj = flagPrefab.instantiate();
        obj.transform.SetParent(flagPlace, false);
        m_flag = obj.GetComponent<EVRONIAFlag>();
    }

    public override void setItem(object Context)
    {
        base.setItem(Context);
        // A Context of any other type fails this cast with InvalidCastException.
        caption.text = ((System.Collections.Generic.KeyValuePair<string, string>)Context).Value;
        m_flag.setFlag(LGCommon.stringToInt(((System.Collections.Generic.KeyValuePair<string, string>)Context).Key));
    }

    [SerializeField]
    protected RectTransform flagPlace;

    [SerializeField]
    protected EVRONIAObject flagPrefab;

    protected EVRONIAFlag m_flag;
}
