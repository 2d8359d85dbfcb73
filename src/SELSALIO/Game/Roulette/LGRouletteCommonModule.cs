using UnityEngine;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Game.Roulette
{
  /// <summary>
  /// Roulette's shared scene assets: the carpet material and the three lights the table
  /// instantiates. Valid only after load() has run.
  /// </summary>
  public class LGRouletteCommonModule : LGModule
  {
    public Material m_carpetMaterial;
    public Light m_directionLight;
    public Light m_wheelLight;
    public Light m_chipSelectorLight;

    protected static LGRouletteCommonModule m_cm;

    public override void load()
    {
      base.load();
      m_cm = this;
    }

    public static Material carpet { get { return m_cm.m_carpetMaterial; } }
    public static Light directionLight { get { return m_cm.m_directionLight; } }
    public static Light wheelLight { get { return m_cm.m_wheelLight; } }
    public static Light chipSelectorLight { get { return m_cm.m_chipSelectorLight; } }
  }
}
