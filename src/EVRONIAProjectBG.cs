/*
 * Same icon lookup as the base class, but it toggles the separate BG object instead of m_back. On
 * the fallback path it changes nothing unless the "none" sprite exists, so the previous icon and
 * BG state stay.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Modules.Prefab;

/// <summary>
/// Представление проекта с подложкой
/// </summary>
public class EVRONIAProjectBG : EVRONIAProject {

    /// <summary>
    /// Подложкаs
    /// </summary>
    [SerializeField]
    protected GameObject BG;

	/// <summary>
	/// Конструктор (защищен)
	/// </summary>
    protected EVRONIAProjectBG()
    { }

	/// <summary>
	/// Прикрепить иконку проекта
	/// </summary>
	/// <param name="pid">Идентификатор проекта</param>
    public override void setProject(int pid)
    {
        if (m_tex != null)
        {
            string name = LGConfig.projectIconByProjectId(pid);
            Sprite sp = EVRONIASpriteStorage.getInstance().getSprite("projects", name);
            if (sp != null)
            {
                // BG is shown only for a real project icon and hidden for the fallback.
                BG.SetActive(true);
                m_tex.overrideSprite = sp;
            }else
            {
                Sprite spNone = EVRONIASpriteStorage.getInstance().getSprite("unknown", "ui_project_icon_none");
                if (spNone != null)
                {
                    BG.SetActive(false);
                    m_tex.overrideSprite = spNone;
                }
            }
        }
    }
}
