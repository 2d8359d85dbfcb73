/*
 * Shows a project icon looked up by project id through the config and the sprite storage. If no
 * sprite exists for the id, it falls back to the generic "none" icon and hides m_back. Nothing
 * changes when m_tex is unassigned.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Modules.Prefab;

/// <summary>
/// Представление проекта
/// </summary>
public class EVRONIAProject : EVRONIAObject
{
    [SerializeField]
    protected UnityEngine.UI.Image m_tex;
	[SerializeField]
	protected UnityEngine.UI.Image m_back;

	/// <summary>
	/// Конструктор (защищен)
	/// </summary>
    protected EVRONIAProject()
    { }

	/// <summary>
	/// Прикрепить иконку проекта
	/// </summary>
	/// <param name="pid">Идентификатор проекта</param>
    public virtual void setProject(int pid)
    {
        if (m_tex != null)
        {
            // The id is first mapped to an icon name, which then keys the "projects" sprite group.
            string name = LGConfig.projectIconByProjectId(pid);
			Sprite sp = EVRONIASpriteStorage.getInstance ().getSprite ("projects", name);
            if (sp != null)
            {
				m_tex.overrideSprite = sp;
				m_back.gameObject.SetActive (true);
            }
            else
            {
				Sprite spNone = EVRONIASpriteStorage.getInstance().getSprite("unknown", "ui_project_icon_none");
				m_tex.overrideSprite = spNone;
				m_back.gameObject.SetActive (false);
            }
        }
    }
}
