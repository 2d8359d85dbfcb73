using UnityEngine;
using System.Globalization;

/// <summary>
/// Утилита для работы с цветом в формате rrggbb
/// </summary>
public class EVRONIAColor
{
	/// <summary>
	/// Преобразовать из строки в цвет
	/// </summary>
	/// <param name="a">Цвет</param>
    public static Color Parse(string a)
    {
        // Six characters are read as rrggbb; seven are read as #rrggbb, and the first character is
        // skipped without being checked.
        if (a.Length == 6)
        {
            // Each pair becomes 0..1; for example "B2" is 178, and 178/255 is about 0.698.
            // Characters that are not hex make int.Parse throw.
            float r = int.Parse(a.Substring(0, 2), NumberStyles.HexNumber)/255.0f;
            float g = int.Parse(a.Substring(2, 2), NumberStyles.HexNumber)/255.0f;
            float b = int.Parse(a.Substring(4, 2), NumberStyles.HexNumber)/255.0f;
            return new Color(r, g, b);
        }
        else if(a.Length == 7)
        {
            float r = int.Parse(a.Substring(1, 2), NumberStyles.HexNumber) / 255.0f;
            float g = int.Parse(a.Substring(3, 2), NumberStyles.HexNumber) / 255.0f;
            float b = int.Parse(a.Substring(5, 2), NumberStyles.HexNumber) / 255.0f;
            return new Color(r, g, b);
        }
        else
        {
            // Any other length logs the error and falls back to opaque white. A null string throws
            // before reaching here.
            Debug.LogError("Color Parse Error! Use #XXXXXX format. Input string = " + a);
            return Color.white;
        }
    }

	/// <summary>
	/// Цвет правильного ответа
	/// </summary>
    public static Color RightAnswer
    {
        get
        {
            return Parse("#B2FF59");
        }
    }

	/// <summary>
	/// Цвет неправильного ответа
	/// </summary>
    public static Color WrongAnswer
    {
        get
        {
            return Parse("#FF6E40");
        }
    }
}
