/*
 * Builds the profile modal for the local user. startProfile clears the four content holders and
 * instantiates the profile, award, gift and photo prefabs into them. It then localizes the tab
 * labels and opens the profile tab. The tab-press methods toggle tab containers and selection
 * highlights, while the stat and history tabs delegate to m_content. m_content and m_list are
 * shared state, so the tab methods and onBuyFin depend on startProfile having run first. onBuyFin
 * replaces the gift list after each presented gift and re-registers itself as the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using LGC = SELSALIO.Common;
using LGE = SELSALIO.Common.Events;
using LGMN = SELSALIO.Modules.Navigator;
using VELDETO = SELSALIO.Models;
using LGMM = SELSALIO.Modules.Modal;
using SELSALIO.Common.Photo;

public class EVRONIAModalProfile : LGMM.EVRONIAModal {
    [SerializeField]
    protected RectTransform profilePlace;
    [SerializeField]
    protected RectTransform giftPlace;
    [SerializeField]
    protected RectTransform awardPlace;
    [SerializeField]
    protected RectTransform photoPlace;
    [SerializeField]
    protected GameObject profileTab;
    [SerializeField]
    protected GameObject giftTab;
    [SerializeField]
    protected GameObject awardTab;
    [SerializeField]
    protected GameObject photoTab;
    [SerializeField]
    protected EVRONIAObject profilePrefab;
    [SerializeField]
    protected EVRONIAObject giftPrefab;
    [SerializeField]
    protected EVRONIAObject awardPrefab;
    [SerializeField]
    protected EVRONIAObject photoPrefab;
    [SerializeField]
    protected GameObject profileSelection;
    [SerializeField]
    protected GameObject giftSelection;
    [SerializeField]
    protected GameObject awardSelection;
    [SerializeField]
    protected GameObject photoSelection;
    [SerializeField]
    protected GameObject statSelection;
    [SerializeField]
    protected GameObject historySelection;
    [SerializeField]
    protected Text profileLabel;
    [SerializeField]
    protected Text giftLabel;
    [SerializeField]
    protected Text awardLabel;
    [SerializeField]
    protected Text photoLabel;
    [SerializeField]
    protected Text statLabel;
    [SerializeField]
    protected Text historyLabel;

    /// <summary>
    /// Set by startProfile. profileTabPress, statTabPress and historyTabPress dereference it, so
    /// pressing those tabs before startProfile throws a NullReferenceException.
    /// </summary>
    protected EVRONIABaseProfile m_content;
    /// <summary>
    /// Current gift list. onBuyFin destroys it and assigns a newly built instance, so after a gift
    /// it refers to the replacement.
    /// </summary>
    protected EVRONIAUserPresentList m_list;

    [SerializeField]
    protected Text m_title;

    public void startProfile()
    {
        // Holders are emptied before new instances are added under them, so a repeated call does
        // not leave the previous instances beside the new ones.
        EVRONIAModalUserInfo.clearChildren(profilePlace);
        EVRONIAModalUserInfo.clearChildren(awardPlace);
        EVRONIAModalUserInfo.clearChildren(giftPlace);
        EVRONIAModalUserInfo.clearChildren(photoPlace);
        m_content = profilePrefab.instantiate<EVRONIABaseProfile>(profilePlace);
        // The modal shows the local user. m_user is set before create runs, and the award, gift
        // and photo sections below read the user back from m_content.
        m_content.m_user = VELDETO.VELDETOUser.lgMe();
        // create receives the layout of the scene currently on top of the navigator stack.
        m_content.create(LGC.LGApplication.app().navigator().LastSceneInStack().m_layout);
        
        // Only the EVRONIAMiniProfile variant exposes gift and award buttons, and here they are
        // wired to switch this modal's tabs.
        if (m_content as EVRONIAMiniProfile != null)
        {
            (m_content as EVRONIAMiniProfile).giftButton.onClick.AddListener(delegate { giftTabPress(); });
            (m_content as EVRONIAMiniProfile).awardButton.onClick.AddListener(delegate { awardTabPress(); });
        }

        m_title.text = localizable("profile.title_profile");
        // The award, gift and photo sections are optional. Each is built only when both its holder
        // and its prefab are assigned.
        if (awardPlace != null && awardPrefab != null)
        {
            EVRONIAUserAwardList awards = awardPrefab.instantiate<EVRONIAUserAwardList>(awardPlace);
            VELDETO.VELDETOUser user = m_content.m_user;
            // This branch runs whenever m_user is null or is the local user. In that case the
            // award notification on the top scene is turned off before the award list is filled.
            if ((user == null) ||(user == VELDETO.VELDETOUser.lgMe()))
            {
                user = VELDETO.VELDETOUser.lgMe();
                LGC.LGApplication.app().navigator().LastSceneInStack().turnOffAwardNotification();
            }

            awards.setUser(user, LGC.LGApplication.app().navigator().LastSceneInStack());
        }

        if (giftPlace != null && giftPrefab != null)
        {
            m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);
            VELDETO.VELDETOUser user = m_content.m_user;
            // Registering onBuyFin means each presented gift rebuilds this list.
            m_list.onGiftPresented = this.onBuyFin;
            m_list.setUser(user, LGC.LGApplication.app().navigator().LastSceneInStack());
        }

        if (photoPlace != null && photoPrefab != null)
        {
            EVRONIAModalUserPhoto profilePhoto = photoPrefab.instantiate<EVRONIAModalUserPhoto>(photoPlace);
            VELDETO.VELDETOUser user = m_content.m_user;
            profilePhoto.sceneCreate(user);
        }

        if (profileLabel != null)
        {
            profileLabel.text = localizable("profile.tab_profile", "Profile");
        }

        if (giftLabel != null)
        {
            giftLabel.text = localizable("profile.tab_gift", "Profile");
        }

        if (awardLabel != null)
        {
            awardLabel.text = localizable("profile.tab_award", "Profile");
        }

        if (photoLabel != null)
        {
            photoLabel.text = localizable("profile.tab_photo", "Profile");
        }

        if (statLabel != null)
        {
            statLabel.text = localizable("profile.tab_stat", "Profile");
        }

        if (historyLabel != null)
        {
            historyLabel.text = localizable("profile.tab_history", "Profile");
        }



        if (m_content != null)
        {
            m_content.open();
        }

        // The profile tab is the initial tab. Its handler also calls m_content.profileTabPress,
        // which is another reason m_content must already exist here.
        profileTabPress();
    }

    /// <summary>
    /// Runs when the gift list reports a presented gift. It rebuilds the list for the same user,
    /// falling back to the local user when m_user is null, and reattaches itself as the callback.
    /// It then asks the user object to expire gifts and query gift statistics. Unity's Destroy
    /// takes effect at the end of the frame, so during that frame the old and new lists both sit
    /// under giftPlace.
    /// </summary>
    protected void onBuyFin(VELDETO.VELDETOUserGift ug)
    {
        Destroy(m_list.gameObject);

        VELDETO.VELDETOUser user = m_content.m_user;

        if ((user == null) || (user == VELDETO.VELDETOUser.lgMe()))
        {
            user = VELDETO.VELDETOUser.lgMe();
        }

        m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);
        m_list.onGiftPresented = this.onBuyFin;
        m_list.setUser(user, LGC.LGApplication.app().navigator().LastSceneInStack());       
        

        // Only reopens the presents tab when the rebuilt list is an EVRONIAUserGiftPresent; otherwise
        // nothing changes.
        giftPresentTabPress();

        user.giftExpire();
        user.queryGiftStat();

    }

    public void onClosePress()
    {
        // Hides this modal by its type through the application's modal manager.
        LGC.LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalProfile), true);
    }


    /// <summary>
    /// Each tab method activates exactly one of the four containers and one of the six selection
    /// highlights. Adding a tab means updating every method so that only one highlight stays on.
    /// </summary>
    public void profileTabPress()
    {
        this.profileTab.SetActive(true);
            this.giftTab.SetActive(false);
            this.awardTab.SetActive(false);
            this.photoTab.SetActive(false);

            m_content.profileTabPress();

            this.profileSelection.SetActive(true);
            this.giftSelection.SetActive(false);
            this.awardSelection.SetActive(false);
            this.photoSelection.SetActive(false);
            this.statSelection.SetActive(false);
            this.historySelection.SetActive(false);            

        
    }

    public void photoTabPress()
    {
        this.profileTab.SetActive(false);
            this.giftTab.SetActive(false);
            this.awardTab.SetActive(false);
            this.photoTab.SetActive(true);

            this.profileSelection.SetActive(false);
            this.giftSelection.SetActive(false);
            this.awardSelection.SetActive(false);
            this.photoSelection.SetActive(true);
            this.statSelection.SetActive(false);
            this.historySelection.SetActive(false);
    }

    /// <summary>
    /// Only switches visibility. The gift list inside giftTab keeps whatever inner tab it had.
    /// </summary>
    public void giftTabPress()
    {
        this.profileTab.SetActive(false);
            this.giftTab.SetActive(true);
            this.awardTab.SetActive(false);
            this.photoTab.SetActive(false);

            this.profileSelection.SetActive(false);
            this.giftSelection.SetActive(true);
            this.awardSelection.SetActive(false);
            this.photoSelection.SetActive(false);
            this.statSelection.SetActive(false);
            this.historySelection.SetActive(false);

        
        
    }

    public void giftPresentTabPress()
    {
        if (m_list as EVRONIAUserGiftPresent != null)
        {
            (m_list as EVRONIAUserGiftPresent).presentsTabPress();
        }
    }

    public void awardTabPress()
    {
        this.profileTab.SetActive(false);
            this.giftTab.SetActive(false);
            this.awardTab.SetActive(true);
            this.photoTab.SetActive(false);

            this.profileSelection.SetActive(false);
            this.giftSelection.SetActive(false);
            this.awardSelection.SetActive(true);
            this.photoSelection.SetActive(false);
            this.statSelection.SetActive(false);

            this.historySelection.SetActive(false);

        
    }

    /// <summary>
    /// Stat and history have no container of their own. They keep profileTab visible and switch the
    /// view inside m_content, moving only the highlight to their own selection.
    /// </summary>
    public void statTabPress()
    {
        this.profileTab.SetActive(true);
            this.giftTab.SetActive(false);
            this.awardTab.SetActive(false);
            this.photoTab.SetActive(false);

            m_content.statTabPress();

            this.profileSelection.SetActive(false);
            this.giftSelection.SetActive(false);
            this.awardSelection.SetActive(false);
            this.photoSelection.SetActive(false);

            this.statSelection.SetActive(true);
            this.historySelection.SetActive(false);
    }

    public void historyTabPress()
    {
        this.profileTab.SetActive(true);
            this.giftTab.SetActive(false);
            this.awardTab.SetActive(false);
            this.photoTab.SetActive(false);

            m_content.historyTabPress();

            this.profileSelection.SetActive(false);
            this.giftSelection.SetActive(false);
            this.awardSelection.SetActive(false);
            this.photoSelection.SetActive(false);
            this.statSelection.SetActive(false);

            this.historySelection.SetActive(true);
    }

}
