using UnityEngine;

/// <summary>
/// Расширения для устанвовки прозрачности
/// </summary>
public static class EVRONIARectTransformAlphaExtension
{
	/// <summary>
	/// Расширение для устанвовки прозрачности элемента
	/// </summary>
	/// <param name="trans">Элемент</param>
	/// <param name="newAlpha">Новое значение прозрачности</param>
    public static float setAlpha(this RectTransform trans, float newAlpha)
    {
        // Adds a CanvasGroup when none exists, which changes the whole subtree's alpha, not just
        // this element's.
        CanvasGroup canvasGroup = trans.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = trans.gameObject.AddComponent<CanvasGroup>();
        }

        canvasGroup.alpha = newAlpha;
        // Returns the value the group actually stores, which can differ from the value passed in.
        return canvasGroup.alpha;
    }

	/// <summary>
	/// Расширение для получения прозрачности элемента
	/// </summary>
	/// <param name="trans">Элемент</param>
    public static float getAlpha(this RectTransform trans)
    {
        CanvasGroup canvasGroup = trans.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            // With no CanvasGroup present, the element counts as fully opaque.
            return 1;
        }

        return canvasGroup.alpha;
    }

	/// <summary>
	/// Расширение для устанвовки прозрачности графики
	/// </summary>
	/// <param name="gr">Графика</param>
	/// <param name="newAlpha">Новое значение прозрачности</param>
	public static float setAlpha(this UnityEngine.UI.Graphic gr, float newAlpha)
    {
        return setAlpha(gr.rectTransform, newAlpha);
    }

	/// <summary>
	/// Расширение для получения прозрачности графики
	/// </summary>
	/// <param name="gr">Графика</param>
	public static float getAlpha(this UnityEngine.UI.Graphic gr)
    {
        return getAlpha(gr.rectTransform);
    }
}
