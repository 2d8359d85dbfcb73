/*
 * Defines the string keys of the match-3 events that are passed to eventSign and eventSend.
 * LGAMatch3 listens to the request keys (window create, start, double, bet add, round, finish) and
 * to eModelTurnEnd from the model. It raises the script and server keys with results from the
 * script and game servers. Senders and listeners share only these constants, so the value is what
 * links them, not the name.
 */
namespace SELSALIO.Game.Match3
{
    public class LGEM
    {
        /// <summary>
        /// eWindowCreate starts script init. eScriptMessage carries a text string. eScriptInit
        /// carries the init info node, which may be null.
        /// </summary>
        public const string eWindowCreate = "/event/m3/script/eWindowCreate";
        public const string eScriptMessage = "/event/m3/script/message";
        public const string eScriptInit = "/event/m3/script/init";
        public const string eMoneyLessBet = "/event/m3/moneyLessBet";


        /// <summary>
        /// Raised by LGAMatch3: eScriptReplace carries init info to resume a game, and
        /// eFirstTurnOfferStart carries the actions string. eScriptStartEnd and eScriptRoundEnd
        /// carry info nodes, and eServerTurnOffer carries the offer's user node.
        /// </summary>
        public const string eScriptReplace = "/event/m3/script/replace";
        public const string eFirstTurnOfferStart = "/event/m3/first/turnOffer/start";
        public const string eScriptStartEnd = "/event/m3/script/start/end";
        public const string eScriptBetAdd = "/event/m3/script/bet/add";
        public const string eScriptRoundEnd = "/event/m3/script/round/end";
        public const string eServerFinishEnd = "/event/m3/server/finish/end";
        public const string eServerTurnOffer = "/event/m3/server/turn/offer";
        public const string eBalancePlus = "/event/m3/eBalancePlus";
        /// <summary>
        /// The value differs from the constant's name, so senders and listeners must use the
        /// constant.
        /// </summary>
        public const string eBalanceNoAnim = "/event/m3/eBalanceMinus";
        /// <summary>
        /// Requests handled by LGAMatch3: eGameRoundSend carries a bool finish flag and
        /// eGameFinishSend an int win. LGAMatch3 reads no data from the start, double and bet-add
        /// events.
        /// </summary>
        public const string eGameStartSend = "/event/m3/eGameStartSend";
        public const string eGameBetAddSend = "/event/m3/eGameBetAddSend";
        public const string eGameDoubleSend = "/event/m3/eGameDoubleSend";
        public const string eGameFinishSend = "/event/m3/eGameFinish";
        public const string eGameRoundSend = "/event/m3/eGameRoundSend";
        public const string eGameFinishServerSend = "/event/m3/eGameFinishServerSend";
        public const string eGameExit = "/event/m3/eGameExit";
        /// <summary>
        /// Sent with 4.0 when a script reply stops the game.
        /// </summary>
        public const string eGameExitDelay = "/event/m3/eGameExitDelay";

        public const string eModelFillBoard = "/event/m3/model/fill/board";
        public const string eInitWindowEnd = "/event/m3/window/init/end";

        /// <summary>
        /// These two keys use a different path prefix from the other keys.
        /// </summary>
        public const string eBoosterAdd = "/event/match3/booster/add";
        public const string eStepPlus = "/event/match3/step/plus";

        public const string eModelSwap = "/event/m3/eModelSwap";
        public const string eModelCascadeResultFirst = "/event/m3/eModelCascadeResultFirst";
        public const string eSwapEnd = "/event/m3/eSwapEnd";
        public const string eModelCascadeResult = "/event/m3/eModelCascadeResult";
        public const string eModelDoubleResult = "/event/m3/eModelDoubleResult";
        public const string eModelTotalClear = "/event/m3/eModelTotalClear";
        /// <summary>
        /// The only model event LGAMatch3 handles. Each one reports a swap to the script server.
        /// </summary>
        public const string eModelTurnEnd = "/event/m3/eModelTurnEnd";
        public const string eModelInsteadStepsResult = "/event/m3/eModelInsteadStepsResult";

        public const string eAnimInsteadStepsBomb = "/event/m3/eAnimInsteadStepsBomb";
        public const string eAnimInsteadStepsBombEnd = "/event/m3/eAnimInsteadStepsBombEnd";
        public const string eAnimCascadeStart = "/event/m3/eAnimCascadeStart";
        public const string eAnimCombStart = "/event/m3/eAnimCombStart";
        public const string eAnimCombScoreEnd = "/event/m3/eAnimCombScoreEnd";
        public const string eAnimOneCellEnd = "/event/m3/eAnimOneCellEnd";
        public const string eAnimLineEnd = "/event/m3/eAnimLineEnd";
        public const string eAnimExplosionEnd = "/event/m3/eAnimExplosionEnd";
        public const string eAnimLightningEnd = "/event/m3/eAnimLightningEnd";
        public const string eAnimCascadeFallEnd = "/event/m3/eAnimCascadeFallEnd";
        public const string eAnimChestScore = "/event/m3/eAnimChestScore";
        public const string eAnimChestTitle = "/event/m3/eAnimChestTitle";
        public const string eAnimChestEnd = "/event/m3/eAnimChestEnd";
        public const string eAnimTurnEnd = "/event/m3/eAnimTurnEnd";
        public const string eAnimTotalClear = "/event/m3/eAnimTotalClear";
        public const string eAnimDoubleResultStart = "/event/m3/eAnimDoubleResultStart";
        public const string eAnimProgressMulti = "/event/m3/eAnimProgressMulti";
        public const string eAnimProgressMultiEnd = "/event/m3/eAnimProgressMultiEnd";
        public const string eAnimGamewin = "/event/m3/eAnimGamewin";
        /// <summary>
        /// The value differs from the constant's name, as with eBalanceNoAnim.
        /// </summary>
        public const string eAnimGamewinEnd = "/event/m3/eAnimDoublewinEnd";
        public const string eTitleShowEnd = "/event/m3/eTitleShowEnd";
        public const string eStartEnd = "/event/m3/start/End";
    }
}
