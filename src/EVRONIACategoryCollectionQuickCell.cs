using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;

/// <summary>
/// Lobby tile for a quick game in a room: the main press starts the quick game named by m_key,
/// the second press (OnButtonPress2) opens the room itself.
/// </summary>
public class EVRONIACategoryCollectionQuickCell : EVRONIACategoryCell
{
    public VELDETORoom m_room;
    public string m_key;

    public OnButtonPressDelegate OnButtonPress2;

    public void onButtonPress2()
    {
        if (OnButtonPress2 != null)
        {
            OnButtonPress2(this);
        }
    }

    public override void update()
    {
        // Quick captions use the same keys as the room's quick buttons: "games.<handle>_<key>".
        CaptionText.text = localizable("games." + m_room.m_handle + "_" + m_key, m_room.m_name);
        CaptionText.gameObject.SetActive(!m_room.m_mask2);

        if (m_room.m_icon != null && m_room.m_icon.Length > 0)
        {
            string[] parts = m_room.m_icon.Split('/');
            Sprite icon = EVRONIASpriteStorage.getInstance().getSprite("icons", parts[parts.Length - 1].Split('.')[0]);
            if (icon != null)
                setImages(icon, m_room.m_mask);
        }

        setCounter(m_room.m_userCount);
    }
}
