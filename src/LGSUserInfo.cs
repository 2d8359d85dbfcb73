using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Photo;

/// <summary>
/// Окно профайла
/// </summary>
public class LGSUserInfo : EVRONIASceneBase
{
    #region Фреймы

    /// <summary>
    /// Место для профайла
    /// </summary>
    [SerializeField]
    protected RectTransform infoPlace;

    /// <summary>
    /// Место для подарков
    /// </summary>
    [SerializeField]
    protected RectTransform giftPlace;

    /// <summary>
    /// Место для наград
    /// </summary>
    [SerializeField]
    protected RectTransform awardPlace;

    /// <summary>
    /// Место для фотографий
    /// </summary>
    [SerializeField]
    protected RectTransform photoPlace;

    #endregion
    #region Вкладки

    /// <summary>
    /// Вкладка профайла
    /// </summary>
    [SerializeField]
    protected GameObject profileTab;

    /// <summary>
    /// Вкладка подарков
    /// </summary>
    [SerializeField]
    protected GameObject giftTab;

    /// <summary>
    /// Вкладка наград
    /// </summary>
    [SerializeField]
    protected GameObject awardTab;

    /// <summary>
    /// Вкладка фотографий
    /// </summary>
    [SerializeField]
    protected GameObject photoTab;

    #endregion
    #region Префабы

    /// <summary>
    /// Префаб профайла
    /// </summary>
    [SerializeField]
    protected EVRONIAObject infoPrefab;

    /// <summary>
    /// Префаб подарков
    /// </summary>
    [SerializeField]
    protected EVRONIAObject giftPrefab;

    /// <summary>
    /// Префаб наград
    /// </summary>
    [SerializeField]
    protected EVRONIAObject awardPrefab;

    /// <summary>
    /// Префаб фотографий
    /// </summary>
    [SerializeField]
    protected EVRONIAObject photoPrefab;

    #endregion
    #region Картинки

    /// <summary>
    /// Картинка выбора вкладки профайла
    /// </summary>
    [SerializeField]
    protected GameObject profileSelection;

    /// <summary>
    /// Картинка выбора вкладки подарков
    /// </summary>
    [SerializeField]
    protected GameObject giftSelection;

    /// <summary>
    /// Картинка выбора вкладки наград
    /// </summary>
    [SerializeField]
    protected GameObject awardSelection;

    /// <summary>
    /// Картинка выбора вкладки фотографий
    /// </summary>
    [SerializeField]
    protected GameObject photoSelection;

    /// <summary>
    /// Картинка выбора вкладки статистики
    /// </summary>
    [SerializeField]
    protected GameObject statSelection;

    /// <summary>
    /// Картинка выбора вкладки истории
    /// </summary>
    [SerializeField]
    protected GameObject historySelection;

    #endregion
    #region Подписи

    /// <summary>
    /// Подпись вкладки профайла
    /// </summary>
    [SerializeField]
    protected Text profileLabel;

    /// <summary>
    /// Подпись вкладки подарков
    /// </summary>
    [SerializeField]
    protected Text giftLabel;

    /// <summary>
    /// Подпись вкладки наград
    /// </summary>
    [SerializeField]
    protected Text awardLabel;

    /// <summary>
    /// Подпись вкладки фотографий
    /// </summary>
    [SerializeField]
    protected Text photoLabel;

    /// <summary>
    /// Подпись вкладки статистики
    /// </summary>
    [SerializeField]
    protected Text statLabel;

    /// <summary>
    /// Подпись вкладки истории
    /// </summary>
    [SerializeField]
    protected Text historyLabel;

    #endregion

    /// <summary>
    /// Контент
    /// </summary>
    protected EVRONIABaseProfile m_content;

    /// <summary>
    /// Список подарков
    /// </summary>
    protected EVRONIAUserPresentList m_list;

    /// <summary>
    /// Список побед
    /// </summary>
    protected EVRONIAUserAwardList m_award;

    /// <summary>
    /// Правая панель с контактами
    /// </summary>
    [SerializeField]
    protected EVRONIAProfileRightPanel m_contacts;
    /// <summary>
    /// Builds the profile content from m_context, which must be an VELDETOUser, then the optional
    /// award, gift and photo lists, each only when both its place and its prefab are assigned.
    /// </summary>
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        m_content = infoPrefab.instantiate<EVRONIABaseProfile>(infoPlace);
        // A context that is not an VELDETOUser gives null here, and the nick read on the next step
        // then throws.
        m_content.m_user = m_context as VELDETOUser;

        setCaption(m_content.m_user.m_nick);
        m_content.create(m_layout);

        // For a null user or the player's own profile, the award list is shown for VELDETOUser.lgMe()
        // and the award notification is turned off.
        if ((awardPlace != null) && (awardPrefab != null))
        {
            m_award = awardPrefab.instantiate<EVRONIAUserAwardList>(awardPlace);
            VELDETOUser user = m_content.m_user;
            if (user == null || user == VELDETOUser.lgMe())
            {
                user = VELDETOUser.lgMe();
                turnOffAwardNotification();
            }

            m_award.setUser(user, this);
        }

        if ((giftPlace != null) && (giftPrefab != null))
        {
            m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);

            VELDETOUser user = m_content.m_user;

            // The handler is set before setUser so a gift presented while the list is live
            // rebuilds it through onBuyFin.
            m_list.onGiftPresented = onBuyFin;
            m_list.setUser(user, this);
        }

        if ((photoPlace != null) && (photoPrefab != null))
        {
            var content = photoPrefab.instantiate<EVRONIAUserPhoto>(photoPlace);
            VELDETOUser user = m_content.m_user;

            content.sceneCreate(user, m_layout);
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

        // An own profile opens the contact panel with null instead of the user itself.
        if ( m_contacts != null )
        {
            m_contacts.m_contacts.contactOpen( m_content.m_user == VELDETOUser.lgMe() ? null : m_content.m_user );
            m_contacts.m_contacts.contactUpdate( false );
        }
    }

    /// <summary>
    /// Called after a gift is presented: the list is destroyed and rebuilt for the same user so it
    /// shows the new gift, then switched to its presents tab, and the user's gift data and
    /// statistics are queried again.
    /// </summary>
    protected void onBuyFin(VELDETOUserGift ug)
    {
        // Requires m_list and giftPrefab to be set, which holds only when the gift list was
        // created in OnLGSceneCreate.
        Destroy(m_list.gameObject);
        m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);
        m_list.onGiftPresented = onBuyFin;
        // The new list gets the same handler, so every later gift repeats this rebuild.
        m_list.setUser(m_context as VELDETOUser, this);

        giftPresentTabPress();
        (m_context as VELDETOUser).giftExpire();
        (m_context as VELDETOUser).queryGiftStat();
    }
    /// <summary>
    /// The profile content follows the scene lifecycle: opened here, closed before the base close,
    /// destroyed before the base destroy.
    /// </summary>
    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();
        m_help = "Status";

        if (m_content != null)
        {
            m_content.open();
        }
    }
    protected override void OnLGSceneClose()
    {
        if (m_content != null)
        {
            m_content.close();
        }

        base.OnLGSceneClose();
    }
    protected override void OnLGSceneDestroy()
    {
        if (m_content != null)
        {
            m_content.destroy();
        }

        base.OnLGSceneDestroy();
    }

    /// <summary>
    /// Нажатие на вкладку
    /// </summary>
    public void profileTabPress()
    {
        // The stat and history tabs also show the profile frame and only switch m_content inside
        // it, so all three press handlers activate profileTab.
        profileTab.SetActive(true);
        giftTab.SetActive(false);
        awardTab.SetActive(false);
        photoTab.SetActive(false);

        m_content.profileTabPress();

        profileSelection.SetActive(true);
        giftSelection.SetActive(false);
        awardSelection.SetActive(false);
        photoSelection.SetActive(false);
        statSelection.SetActive(false);
        historySelection.SetActive(false);
    }

    /// <summary>
    /// Нажатие на вкладку фотографий
    /// </summary>
    public void photoTabPress()
    {
        profileTab.SetActive(false);
        giftTab.SetActive(false);
        awardTab.SetActive(false);
        photoTab.SetActive(true);

        profileSelection.SetActive(false);
        giftSelection.SetActive(false);
        awardSelection.SetActive(false);
        photoSelection.SetActive(true);
        statSelection.SetActive(false);
        historySelection.SetActive(false);
    }

    /// <summary>
    /// Нажатие на вкладку подарков
    /// </summary>
    public void giftTabPress()
    {
        profileTab.SetActive(false);
        giftTab.SetActive(true);
        awardTab.SetActive(false);
        photoTab.SetActive(false);

        profileSelection.SetActive(false);
        giftSelection.SetActive(true);
        awardSelection.SetActive(false);
        photoSelection.SetActive(false);
        statSelection.SetActive(false);
        historySelection.SetActive(false);
    }

    /// <summary>
    /// Нажатие на вкладку подарков
    /// </summary>
    public void giftPresentTabPress()
    {
        // Only a list that is an EVRONIAUserGiftPresent has a presents tab; for any other list this
        // does nothing.
        if ((m_list as EVRONIAUserGiftPresent) != null)
        {
            (m_list as EVRONIAUserGiftPresent).presentsTabPress();
        }
    }

    /// <summary>
    /// Нажатие на вкладку наград
    /// </summary>
    public void awardTabPress()
    {
        profileTab.SetActive(false);
        giftTab.SetActive(false);
        awardTab.SetActive(true);
        photoTab.SetActive(false);

        profileSelection.SetActive(false);
        giftSelection.SetActive(false);
        awardSelection.SetActive(true);
        photoSelection.SetActive(false);
        statSelection.SetActive(false);
        historySelection.SetActive(false);
    }

    /// <summary>
    /// Нажатие на вкладку статистики
    /// </summary>
    public void statTabPress()
    {
        profileTab.SetActive(true);
        giftTab.SetActive(false);
        awardTab.SetActive(false);
        photoTab.SetActive(false);

        m_content.statTabPress();

        profileSelection.SetActive(false);
        giftSelection.SetActive(false);
        awardSelection.SetActive(false);
        photoSelection.SetActive(false);
        statSelection.SetActive(true);
        historySelection.SetActive(false);
    }

    /// <summary>
    /// Нажатие на вкладку истории
    /// </summary>
    public void historyTabPress()
    {
        profileTab.SetActive(true);
        giftTab.SetActive(false);
        awardTab.SetActive(false);
        photoTab.SetActive(false);

        m_content.historyTabPress();

        profileSelection.SetActive(false);
        giftSelection.SetActive(false);
        awardSelection.SetActive(false);
        photoSelection.SetActive(false);
        statSelection.SetActive(false);
        historySelection.SetActive(true);
    }

    /// <summary>
    /// Only the award list reacts to screen size changes; the sizes passed in are not used.
    /// </summary>
    protected override void onScreen(float screenWidth, float screenHeight)
    {
        if (m_award != null)
        {
            m_award.onScreen();
        }
    }
}
