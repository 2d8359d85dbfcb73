/*
 * Holds two small static access points. The module publishes its carpet material through a static
 * property once load has run. BalanceManager copies the session balance into a text field at start
 * and then every 0.5 s.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Modules;
using SELSALIO.Modules.Prefab;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Blackjack;

namespace SELSALIO.Game.Blackjack
{
  public class LGBlackjackCommonModule: LGModule
  {
    public Material m_carpetMaterial;
    
    /// <summary>
    /// Assigned in load; the carpet getter reads through it, so it must not be used before the
    /// module has loaded.
    /// </summary>
    protected static LGBlackjackCommonModule m_cm;

    public override void load()
    {
      base.load();
      m_cm = this;
    }

    public static Material carpet
    {
      get
      {
        return m_cm.m_carpetMaterial;
      }
    }
  }

  public class BalanceManager : MonoBehaviour
  {
    protected long balance;
    protected static BalanceManager m_instance;
    public Text balanceText;

    public static BalanceManager getInstance()
    {
      return m_instance;
    }

    // Start is called before the first frame update
    void Start()
    {
      // Whichever BalanceManager ran Start last becomes the instance returned by getInstance.
      m_instance = this;
      balance = LGApplication.app().session().balance();
      balanceText.text = LGCommon.moneyFormatted3(balance);
      InvokeRepeating("updataBalance", 0.5f, 0.5f);
    }

    public void updataBalance()
    {
      balance = LGApplication.app().session().balance();

      // A negative balance empties the text instead of showing a formatted amount.
      if(balance <0)
      {
          balanceText.text = "";
      }
      else
      {
          balanceText.text = LGCommon.moneyFormatted3(balance);
      }
      
    }

  }

}
