/*
 * Carries the Text on which a table chip shows a seat's bet.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARouletteTableChip : MonoBehaviour
    {
        public Text m_text;
    }
}
