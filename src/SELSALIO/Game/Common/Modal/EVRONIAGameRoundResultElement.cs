/*
 * Holds one ranked seat row of the round results modal: position, nick, round and game scores,
 * results, and an optional flag.
 */
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
    public class EVRONIAGameRoundResultElement : MonoBehaviour {
        public Text Pos;
        public Text Nick;
        public Text RoundScore;
        public Text RoundResult;
        public Text GameScore;
        public Text GameResult;
        public EVRONIAFlag Flag;
    }
}
