/*
 * Scene that sets its localized caption and places the user-find view, built from a prefab, in its
 * container.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Config;


public class LGSUserFind : EVRONIASceneBase 
{
    [SerializeField] protected EVRONIAObject UserFindPrefab;
    [SerializeField] protected RectTransform UserFindPlace;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        
        setCaption(localizable("userfind.titleUserFind", "User Find"));

        var view = UserFindPrefab.instantiate();
        view.transform.SetParent(UserFindPlace, false);
    }
}
