/*
 * Polls the session balance every half second and shows it formatted in balanceText; a negative
 * balance blanks the text, and getInstance returns the most recently started instance.
 */
using SELSALIO.Models;
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BalanceManager : MonoBehaviour
{
    protected long balance;
    protected static BalanceManager m_instance;
    public Text balanceText;
    public static BalanceManager getInstance()
    {
        return m_instance;
    }

    // Use this for initialization
    void Start()
    {
        m_instance = this;
        balance = LGApplication.app().session().balance();
        balanceText.text = LGCommon.moneyFormatted3(balance);
        // The method is looked up by this name string, so renaming updataBalance would silently
        // stop the polling.
        InvokeRepeating("updataBalance", 0.5f, 0.5f);
    }

    public void updataBalance()
    {
        balance = LGApplication.app().session().balance();
        if (balance < 0)
        {
            balanceText.text = "";
        }
        else
        {
            balanceText.text = LGCommon.moneyFormatted3(balance);
        }
    }
}
