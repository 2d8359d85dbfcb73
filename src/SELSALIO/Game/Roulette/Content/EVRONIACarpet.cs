/*
 * Paints the table carpet material from the current theme on start and again on every theme change
 * event. paintCarpet sets the art texture, a tint and a specular colour on the shared
 * LGRouletteCommonModule.carpet material, then assigns that material to this object's renderer.
 * The tint comes from the first pixel of the theme colour sprite, or from a fixed default when
 * that texture is missing or unreadable.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Modules;
using SELSALIO.Game.Roulette.Convention;

namespace SELSALIO.Game.Roulette.Content
{
    public class EVRONIACarpet : EVRONIAObject
    {
        public static Color m_colorDefault = new Color(0f, 0.5f, 0.547f, 1f);
        protected override void onStart()
        {
            base.onStart();
            paintCarpet();
            eventSign("/event/application/theme_change", onTheme);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/application/theme_change", onTheme);
            base.onRetire();
        }

        protected void paintCarpet()
        {
            Debug.LogWarning("paintCarpet");
            // Without an art texture the material is left as it was.
            if (LGApplicationBase.themeArtSprite() == null || LGApplicationBase.themeArtSprite().texture == null)
                return;
            LGRouletteCommonModule.carpet.mainTexture = LGApplicationBase.themeArtSprite().texture;
            if (LGApplication.app().isPc())
            {
                // On PC the tint is darkened by 0.35 and the specular colour lightened by 0.05;
                // other platforms darken both, by 0.3 and 0.1. The material is shared, so every
                // renderer using it changes.
                LGRouletteCommonModule.carpet.color = colorFromThemeColorSprite() - new Color(0.35f, 0.35f, 0.35f);
                LGRouletteCommonModule.carpet.SetColor("_SpecColor", colorFromThemeColorSprite() + new Color(0.05f, 0.05f, 0.05f));
            }
            else
            {
                LGRouletteCommonModule.carpet.color = colorFromThemeColorSprite() - new Color(0.3f, 0.3f, 0.3f);
                LGRouletteCommonModule.carpet.SetColor("_SpecColor", colorFromThemeColorSprite() - new Color(0.1f, 0.1f, 0.1f));
            }
            // Repeat wrapping lets the texture tile when UVs go beyond 0..1.
            LGRouletteCommonModule.carpet.mainTexture.wrapMode = TextureWrapMode.Repeat;
            GetComponent<MeshRenderer>().sharedMaterial = LGRouletteCommonModule.carpet;
        }

        private void onTheme(LGEvent e)
        {
            paintCarpet();
        }

        private Color colorFromThemeBackSprite()
        {
            // GetPixel needs a readable texture, hence the isReadable test; (0,0) is the
            // bottom-left pixel.
            if (LGApplicationBase.themeBackSprite() != null && LGApplicationBase.themeBackSprite().texture != null && LGApplicationBase.themeBackSprite().texture.isReadable)
            {
                return LGApplicationBase.themeBackSprite().texture.GetPixel(0, 0);
            }

            return m_colorDefault;
        }

        private Color colorFromThemeArtSprite()
        {
            if (LGApplicationBase.themeArtSprite() != null && LGApplicationBase.themeArtSprite().texture != null && LGApplicationBase.themeArtSprite().texture.isReadable)
            {
                return LGApplicationBase.themeArtSprite().texture.GetPixel(0, 0);
            }

            return m_colorDefault + new Color(0.3f, 0.3f, 0.3f);
        }

        /// <summary>
        /// The fallback raises m_colorDefault by 0.2 per channel, giving red, green and blue of
        /// 0.2, 0.7 and 0.747.
        /// </summary>
        private Color colorFromThemeColorSprite()
        {
            if (LGApplicationBase.themeColorSprite() != null && LGApplicationBase.themeColorSprite().texture != null && LGApplicationBase.themeColorSprite().texture.isReadable)
            {
                return LGApplicationBase.themeColorSprite().texture.GetPixel(0, 0);
            }

            return m_colorDefault + new Color(0.2f, 0.2f, 0.2f);
        }
    }
}
