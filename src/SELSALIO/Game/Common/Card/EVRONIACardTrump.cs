/*
 * Shows the trump indicator as a card image, a suit icon, both, or nothing. The choice comes from
 * the m_showCard and m_showSuit flags and is made by update, which runs on creation, on start and
 * on clear. Each view is scaled to fill its template RectTransform. The suit icon is taken from
 * the template's position unless card and suit share one template. One of five suit sprites is
 * switched on according to the model's suit.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using UnityEngine;

namespace SELSALIO.Game.Common.Card {
  public class EVRONIACardTrump : EVRONIACard, ILGVCardTrump {
    [SerializeField]
    protected GameObject cardView;

    [SerializeField]
    protected GameObject suitView;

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

    private RectTransform m_templateCard;

    private RectTransform m_templateSuit;

    public bool m_showSuit { get; set; }

    public bool m_showCard { get; set; }

    protected bool m_rotated = true;

    /// <summary>
    /// The card template is used both as the parent and as the size reference. With an empty name
    /// the view keeps its prefab parent and m_templateCard stays null.
    /// </summary>
    public static EVRONIACardTrump trump(VELDETOCardTrump d, EVRONIAObject parent, string templateCard = "", string templateSuit = "",
      bool showCard = false, bool showSuit = true, bool rotated = false) {
      var gameObject = EVRONIACardSpriteStorage.current.CardTrumpPrefab.instantiate();
      var trump = gameObject.GetComponent<EVRONIACardTrump>();
      trump.m_owner = parent;
      // Falls back to the place's game as the owner. This works only for an exact EVRONIAGamePlace,
      // not a subclass.
      if (trump.m_owner == null && parent.GetType() == typeof(EVRONIAGamePlace)) {
        trump.m_owner = (parent as EVRONIAGamePlace).m_game as EVRONIAGame;
      }

      if (templateCard.Length > 0) {
        gameObject.transform.SetParent(parent.find<RectTransform>(templateCard), false);
        trump.m_templateCard = parent.find<RectTransform>(templateCard);
      }

      if (templateSuit.Length > 0) {
        trump.m_templateSuit = parent.find<RectTransform>(templateSuit);
      }

      trump.m_showCard = showCard;
      trump.m_showSuit = showSuit;
      trump.m_rotated = rotated;
      // The duration of 0.7 overrides the default for card animations.
      trump.m_animationDuration = 0.7f;
      trump.m_model = d;
      d.m_view = trump;

      trump.update();

      return trump;
    }

    protected override void onStart() {
      base.onStart();
      m_name = "card";
      update();
    }

    /// <summary>
    /// Card and suit together use showCardSuit, card alone uses showCard and suit alone uses
    /// showSuit; with neither flag set, both views are hidden.
    /// </summary>
    public void update() {
      if (m_showCard && m_showSuit)
        showCardSuit();
      else if (m_showCard)
        showCard();
      else if (m_showSuit)
        showSuit();
      else
        showEmpty();
    }

    /// <summary>
    /// Sets only the model id to the suit's value times piecesInSuit. The view does not change
    /// until update runs.
    /// </summary>
    public void setSuit(LGCardSuit suit) {
      m_model.m_id = (int) suit * VELDETOCard.piecesInSuit;
    }

    /// <summary>
    /// This reads both templates without null checks, so it needs both template names to have been
    /// given to trump.
    /// </summary>
    private void showCardSuit() {
      cardView.SetActive(true);
      suitView.SetActive(true);

      suit_spade.SetActive(false);
      suit_club.SetActive(false);
      suit_heart.SetActive(false);
      suit_diamond.SetActive(false);
      suit_ace.SetActive(false);

      // The scale is the template size divided by the view size; for example, a template 100 wide
      // over a view 200 wide gives 0.5.
      cardView.transform.localScale
        = new Vector3(m_templateCard.rect.width / (cardView.transform as RectTransform).rect.width
          , m_templateCard.rect.height / (cardView.transform as RectTransform).rect.height, 1);

      suitView.transform.localScale
        = new Vector3(m_templateSuit.rect.width / (suitView.transform as RectTransform).rect.width
          , m_templateSuit.rect.height / (suitView.transform as RectTransform).rect.height, 1);

      // When card and suit share one template, the icon is centred at the view's origin instead of
      // taking the template's offset.
      if (m_templateSuit != m_templateCard) {
        suitView.transform.localPosition = m_templateSuit.transform.localPosition;
      }
      else {
        suitView.transform.localPosition = Vector3.zero;
      }

      disclosed = false;

      switch (m_model.m_suit) {
        case LGCardSuit.LGCardSuitSpades:
          suit_spade.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitClubs:
          suit_club.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitHearts:
          suit_heart.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitDiamonds:
          suit_diamond.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitAce:
          suit_ace.SetActive(true);
          break;
        // A joker shows the same sprite as the ace suit.
        case LGCardSuit.LGCardSuitJoker:
          suit_ace.SetActive(true);
          break;
        // With no suit, both views are hidden, even though the card view was shown above.
        case LGCardSuit.LGCardSuitNone:
          cardView.SetActive(false);
          suitView.SetActive(false);
          break;
      }
    }

    private void showEmpty() {
      cardView.SetActive(false);
      suitView.SetActive(false);
    }

    private void showCard() {
      // Without a card template this returns before touching any view.
      if (m_templateCard == null) return;
      // The card image shows only for ids above 0.
      cardView.SetActive(m_model.m_id > 0);
      suitView.SetActive(false);
      cardView.transform.localScale
        = new Vector3(m_templateCard.rect.width / (cardView.transform as RectTransform).rect.width
          , m_templateCard.rect.height / (cardView.transform as RectTransform).rect.height, 1);

      // m_rotated turns the card sideways by 90 degrees.
      if (m_rotated) {
        rotateTo(90);
      }

      disclosed = false;
    }

    public void showSuit() {
      if (m_templateSuit == null) return;
      cardView.SetActive(false);
      suitView.SetActive(true);

      suit_spade.SetActive(false);
      suit_club.SetActive(false);
      suit_heart.SetActive(false);
      suit_diamond.SetActive(false);
      suit_ace.SetActive(false);

      suitView.transform.localScale
        = new Vector3(m_templateSuit.rect.width / (suitView.transform as RectTransform).rect.width
          , m_templateSuit.rect.height / (suitView.transform as RectTransform).rect.height, 1);

      if (m_templateSuit != m_templateCard) {
        suitView.transform.localPosition = m_templateSuit.transform.localPosition;
      }
      else {
        suitView.transform.localPosition = Vector3.zero;
      }

      // This also copies the template's rotation, which showCardSuit does not do.
      suitView.transform.localRotation = m_templateSuit.transform.localRotation;

      switch (m_model.m_suit) {
        case LGCardSuit.LGCardSuitSpades:
          suit_spade.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitClubs:
          suit_club.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitHearts:
          suit_heart.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitDiamonds:
          suit_diamond.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitAce:
          suit_ace.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitJoker:
          suit_ace.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitNone:
          cardView.SetActive(false);
          suitView.SetActive(false);
          break;
      }
    }

    /// <summary>
    /// Toggles only the sprites, with no scaling, positioning or template, so it works without
    /// templates.
    /// </summary>
    public void showSuit2() {
      cardView.SetActive(false);
      suitView.SetActive(true);

      suit_spade.SetActive(false);
      suit_club.SetActive(false);
      suit_heart.SetActive(false);
      suit_diamond.SetActive(false);
      suit_ace.SetActive(false);

      switch (m_model.m_suit) {
        case LGCardSuit.LGCardSuitSpades:
          suit_spade.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitClubs:
          suit_club.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitHearts:
          suit_heart.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitDiamonds:
          suit_diamond.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitAce:
          suit_ace.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitJoker:
          suit_ace.SetActive(true);
          break;
        case LGCardSuit.LGCardSuitNone:
          cardView.SetActive(false);
          suitView.SetActive(false);
          break;
      }
    }

    /// <summary>
    /// Clearing redraws the view from the current flags and model.
    /// </summary>
    public override void clear() {
      update();
    }
  }
}
