/*
 * Paints the blackjack table carpet from the current theme and repaints it whenever the theme
 * changes. onStart paints once and subscribes to the theme-change event, and onRetire unsubscribes
 * before the base cleanup. Painting edits the shared carpet material held by
 * LGBlackjackCommonModule and assigns it to this mesh, so every renderer using that material
 * changes too.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using UnityEngine;

namespace SELSALIO.Game.Blackjack.Content
{
    public class EVRONIACarpet : EVRONIAObject
    {
        public static Color m_colorDefault = new Color(0.0f, 0.5f, 0.547f, 1.0f);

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
            LGBlackjackCommonModule.carpet.mainTexture = LGApplicationBase.themeArtSprite().texture; // table
            if (LGApplication.app().isPc())
            {
                // The tint is the theme color sprite's sampled pixel, darkened by 0.15 on PC and
                // by 0.3 elsewhere. With no readable sprite, the fallback RGB (0.2, 0.7, 0.747)
                // becomes (0.05, 0.55, 0.597) on PC.
                LGBlackjackCommonModule.carpet.color = colorFromThemeColorSprite() - new Color(0.15f, 0.15f, 0.15f);
                LGBlackjackCommonModule.carpet.SetColor("_SpecColor", colorFromThemeColorSprite() + new Color(0.15f, 0.15f, 0.15f));
            }
            else
            {
                LGBlackjackCommonModule.carpet.color = colorFromThemeColorSprite() - new Color(0.3f, 0.3f, 0.3f);
                LGBlackjackCommonModule.carpet.SetColor("_SpecColor", colorFromThemeColorSprite() - new Color(0.1f, 0.1f, 0.1f));
            }
            // Sets the wrap mode on the theme texture object itself, so it also applies wherever
            // else that texture is used.
            LGBlackjackCommonModule.carpet.mainTexture.wrapMode = TextureWrapMode.Repeat;
            GetComponent<MeshRenderer>().sharedMaterial = LGBlackjackCommonModule.carpet;
        }

        void onTheme(LGEvent e)
        {
            paintCarpet();
        }

        Color colorFromThemeBackSprite()
        {
            // GetPixel needs a texture with read access, so a missing or unreadable sprite falls
            // back to a color built from m_colorDefault. Only the bottom-left pixel is sampled.
            if (LGApplicationBase.themeBackSprite() != null && LGApplicationBase.themeBackSprite().texture != null && LGApplicationBase.themeBackSprite().texture.isReadable)
                return LGApplicationBase.themeBackSprite().texture.GetPixel(0, 0);

            return m_colorDefault;
        }

        Color colorFromThemeArtSprite()
        {
            if (LGApplicationBase.themeArtSprite() != null && LGApplicationBase.themeArtSprite().texture != null && LGApplicationBase.themeArtSprite().texture.isReadable)
                return LGApplicationBase.themeArtSprite().texture.GetPixel(0, 0);

            return m_colorDefault + new Color(0.3f, 0.3f, 0.3f);
        }

        Color colorFromThemeColorSprite()
        {
            if (LGApplicationBase.themeColorSprite() != null && LGApplicationBase.themeColorSprite().texture != null && LGApplicationBase.themeColorSprite().texture.isReadable)
                return LGApplicationBase.themeColorSprite().texture.GetPixel(0, 0);

            return m_colorDefault + new Color(0.2f, 0.2f, 0.2f);
        }
    }
}
