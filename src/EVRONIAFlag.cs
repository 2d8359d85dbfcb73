/*
 * Shows a flag image chosen by number from the "flag" group of the sprite storage. It tries the
 * key "c<number>" first, then "flag_<number>", and clears the override sprite if neither is found.
 * A static switch shared by all instances can hide every flag by making its colour transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Modules.Prefab;

/// <summary>
/// Флаг
/// </summary>
public class EVRONIAFlag : EVRONIAObject
{
	/// <summary>
	/// Отключить отображение
	/// </summary>
    private static bool s_disable = false;
    [SerializeField]
    protected Image m_mainFlag;
	/// <summary>
	/// Конструктор (защищен)
	/// </summary>
    protected EVRONIAFlag()
    { }

	/// <summary>
	/// Отключить отображение для всех
	/// </summary>
    public static void disable()
    {
        // Being static, this hides every flag instance, including ones created later.
        s_disable = true;
    }

	/// <summary>
	/// Сменить флаг
	/// </summary>
	/// <param name="country">Номер отображаемой картинки</param>
    public void setFlag(int country)
    {
        if (s_disable)
        {
            // Only the tint hides the flag here; the sprite lookup below still runs and assigns a
            // sprite.
            m_mainFlag.color = Color.clear;
        }
        // For example, country 7 looks up "c7" and then "flag_7".
        string icon = "c" + country.ToString();
        if (EVRONIASpriteStorage.getInstance().getSprite("flag", icon) != null)
        {
            if (m_mainFlag != null)
            {
                m_mainFlag.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("flag", icon);
            }
        }
        else
        {
            icon = "flag_" + country.ToString();
            if (EVRONIASpriteStorage.getInstance().getSprite("flag", icon) != null)
            {
                if (m_mainFlag != null)
                {
                    m_mainFlag.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("flag", icon);
                }
            }
            else { 
                if (m_mainFlag != null)
                {
                    // A null override makes the Image fall back to its own assigned sprite.
                    m_mainFlag.overrideSprite = null;
                }
            }
        }
    }
}
