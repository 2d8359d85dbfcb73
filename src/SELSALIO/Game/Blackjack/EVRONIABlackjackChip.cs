using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack
{
    /// <summary>
    /// Holds the label that EVRONIABlackjackChipStackBet fills with a chip amount.
    /// </summary>
    public class EVRONIABlackjackChip : MonoBehaviour
    {
        public Text m_text;
    }
}
