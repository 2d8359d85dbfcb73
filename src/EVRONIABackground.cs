/*
 * Keeps up to three UI images in step with the current application theme. setTheme runs once on
 * start and again each time the theme-change event fires. It picks a grey tint for the colour
 * image from the global flags, dims the art and back images when the background flag is set, and
 * swaps in the theme's sprites. Any image left unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;

/// <summary>
/// Класс фона
/// </summary>
public class EVRONIABackground : EVRONIAObject {
    //------ ИНИЦИАЛИЗАЦИЯ ------//
    #region Init


    public Image m_color;
    public Image m_back;
    public Image m_art;

    /// <summary>
    /// Глобально использовать цвет темы?
    /// </summary>
    public bool m_useThemeColorGlobal;
    /// <summary>
    /// Глобально использовать цвет темы для статус бара?
    /// </summary>
    public bool m_useThemeColorGlobalStatusbar;
    /// <summary>
    /// Глобально использовать цвет темы для нав бара?
    /// </summary>
    public bool m_useThemeColorGlobalNavbar;
    /// <summary>
    /// Глобально использовать цвет темы для тулбара?
    /// </summary>
    public bool m_useThemeColorGlobalToolbar;
    /// <summary>
    /// Глобально использовать цвет темы для бэкграунда?
    /// </summary>
    public bool m_useThemeColorGlobalBackground;

    /// <summary>
    /// The theme is applied straight away because the event only covers later changes.
    /// </summary>
    protected override void onStart() {
        setTheme();
        eventSign("/event/application/theme_change", onTheme);
    }

    private void onTheme(LGEvent e) {
        setTheme();
    }
    #endregion


    //------ ДЕЙСТВИЯ ------//
    #region Actions


    public void setTheme() {
        if (m_color != null) {
            m_color.overrideSprite = LGApplicationBase.themeColorSprite();
            // The flags are tested in a fixed order and the first true one wins. For example, with
            // both m_useThemeColorGlobal and m_useThemeColorGlobalBackground set, the tint is 0.7
            // grey. If no flag is set, m_color keeps its current colour. Statusbar, navbar and
            // toolbar all give the same 0.55 tint.
            if (m_useThemeColorGlobal) {
                m_color.color = new Color(0.7f, 0.7f, 0.7f, 1);
            } else if (m_useThemeColorGlobalBackground) {
                m_color.color = new Color(0.75f, 0.75f, 0.75f, 1);
            } else if (m_useThemeColorGlobalStatusbar) {
                m_color.color = new Color(0.55f, 0.55f, 0.55f, 1);
            } else if (m_useThemeColorGlobalNavbar) {
                m_color.color = new Color(0.55f, 0.55f, 0.55f, 1);
            } else if (m_useThemeColorGlobalToolbar) {
                m_color.color = new Color(0.55f, 0.55f, 0.55f, 1);
            }
            eventSign("/event/application/theme_change", onTheme);
        }
        if (m_art != null) {
            // With the background flag the art is slightly see-through (alpha 0.85); otherwise it
            // is opaque white, so the sprite shows its own colours.
            if (m_useThemeColorGlobalBackground) {
                m_art.color = new Color(0.95f, 0.95f, 0.95f, 0.85f);
            } else {
                m_art.color = Color.white;
            }
            m_art.overrideSprite = LGApplicationBase.themeArtSprite();
            // Sliced lets the theme art stretch along its sprite borders instead of scaling as a
            // whole.
            m_art.type = Image.Type.Sliced;
        }
        if (m_back != null) {
            if (m_useThemeColorGlobalBackground) {
                // The back image gets a lower alpha (0.75) than the art under the same flag.
                m_back.color = new Color(0.95f, 0.95f, 0.95f, 0.75f);
            } else {
                m_back.color = Color.white;
            }
            m_back.overrideSprite = LGApplicationBase.themeBackSprite();
        }
    }


   
    #endregion
}
