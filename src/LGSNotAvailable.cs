/*
 * Static notice scene: on creation it sets a localized "Not available" caption and message, with
 * no other behavior or navigation.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LGSNotAvailable: EVRONIASceneBase
{
    public Text errorText;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        setCaption(localizable("enter.titleNotAvailable", "Not available"));
        errorText.text = localizable("enter.notAvailable", "Not available now");
    }
}
