/*
 * A scene that puts an EVRONIAUserGiftList into UserGiftPlace and hands it the user from the scene
 * context, along with the scene itself for its wait indicator.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;

public class LGSUserGift : EVRONIASceneBase
{
	[SerializeField]
	protected EVRONIAObject UserGiftPrefab;
	[SerializeField]
	protected RectTransform UserGiftPlace;

	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
        hideGiftButton();
		setCaption(localizable("gifts.titleGift", "User Gifts"));
		GameObject userGift = UserGiftPrefab.instantiate();
		userGift.transform.SetParent(UserGiftPlace, false);
		VELDETOUser user = m_context as VELDETOUser;
		// A missing context or the current user falls back to lgMe, and the gift notification is
		// turned off, since these are the user's own gifts.
		if ((user == null) || (user == VELDETOUser.lgMe()))
		{
			user = VELDETOUser.lgMe();
			turnOffGiftNotification();
		}
		userGift.GetComponent<EVRONIAUserGiftList>().setUser(user, this);
	}
}
