/*
 * Lays out a hand as straight rows of cards inside a template rectangle, wrapping after
 * HandMaxCardsInRow cards. The hand factory builds the view, scales it to the template and links
 * it with the model. It applies optional layout settings from a name-to-int dictionary, then
 * replays existing cards. placeCards works out the spacing from the holder width, any suit
 * grouping and a spacing cap. It then walks the cards row by row, tweening each card that is not
 * frozen into its slot. Direction bit flags decide whether rows grow left or right and how the
 * cards stack.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Views.UI;
using UnityEngine;

namespace SELSALIO.Game.Common.Card {
  public class EVRONIACardHandLine : EVRONIACardHand {
    /// <summary>
    /// The view is parented under the template found among the place's parents and scaled to fill
    /// it. Layout defaults to NEXT_CARD_RIGHT | NEXT_CARD_ABOVE with no centre offset.
    /// </summary>
    public static EVRONIACardHandLine hand(VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, string templateName,
      Dictionary<string, int> props) {
      var gameObject = EVRONIACardSpriteStorage.current.HandLinePrefab.instantiate();
      var template = place.findInParent<RectTransform>(templateName);
      gameObject.transform.SetParent(template, false);
      var h = gameObject.GetComponent<EVRONIACardHandLine>();
      h.m_owner = parent;
      h.m_player = place;
      h.scaleTo(template.rect.width / h.GetComponent<RectTransform>().rect.width,
        template.rect.height / h.GetComponent<RectTransform>().rect.height);
      h.m_cardTemplate = template.transform.Find("card").GetComponent<RectTransform>();
      h.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
      h.m_model = f;
      f.m_view = h;
      h.m_view = template.GetComponent<RectTransform>();
      h.m_nextCardInRowPosition = NEXT_CARD_RIGHT | NEXT_CARD_ABOVE;
      h.m_centerOffset = 0;
      // props may be null. Keys that are not listed are ignored, and for the bool settings any
      // value above 0 means true.
      if (props != null) {
        foreach (var k in props.Keys) {
          if (k == "m_groupSuits") h.m_groupSuits = props[k] > 0;
          else if (k == "m_straight") h.m_straight = props[k] > 0;
          else if (k == "m_centerOffset") h.m_centerOffset = props[k];
          else if (k == "m_minOffset") h.m_minOffset = props[k];
          else if (k == "m_maxOffset") h.m_maxOffset = props[k];
          else if (k == "m_nextCardInRowPosition") h.m_nextCardInRowPosition = props[k];
          else if (k == "m_avatarTopmost") h.m_avatarTopmost = props[k] > 0;
        }
      }

      // Existing cards are laid out before m_active is set to false.
      if (f.cards().Count != 0) h.restore();

      h.m_active = false;

      return h;
    }

    public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray) {
      int ctr = pieceArray.Count;
      if (ctr < 1) {
        logMsg("no cards");
        return pieceArray;
      }

      int x, y, w, cardWidth, cardHeight, offsetX, offsetY, currentX, moveCounter, holderWidth, spaceBetweenCards, i, j, plc;

      // When the hand overflows a row, the first HandMaxCardsInRow cards are raised in order, so
      // each later card in that run draws over the earlier ones.
      if (ctr > HandMaxCardsInRow) {
        for (i = 0; i < HandMaxCardsInRow; i++) {
          var h = pieceArray[i];
          m_owner.bringSubviewToFront(h);
        }
      }

      // NEXT_CARD_UNDER raises every card from last to first, so the first card ends up on top and
      // each following card tucks under the one before it.
      if ((m_nextCardInRowPosition & NEXT_CARD_UNDER) > 0) {
        for (i = ctr - 1; i > -1; i--) {
          var h = pieceArray[i];
          m_owner.bringSubviewToFront(h);
        }
      }

      // The larger template dimension is treated as the card's length and the smaller one as its
      // breadth. Cards are therefore scaled to portrait whatever the template's orientation.
      cardWidth = (int) Mathf.Max(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
      cardHeight = (int) Mathf.Min(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
      w = cardHeight;
      // This is the vertical step between rows; for example, a 90-unit card length gives 90/3+5 =
      // 35.
      spaceBetweenCards = cardWidth / 3 + 5;

      holderWidth = (int) m_view.rect.width;
      // x starts at the holder's left edge so that the first card's centre sits w/2 inside it.
      // NEXT_CARD_LEFT moves the start to the right edge instead.
      x = -(holderWidth - w) / 2;
      if ((m_nextCardInRowPosition & NEXT_CARD_LEFT) > 0) {
        x += holderWidth - w;
      }

      y = 0;

      // plc is the number of cards in the current row. It is capped at HandMaxCardsInRow and later
      // shrinks to the number of cards left.
      if (ctr > HandMaxCardsInRow) {
        plc = HandMaxCardsInRow;
      }
      else {
        plc = ctr;
      }

      if (plc < 2) {
        offsetX = 0;
      }
      else {
        // When grouping by suit, each suit change adds one extra gap. The divisor counts (plc-1)
        // normal gaps plus (suits-1) extra gaps, which is plc-2+suitCounter. Suits are counted
        // over the whole list, not per row.
        if (m_groupSuits) {
          var hasSpades = false;
          var hasHearts = false;
          var hasClubs = false;
          var hasDiamonds = false;
          var suitCounter = 0;
          foreach (var h in pieceArray) {
            if (h.m_model.m_suit == LGCardSuit.LGCardSuitClubs) hasClubs = true;
            if (h.m_model.m_suit == LGCardSuit.LGCardSuitSpades) hasSpades = true;
            if (h.m_model.m_suit == LGCardSuit.LGCardSuitHearts) hasHearts = true;
            if (h.m_model.m_suit == LGCardSuit.LGCardSuitDiamonds) hasDiamonds = true;
          }

          if (hasSpades) suitCounter++;
          if (hasHearts) suitCounter++;
          if (hasDiamonds) suitCounter++;
          if (hasClubs) suitCounter++;

          offsetX = (holderWidth - w) / (plc - 2 + suitCounter);
        }
        else {
          // This spreads the row evenly. For example, a holder 500 wide with w 60 and 5 cards
          // gives 440/4 = 110.
          offsetX = (holderWidth - w) / (plc - 1);
        }

        int maxOffset;
        // m_maxOffset is a percentage of w; when it is not set, the cap is w+46. In the example
        // above the cap of 106 cuts 110 down to 106.
        if (m_maxOffset > 0) {
          maxOffset = w * m_maxOffset / 100;
        }
        else {
          maxOffset = w + 46;
        }

        if (offsetX > maxOffset) offsetX = maxOffset;
      }

      moveCounter = ctr;
      j = 0; // cnt
      offsetY = 0;

      // Negating the step makes each row grow from the right edge toward the left.
      if ((m_nextCardInRowPosition & NEXT_CARD_LEFT) > 0) {
        offsetX *= -1;
      }

      while (moveCounter > 0) {
        currentX = 0;

        // With m_centerOffset set, the row is centred on that x: its span of offsetX·(cards-1)+w
        // is halved and subtracted, and the result is clamped at 0.
        if (m_centerOffset > 0) {
          currentX = m_centerOffset - (offsetX * (Mathf.Min(plc, moveCounter) - 1) + w) / 2;
          if (currentX < 0) currentX = 0;
        }

        // j runs over the whole list across rows, while i counts the slots of the current row.
        for (i = 0; i < plc; i++) {
          var card = pieceArray[j++];
          // pieceArray[j-2] is the card placed just before this one, even across a row break. A
          // suit change pushes this card one extra step.
          if (m_groupSuits && j > 1) {
            var prev = pieceArray[j - 2];
            if (card.m_model.m_suit != prev.m_model.m_suit) {
              currentX += offsetX;
            }
          }

          // Frozen cards are not moved, but they still use up their slot and advance currentX.
          if (!card.freezed) {
            var cardRect = card.find<RectTransform>();
            // A card already at its slot is only rescaled and faded in; any other card is rotated,
            // scaled, moved and faded in.
            if (card.transform.localPosition.x == x + currentX && card.transform.localPosition.y == y + offsetY) {
              card.scaleTo((w / cardRect.rect.width)
                , cardWidth / cardRect.rect.height
                , m_immediate
                  ? 0
                  : card.m_animationDuration
                , 0, EVRONIATweenBase.Method.EaseInOut);
              card.alphaTo(1.0f, m_immediate ? 0 : card.m_animationDuration, 0);
            }
            else {
              // m_straight keeps cards upright; otherwise each card gets a small random tilt from
              // getRnd(0, 5).
              if (m_straight) {
                card.rotateTo(0, card.m_animationDuration, 0, EVRONIATweenBase.Method.EaseInOut);
                card.scaleTo((w / cardRect.rect.width)
                  , cardWidth / cardRect.rect.height
                  , m_immediate
                    ? 0
                    : card.m_animationDuration
                  , 0, EVRONIATweenBase.Method.EaseInOut);
                card.moveTo(x + currentX, y + offsetY, m_immediate
                    ? 0
                    : card.m_animationDuration
                  , 0, EVRONIATweenBase.Method.EaseInOut
                );
                card.alphaTo(1.0f, m_immediate ? 0 : card.m_animationDuration, 0);
              }
              else {
                var rotate = SELSALIO.Common.LGCommon.getRnd(0, 5);
                card.rotateTo(rotate, card.m_animationDuration, 0, EVRONIATweenBase.Method.EaseInOut);
                card.scaleTo(
                  (w / cardRect.rect.width)
                  , cardWidth / cardRect.rect.height
                  , m_immediate
                    ? 0
                    : card.m_animationDuration
                  , 0
                  , EVRONIATweenBase.Method.EaseInOut
                );
                card.moveTo(x + currentX, y + offsetY, m_immediate ? 0 : card.m_animationDuration, 0,
                  EVRONIATweenBase.Method.EaseInOut);
                card.alphaTo(1.0f, m_immediate ? 0 : card.m_animationDuration, 0);
              }
            }

            card.placed = true;
          }

          moveCounter--;
          currentX += offsetX;
        }

        // Each row sits spaceBetweenCards below the previous one, and the next row holds at most
        // the cards that remain.
        offsetY -= spaceBetweenCards;
        if (plc > moveCounter) plc = moveCounter;
      }

      // Raises the parent of the player's place so the avatar draws over the cards.
      if (m_avatarTopmost) {
        m_owner.bringSubviewToFront(m_player.transform.parent.gameObject);
      }

      return pieceArray;
    }

    public bool m_straight;
    public bool m_groupSuits;
    public int m_centerOffset;
    public int m_maxOffset;
    public int m_minOffset;
    public int m_nextCardInRowPosition;
    public bool m_avatarTopmost;

    /// <summary>
    /// This is the most cards one row holds before placeCards wraps to a new row.
    /// </summary>
    public static int HandMaxCardsInRow = 18;
    /// <summary>
    /// These are bit flags. They are combined with | into m_nextCardInRowPosition and tested with
    /// &amp;.
    /// </summary>
    public static int NEXT_CARD_LEFT = 0b0001;
    public static int NEXT_CARD_RIGHT = 0b0010;
    public static int NEXT_CARD_ABOVE = 0b0100;
    public static int NEXT_CARD_UNDER = 0b1000;
  }
}
