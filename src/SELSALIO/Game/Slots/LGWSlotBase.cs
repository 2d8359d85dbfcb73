using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Game.Slots
{
  /// <summary>
  /// Base slot widget. win() and betCurrent() return 0 unless overridden, so by default
  /// EVRONIASlotBalance sees no win.
  /// </summary>
  public class LGWSlotBase : EVRONIAObject
  {
    public Text m_txtBalance;
    [HideInInspector]
    public EVRONIASlotState m_state;

    public LGWSlotBase()
    {

    }

    public virtual void initTemplate(EVRONIASlotTemplate slotTemplate)
    {
    }

    public virtual int win()
    {
      return 0;
    }
    
    public virtual int betCurrent()
    {
      return 0;
    }



  }
}
