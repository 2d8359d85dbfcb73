/*
 * Turns integers read from a comma-separated string or an array back into color indices. At each
 * position it subtracts one digit of a key and takes the result modulo colors + 1. The key is
 * built from a fixed number and the static m_logId and m_userId, so those fields must be set
 * before decrypting.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Solreria.Triplets
{
  #region VELDETOCachedColors

  public class VELDETOCachedColors
  {
    public static int m_userId;
    public static string m_logId;
    #region public methods

    #region get
    public static List<int> decryptFromString(string str, int colors)
    {
      string[] strArray = (string[])str.Split(',');
      List<int> encryptedList = LGCommon.arrayToListInt(strArray);

      // The key is requested with the token count as its length, so every position i has a key
      // character.
      char[] chars = VELDETOCachedColors.getCryptKey(strArray.Length);
      List<int> decryptedList = new List<int>();
      for (int i = 0; i < encryptedList.Count; i++)
      {
        // For example, with colors 3, value 2 and key digit 5 this gives (2 + 4 - 5) % 4 = 1;
        // adding colors + 1 keeps the difference non-negative while the digit is at most |value| +
        // colors + 1.
        decryptedList.Add( ((Mathf.Abs(encryptedList[i]) + (colors + 1)) - LGCommon.stringToInt(chars[i].ToString())) % (colors + 1));
      }
      return decryptedList;
    }

    public static List<int> decryptFromArray(int[] arr, int colors)
    {
      char[] chars = VELDETOCachedColors.getCryptKey(arr.Length);
      List<int> decryptedList = new List<int>();
      for (int i = 0; i < arr.Length; i++)
      {
        decryptedList.Add(
          ((Mathf.Abs(arr[i]) + (colors + 1)) - LGCommon.stringToInt(chars[i].ToString())) % (colors + 1));
      }
      return decryptedList;
    }

    public static char[] getCryptKey(int count)
    {
      int num = 77398475;
      string text = num.ToString()+ VELDETOCachedColors.m_logId + VELDETOCachedColors.m_userId + num.ToString();
      do
      {
        // Because this is a do-while loop, the seed text is always doubled at least once, even
        // when it is already longer than count.
        text += text;
      }
      while (text.Length < count);
      return text.ToCharArray();
    }
    #endregion
    #endregion
  }

  #endregion
}
