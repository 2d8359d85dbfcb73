/*
 * Derives a theme color and several shade variants of it. themeColor() reads pixel (0,0) of the
 * application's theme sprite on first use, or falls back to m_colorDefault when the sprite or its
 * texture is missing or unreadable. On that first use it also creates one instance that listens
 * for application theme changes. On each such change the color is re-read and
 * eventAfterThemeChange is sent. The variant methods convert the base color with RGBToHSV, shift
 * saturation and value by fixed steps, and convert back with HSVtoRGB. In between, a Color's r, g
 * and b hold hue in degrees, saturation and value.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;

namespace SELSALIO.Game.Poker
{
	public class VELDETOPokerColor: LGObject
	{
		public static Color m_colorDefault = new Color(0.008f, 0.346f, 0.9f, 1.0f);
		public const string eventAfterThemeChange = "/event/poker/theme_change";

		public const float uiRollAlpha = 0.5f;
		public const float uiRollLightness = 0.6f;
		public const float uiBackLightness = 0.8f;
		/// <summary>
		/// Color.clear means "not read yet", so themeColor() re-reads for as long as the value is
		/// still clear.
		/// </summary>
		public static Color m_themeColor = Color.clear;

		public static VELDETOPokerColor m_single;
		public static Color themeColor()
		{
			if (m_themeColor == Color.clear)
			{
				themeColorDefineFromReadableTexture();
				// The listener instance and its subscription are made once, on the first lazy load
				// that finds m_single null.
				if (m_single == null)
				{
					m_single = new VELDETOPokerColor();
					LGEventManager.manager().eventSign(m_single,
						"/event/application/theme_change", m_single.onTheme);
				}
			}
			return m_themeColor;
		}

		protected void onTheme(LGEvent e)
		{
			themeColorDefineFromReadableTexture();
			eventSend(eventAfterThemeChange);
		}

		private static void themeColorDefineFromReadableTexture()
		{
			if ((LGApplicationBase.themeColorSprite() != null) &&
				 (LGApplicationBase.themeColorSprite().texture != null) &&
				 (LGApplicationBase.themeColorSprite().texture.isReadable == true))
			{
				// Only the bottom-left pixel (0,0) of the texture is sampled.
				m_themeColor = LGApplicationBase.themeColorSprite().texture.GetPixel(0, 0);
			}
			else
			{
				m_themeColor = m_colorDefault;
			}
		}

		private static void themeColorDefineFromUnreadableTexture()
		{
			Texture2D tex = LGApplicationBase.themeColorSprite().texture;
			Texture2D tex2 = new Texture2D(tex.width, tex.height, tex.format, false);
			Graphics.CopyTexture(tex, tex2);
			m_themeColor = tex2.GetPixel(0, 0);
		}

		/// <summary>
		/// Returns Color.clear unchanged when the base color is clear. Saturation above 0.4 goes to
		/// full, saturation between 0.04 and 0.4 rises by 0.5, and value drops by 0.05. For
		/// example, HSV (200, 0.3, 0.9) becomes (200, 0.8, 0.85).
		/// </summary>
		public static Color themeColorSated()
		{
			Color color = themeColor();
			if (color == Color.clear)
			{
				return Color.clear;
			}
			Color result = RGBToHSV(color);
			if (result.g > 0.4)
			{ result.g = 1.0f; }
			else if (result.g > 0.04)
			{ result.g += 0.5f; }
			result.b -= 0.05f;
			return HSVtoRGB(result);
		}
		/// <summary>
		/// Saturation follows the same steps as themeColorSated. Value moves toward the middle:
		/// dark values gain, and bright ones lose more the brighter they are, so 0.9 becomes 0.5.
		/// Hue then turns by 2 degrees.
		/// </summary>
		public static Color themeColorSuperSated()
		{
			Color color = themeColor();
			if (color == Color.clear)
			{
				return Color.clear;
			}
			Color result = RGBToHSV(color);
			if (result.g > 0.4)
			{ result.g = 1.0f; }
			else if (result.g > 0.04)
			{ result.g += 0.5f; }
			//b
			if (result.b < 0.4f)
			{ result.b += 0.15f; }
			else if (result.b < 0.55f)
			{ result.b += 0.05f; }
			else if (result.b < 0.65f)
			{ result.b -= 0.05f; }
			else if (result.b < 0.75f)
			{ result.b -= 0.15f; }
			else if (result.b < 0.88f)
			{ result.b -= 0.28f; }
			else
			{ result.b -= 0.40f; }
			//r
			result.r += 2.0f;
            return HSVtoRGB(result);
		}
		/// <summary>
		/// Value rises by 0.55 down to 0.12 depending on its band, with no step at 0.88 or above.
		/// Then 0.05 comes off, so 0.5 becomes 0.95 and then 0.9. Saturation at or below 0.04 is
		/// set to 0, making near-grey colors fully grey.
		/// </summary>
		public static Color themeColorLight()
		{
			Color color = themeColor();
			if (color == Color.clear)
			{
				return Color.clear;
			}
			Color result = RGBToHSV(color);
			//b			
			if (result.b < 0.4f)
			{ result.b += 0.55f; }
			else if (result.b < 0.55f)
			{ result.b += 0.45f; }
			else if (result.b < 0.65f)
			{ result.b += 0.35f; }
			else if (result.b < 0.75f)
			{ result.b += 0.25f; }
			else if (result.b < 0.88f)
			{ result.b += 0.12f; }
			//g
			if (result.g <= 0.04f)
			{ result.g = 0.0f; }
			result.b -= 0.05f;
			return HSVtoRGB(result);
		}
		/// <summary>
		/// Uses the same value steps as themeColorLight but without the final 0.05 cut. Saturation
		/// rises by 0.3 below 0.6 and goes to full from 0.6 up. Hue turns back 11 degrees.
		/// </summary>
		public static Color themeColorSuperLight()
		{
			Color color = themeColor();
			if (color == Color.clear)
			{
				return Color.clear;
			}
			Color result = RGBToHSV(color);
			//b			
			if (result.b < 0.4f)
			{ result.b += 0.55f; }
			else if (result.b < 0.55f)
			{ result.b += 0.45f; }
			else if (result.b < 0.65f)
			{ result.b += 0.35f; }
			else if (result.b < 0.75f)
			{ result.b += 0.25f; }
			else if (result.b < 0.88f)
			{ result.b += 0.12f; }
			//g
			if (result.g <= 0.04f)
			{ result.g = 0.0f; }
			else if (result.g < 0.6f)
			{ result.g += 0.3f; }
			else
			{ result.g = 1.0f; }
			//r
			result.r -= 11.0f;
			return HSVtoRGB(result);
		}
		/// <summary>
		/// Saturation over 0.7 drops by 0.3, and over 0.53 by 0.2; value always drops by 0.15. For
		/// example, (h, 0.8, 0.9) gives (h, 0.5, 0.75).
		/// </summary>
		public static Color themeColorDim()
		{
			Color color = themeColor();
			if (color == Color.clear)
			{
				return Color.clear;
			}
			Color result = RGBToHSV(color);
			if (result.g > 0.7f)
			{ result.g -= 0.3f; }
			else if (result.g > 0.53f)
			{ result.g -= 0.2f; }
			result.b -= 0.15f;
			return HSVtoRGB(result);
		}
		/// <summary>
		/// Saturation is set to a fixed lower level by band: over 0.53 becomes 0.25, over 0.38
		/// becomes 0.2, over 0.25 becomes 0.15. Lower saturations, hue and value are unchanged.
		/// </summary>
		public static Color themeColorDiscolor()
		{
			Color color = themeColor();
			if (color == Color.clear)
			{
				return Color.clear;
			}
			Color result = RGBToHSV(color);
			if (result.g > 0.53f)
			{ result.g = 0.25f; }
			else if (result.g > 0.38f)
			{ result.g = 0.2f; }
			else if (result.g > 0.25f)
			{ result.g = 0.15f; }
			return HSVtoRGB(result);
		}
		/// <summary>
		/// Returns hue in degrees 0 to 360 in r, saturation in g and value in b. Pure red (1, 0, 0)
		/// gives max 1, delta 1, h 0, s 1, v 1.
		/// </summary>
		public static Color RGBToHSV(Color clr)
		{
			float r = clr.r;
			float g = clr.g;
			float b = clr.b;

			float max = clr.maxColorComponent;
			float min = Mathf.Min(clr.r, clr.g, clr.b);

			float v = max;
			float delta = max - min;
			// A zero max is nudged above 0 only for the saturation division; v already holds the
			// true value of 0.
			if (max == 0.0f)
				max = 0.00001f;
			float s = delta / max; //SATURATION
			float h = 0.0f;
			if (r == max)
				h = (g - b) / delta;
			else if (g == max)
				h = 2.0f + (b - r) / delta;
			else
				h = 4.0f + (r - g) / delta;
			h *= 60.0f;
			if (h < 0.0f)
				h += 360.0f;
			return new Color(h, s, v);
		}
		/// <summary>
		/// Expects hue in degrees in r, saturation in g and value in b, as produced by RGBToHSV.
		/// </summary>
		public static Color HSVtoRGB(Color clr)
		{
			float r, g, b;
			float h = clr.r;
			float s = clr.g;
			float v = clr.b;
			// Zero saturation has no hue, so the result is grey at brightness v.
			if (s == 0.0f)
			{
				r = v;
				g = v;
				b = v;
				return new Color(r, g, b);
			}
			// hue / 60 selects one of six sectors, and f is the position inside that sector. Hue
			// 200 gives 3.333, so i = 3 and f = 0.333.
			h /= 60.0f;
			int i = Mathf.FloorToInt(h);
			float f = h - i;
			float p = v * (1.0f - s);
			float q = v * (1.0f - (s * f));
			float t = v * (1.0f - (s * (1.0f - f)));
			// Sector 5, and any index outside 0 to 4, falls to the default case of r = v, g = p, b
			// = q.
			switch (i)
			{
				case 0: r = v; g = t; b = p; break;
				case 1: r = q; g = v; b = p; break;
				case 2: r = p; g = v; b = t; break;
				case 3: r = p; g = q; b = v; break;
				case 4: r = t; g = p; b = v; break;
				default: r = v; g = p; b = q; break;
			}
			return new Color(r, g, b);
		}
	}
}//SELSALIO.Game.Poker
