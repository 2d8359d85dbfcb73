/*
 * Prefab module that keeps the shared slot materials and the balance animation and exposes them
 * through static accessors. load stores this instance statically, so the accessors read the last
 * loaded module and must not be called before any load.
 */
using UnityEngine;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Game.Slots
{
  public class LGSlotCommonModule: LGModule
  {
    public Material m_lineMaterial;
    public Material m_symbolMaterial;
    public EVRONIASlotBalance m_animBalance;

    protected static LGSlotCommonModule m_cm;

    public override void load()
    {
      base.load();
      m_cm = this;
    }

    public static Material lineMaterial()
    {
      return m_cm.m_lineMaterial;
    }

    public static Material symbolMaterial()
    {
      return m_cm.m_symbolMaterial;
    }
    
    public static EVRONIASlotBalance animBalance()
    {
      return m_cm.m_animBalance;
    }

  }
}
