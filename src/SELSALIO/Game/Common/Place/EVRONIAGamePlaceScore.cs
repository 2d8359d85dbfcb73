using UnityEngine.UI;

/// <summary>
/// A seat's score plate: up to three labels, which the seat uses for game, round and order score.
/// </summary>
public class EVRONIAGamePlaceScore : EVRONIAObject
{
	public Text m_label1;
	public Text m_label2;
	public Text m_label3;
}
