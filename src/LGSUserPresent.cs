/*
 * A gift-buying scene. It sets its caption, builds a user-present list from UserPresentPrefab
 * under UserPresentPlace, and gives the list the scene context as a VELDETOUser. When a gift is
 * presented, onBuyFin destroys that list and builds a new one the same way.
 */
using SELSALIO.Common;
using SELSALIO.Common.Photo;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using UnityEngine;


public class LGSUserPresent : EVRONIASceneBase
{
    [SerializeField] protected EVRONIAObject UserPresentPrefab;
    [SerializeField] protected RectTransform UserPresentPlace;

    protected EVRONIAUserPresentList m_list;
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        setCaption(localizable("gifts.titlePresent", "Buy gift"));

        GameObject gobj = UserPresentPrefab.instantiate();

        gobj.transform.SetParent(UserPresentPlace, false);
        m_list = gobj.GetComponent<EVRONIAUserPresentList>();
        m_list.onGiftPresented = this.onBuyFin;
        m_list.setUser(m_context as VELDETOUser,this);

    }
    protected void onBuyFin(VELDETOUserGift ug)
    {
        // The list is rebuilt instead of refreshed in place. Each new list gets onBuyFin again, so
        // every later gift also causes a rebuild.
        Destroy(m_list.gameObject);
        GameObject gobj = UserPresentPrefab.instantiate();

        gobj.transform.SetParent(UserPresentPlace, false);
        m_list = gobj.GetComponent<EVRONIAUserPresentList>();
        m_list.onGiftPresented = this.onBuyFin;
        m_list.setUser(m_context as VELDETOUser,this);
    }

}
