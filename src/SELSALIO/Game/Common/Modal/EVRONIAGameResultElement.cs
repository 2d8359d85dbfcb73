/*
 * Holds one seat row of the game results modal: position, nick, cash, result, rating change, final
 * rating and an optional flag.
 */
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameResultElement : MonoBehaviour {
        public Text Pos;
        public Text Nick;
        public Text CashWin;
        public Text GameResult;
        public Text RatingChange;
        public Text RatingFinal;
        public EVRONIAFlag Flag;
    }
}
