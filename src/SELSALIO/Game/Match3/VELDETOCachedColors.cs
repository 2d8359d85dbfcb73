/*
 * Turns comma-separated text or an int array into digits 0 to 9 by subtracting, position by
 * position, a key digit built from the static m_logId and m_userId, so both must be set before
 * either method runs. Both methods share getCryptKey and the same per-item formula.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Game.Match3
{
    public class VELDETOCachedColors
    {
        public static int m_userId;
        public static string m_logId;

        public static List<int> decryptFromString(string str)
        {
            string[] strs = str.Split(',');
            List<int> l1 = LGCommon.arrayToListInt(strs);
            char[] cryptKey = getCryptKey(strs.Length);

            List<int> l2 = new List<int>();
            for (int i = 0; i < l1.Count; ++i)
            {
                // The sign is dropped and 10 added so the result stays non-negative: 3 with key
                // digit 7 gives (3 + 10 - 7) % 10 = 6.
                l2.Add((Mathf.Abs(l1[i]) + 10 - LGCommon.stringToInt(cryptKey[i].ToString())) % 10);
            }

            return l2;
        }

        public static List<int> decryptFromArray(int[] arr)
        {
            char[] cryptKey = getCryptKey(arr.Length);

            List<int> l2 = new List<int>();
            for (int i = 0; i < arr.Length; ++i)
            {
                l2.Add((Mathf.Abs(arr[i]) + 10 - LGCommon.stringToInt(cryptKey[i].ToString())) % 10);
            }

            return l2;
        }

        public static char[] getCryptKey(int count)
        {
            int CRYPTKEY = 77398475;
            // The number, m_logId, m_userId and the number again are joined as text; a null
            // m_logId adds nothing.
            string token = CRYPTKEY + m_logId + m_userId + CRYPTKEY.ToString();
            do
            {
                // Doubled at least once until it holds count characters or more, so every index
                // below count exists.
                token += token;
            } while (token.Length < count);
            return token.ToCharArray();

        }
    }
}
