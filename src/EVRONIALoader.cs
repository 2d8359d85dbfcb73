using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Лоадер (иконка загрузки).
/// </summary>
public class EVRONIALoader : EVRONIAObject
{
    /// <summary>
    /// Assigned in the Inspector; this class does not use it itself.
    /// </summary>
    [SerializeField]
    protected Animator animator;

	/// <summary>
	/// Создать лоадер
	/// </summary>
    public EVRONIALoader()
    { }

}
