/*
 * A section header whose caption text is set through setCaption, with a public RectTransform for
 * sub-items.
 */
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAListSection : EVRONIAObject
{
    public RectTransform subItemsPlace;
    [SerializeField] protected Text Caption;

    public void setCaption(string s)
    {
        Caption.text = s;
    }
}
