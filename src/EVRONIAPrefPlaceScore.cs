/*
 * Score panel for a player place: a rank text plus five suit icons, of which showSuit makes at
 * most one visible at a time.
 */
using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SELSALIO.Game.Common.Card;

public class EVRONIAPrefPlaceScore : EVRONIAGamePlaceScore {
    [SerializeField]
    public Text m_rang;
    [SerializeField]
    public GameObject m_suit;

    [SerializeField]
	protected GameObject suit_spade;
    [SerializeField]
    protected GameObject suit_club;
    [SerializeField]
    protected GameObject suit_heart;
    [SerializeField]
    protected GameObject suit_diamond;
    [SerializeField]
    protected GameObject suit_ace;
    protected override void onAwake()
    {
        base.onAwake();

        // Every icon starts hidden, so nothing shows until showSuit is called with a real suit.
        suit_spade.SetActive(false);
        suit_club.SetActive(false);
        suit_heart.SetActive(false);
        suit_diamond.SetActive(false);
        suit_ace.SetActive(false);
    }

    /// <summary>
    /// Hides all five icons first, then shows the one matching the suit. Ace and joker share the
    /// ace icon. None, or any value without a case, leaves every icon hidden.
    /// </summary>
    public void showSuit(LGCardSuit suit)
    {
        suit_spade.SetActive(false);
        suit_club.SetActive(false);
        suit_heart.SetActive(false);
        suit_diamond.SetActive(false);
        suit_ace.SetActive(false);
        switch (suit)
        {
            case LGCardSuit.LGCardSuitSpades: {
                    suit_spade.SetActive(true);
                    break;
                }
            case LGCardSuit.LGCardSuitClubs: {
                    suit_club.SetActive(true);
                    break;
                }
            case LGCardSuit.LGCardSuitHearts: {
                    suit_heart.SetActive(true);
                    break;
                }
            case LGCardSuit.LGCardSuitDiamonds: {
                    suit_diamond.SetActive(true);
                    break;
                }
            case LGCardSuit.LGCardSuitAce: {
                    suit_ace.SetActive(true);
                    break;
                }
            case LGCardSuit.LGCardSuitJoker: {
                    suit_ace.SetActive(true);
                    break;
                }
            case LGCardSuit.LGCardSuitNone: {
                    break;
                }
        }
    }
}
