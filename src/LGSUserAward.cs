/*
 * Scene for viewing a user's awards: it places an award list view built from a prefab and gives it
 * the user taken from the scene context.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Storage;
using SELSALIO.Models;
using SELSALIO.Config;


public class LGSUserAward : EVRONIASceneBase 
{
    [SerializeField] protected EVRONIAObject UserAwardPrefab;
    [SerializeField] protected RectTransform UserAwardPlace;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        hideAwardButton();
        setCaption(localizable("awards.titleAward", "User Awards"));

        var view = UserAwardPrefab.instantiate();
        view.transform.SetParent(UserAwardPlace, false);
        VELDETOUser user = m_context as VELDETOUser;
        // A missing context or the player's own user shows the player's awards and turns off the
        // award notification.
        if (user==null || user == VELDETOUser.lgMe())
        {
            user = VELDETOUser.lgMe();
            turnOffAwardNotification();
        }
        // The prefab must carry EVRONIAUserAwardList; this scene is passed so the list can use its
        // wait indicator.
        view.GetComponent<EVRONIAUserAwardList>().setUser(user, this);
    }
}
