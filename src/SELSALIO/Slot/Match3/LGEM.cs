/*
 * Defines string constants naming match-3 events, each value a path under /event/match3/. The
 * first three and the last use short lowercase paths, while the rest repeat the constant's own
 * name after that prefix. Several come in pairs, such as eAnimProgressMulti and
 * eAnimProgressMultiEnd, or eAnimDoublewin and eAnimDoublewinEnd, where the second name adds an
 * End suffix. Nothing here reads or sends them; the class only supplies shared names.
 */
namespace SELSALIO.Slot.Match3 {
  public class LGEM {
    
    public const string eInitWindowEnd = "/event/match3/window/init/end";
    public const string eBoosterAdd = "/event/match3/booster/add";
    public const string eStepPlus = "/event/match3/step/plus";

    public const string eModelSwap = "/event/match3/eModelSwap";
    public const string eModelCascadeResultFirst = "/event/match3/eModelCascadeResultFirst";
    public const string eSwapEnd = "/event/match3/eSwapEnd";
    public const string eModelCascadeResult = "/event/match3/eModelCascadeResult";

    public const string eModelTurnEnd = "/event/match3/eModelTurnEnd";
    public const string eModelInsteadStepsResult = "/event/match3/eModelInsteadStepsResult";
    public const string eAnimInsteadStepsBomb = "/event/match3/eAnimInsteadStepsBomb";
    public const string eAnimInsteadStepsBombEnd = "/event/match3/eAnimInsteadStepsBombEnd";

    /// <summary>
    /// The eAnim group has one End name for each effect: one cell, line, explosion, lightning and
    /// cascade fall.
    /// </summary>
    public const string eAnimCascadeStart = "/event/match3/eAnimCascadeStart";
    public const string eAnimCombStart = "/event/match3/eAnimCombStart";
    public const string eAnimCombScoreEnd = "/event/match3/eAnimCombScoreEnd";
    public const string eAnimOneCellEnd = "/event/match3/eAnimOneCellEnd";
    public const string eAnimLineEnd = "/event/match3/eAnimLineEnd";
    public const string eAnimExplosionEnd = "/event/match3/eAnimExplosionEnd";
    public const string eAnimLightningEnd = "/event/match3/eAnimLightningEnd";
    public const string eAnimCascadeFallEnd = "/event/match3/eAnimCascadeFallEnd";

    /// <summary>
    /// Two chest names have no End suffix and one has.
    /// </summary>
    public const string eAnimChestScore = "/event/match3/eAnimChestScore";
    public const string eAnimChestTitle = "/event/match3/eAnimChestTitle";
    public const string eAnimChestEnd = "/event/match3/eAnimChestEnd";

    public const string eAnimTurnEnd = "/event/match3/eAnimTurnEnd";

    public const string eAnimProgressMulti = "/event/match3/eAnimProgressMulti";
    public const string eAnimProgressMultiEnd = "/event/match3/eAnimProgressMultiEnd";

    public const string eAnimDoublewin = "/event/match3/eAnimDoublewin";
    public const string eAnimDoublewinEnd = "/event/match3/eAnimDoublewinEnd";
    public const string eResult = "/event/match3/result";
  }
}
