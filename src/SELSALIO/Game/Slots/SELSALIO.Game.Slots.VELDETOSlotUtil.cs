/*
 * Formats numbers for slot displays. points() groups a score's digits by threes with spaces and
 * turns zero into "0" or an empty string. moneyShort() shortens amounts to whole thousands or
 * millions.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots
{
    public class VELDETOSlotUtil
    {
        public static string points(object pnt, bool showNull = false)
        {
            // Zero is detected by its ToString text, which matches int, long, float and double
            // zeros. With showNull it prints as "0"; without it, as an empty string.
            if (showNull)
            {
                if (pnt.ToString() == "0" || pnt.ToString() == "0.0" || pnt.ToString() == "0f" || pnt.ToString() == "0F")
                {
                    return "0";
                }
            }
            if (!showNull)
            {
                if (pnt.ToString() == "0" || pnt.ToString() == "0.0" || pnt.ToString() == "0f" || pnt.ToString() == "0F")
                {
                    return "";
                }
            }
            string total = "";
            if (pnt is int)
            {
                // The spaces in the format are literal, so a short number can begin with one or
                // two of them. For example, 12 becomes two spaces then "12", and 1234 becomes " 1
                // 234". Float and double values are rounded to whole numbers.
                total = ((int)pnt).ToString("### ### ##0");
            }
            else if (pnt is double)
            {
                total = ((double)pnt).ToString("### ### ##0");
            }
            else if (pnt is float)
            {
                total = ((float)pnt).ToString("### ### ##0");
            }
            else if (pnt is long)
            {
                total = ((long)pnt).ToString("### ### ##0");
            }
            else
            {
                // Any other type uses the current culture's group separator instead of spaces.
                total = string.Format("{0:#,#}", pnt);
            }
            // Each of the two passes removes one leading space left by the format.
            if (total.Length > 1)
            {
                if (total.Substring(0, 1) == " ")
                {
                    total = total.Substring(1);
                }
            }
            if (total.Length > 1)
            {
                if (total.Substring(0, 1) == " ")
                {
                    total = total.Substring(1);
                }
            }
            return total;
        }

        /// <summary>
        /// Integer division truncates: 1999999 gives "1M" and 1500 gives "1K". Negative amounts are
        /// returned in full.
        /// </summary>
        public static string moneyShort(int num)
        {
            if (num >= 1000000)
            {
                return (num / 1000000).ToString() + "M";
            }
            else if (num >= 1000)
            {
                return (num / 1000).ToString() + "K";
            }
            else
            {
                return num.ToString();
            }
        }
        /// <summary>
        /// Same thresholds and truncation as the int version, applied to long values.
        /// </summary>
        public static string moneyShort(long num)
        {
            if (num >= 1000000)
            {
                return (num / 1000000).ToString() + "M";
            }
            else if (num >= 1000)
            {
                return (num / 1000).ToString() + "K";
            }
            else
            {
                return num.ToString();
            }
        }

    }
}
