using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;

/// <summary>
/// Lobby tile for a room. Its caption, icon and counter come from m_room, which must be set
/// before update runs.
/// </summary>
public class EVRONIACategoryCollectionRoomCell : EVRONIACategoryCell
{
    public VELDETORoom m_room;

    public override void update()
    {
        CaptionText.text = m_room.m_name;
        // A "-" title in the lobby data hides the caption.
        CaptionText.gameObject.SetActive(!m_room.m_mask2);

        // The icon path names the sprite by its file name, e.g. "icon/game/duel.png" gives "duel".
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
