/*
 * Builds a fan-shaped hand view around a player's avatar and lays its cards out on an arc. handFan
 * instantiates the fan prefab, parents it, links the view and the VELDETOCardHand model to each
 * other, and replays any cards the model already holds through restore. placeCards then rotates
 * each card by an angle chosen from the place's m_align code. It also pushes each card a short
 * distance outward along that angle from the fan's origin.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Views.UI;
using UnityEngine;

namespace SELSALIO.Game.Common.Card {
  public class EVRONIACardHandFan : EVRONIACardHand {
    /// <summary>
    /// An empty fanPlace parents the fan directly under the place; otherwise it goes under the
    /// RectTransform of that name found in the game. The card size template is taken from the game
    /// template named after the place's game object.
    /// </summary>
    public static EVRONIACardHandFan handFan(VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, string fanPlace = "") {
      var gameObject = EVRONIACardSpriteStorage.current.HandFanPrefab.instantiate();
      if (fanPlace.Length < 1) {
        gameObject.transform.SetParent(place.transform, false);
      }
      else {
        var p = parent.find<RectTransform>(fanPlace);
        gameObject.transform.SetParent(p, false);
      }

      var h = gameObject.GetComponent<EVRONIACardHandFan>();
      h.m_owner = parent;
      h.m_player = place;
      var template = parent.find<EVRONIATemplate>(place.gameObject.name);
      // Copies the local position of the place's "View - avatar" child, so the arc is drawn where
      // the avatar sits.
      h.transform.localPosition = place.find<RectTransform>("View - avatar").transform.localPosition;
      h.m_cardTemplate = template.transform.Find("card").GetComponent<RectTransform>();
      h.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
      h.m_model = f;
      f.m_view = h;
      h.m_view = h.m_player.GetComponent<RectTransform>();

      // restore runs only when the model already has cards, so a fresh empty hand skips it.
      if (f.cards().Count != 0) h.restore();

      return h;
    }

    public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray) {
      int ctr = pieceArray.Count;

      // An empty list is logged and returned unchanged, and no card is touched.
      if (ctr < 1) {
        logMsg("no cards");
        return pieceArray;
      }

      int x, y, w;

      var cardHeight = (int) m_cardTemplate.rect.height;
      w = (int) m_cardTemplate.rect.width;
      x = (int) this.x();
      y = (int) this.y();
      var ctr1 = ctr;
      for (var i = 0; ctr1 > 0; i++, ctr1--) {
        var card = pieceArray[i];
        var cardRect = card.find<RectTransform>();
        // A card counts as placed only when it is already at x,y with the template's height. Any
        // other card is scaled so its rect matches the template's width and height.
        card.placed = card.x() == x && card.y() == y && cardRect.rect.height == cardHeight;
        if (!card.placed) {
          card.scaleTo(w / cardRect.rect.width
            , cardHeight / cardRect.rect.height
            , card.m_animationDuration
            , 0
            , EVRONIATweenBase.Method.EaseInOut
          );
        }

        // angleEnd is the base angle of the fan; 31 applies to any alignment not listed below. UL
        // and UT share 215, and DR and DT share 35.
        var angleEnd = 31;
        if ((m_player as EVRONIAGamePlace).m_align == "UC") {
          angleEnd = 175;
        }

        if ((m_player as EVRONIAGamePlace).m_align == "UR") {
          angleEnd = 135;
        }

        if ((m_player as EVRONIAGamePlace).m_align == "UL") {
          angleEnd = 215;
        }

        if ((m_player as EVRONIAGamePlace).m_align == "UT") {
          angleEnd = 215;
        }

        if ((m_player as EVRONIAGamePlace).m_align == "DL") {
          angleEnd = -45;
        }

        if ((m_player as EVRONIAGamePlace).m_align == "DC") {
          angleEnd = -5;
        }

        if ((m_player as EVRONIAGamePlace).m_align == "DR") {
          angleEnd = 35;
        }

        if ((m_player as EVRONIAGamePlace).m_align == "DT") {
          angleEnd = 35;
        }

        // The step is 15 degrees for up to five cards. Above five it is 180/(1.8·ctr), so the
        // whole fan always spans about 100 degrees; for example, 10 cards get 10 degrees each.
        var angleStep =
          ctr
            > 5
            ? 180.0f
              / (1.8f
                * ctr)
            : 15.0f;
        // ctr1 counts down, so the first card gets the largest angle. With 4 cards and angleEnd
        // 31, the cards get 61, 46, 31 and 16 degrees.
        var angle = (ctr1 - ctr / 2) * angleStep + angleEnd;
        // The outward push is 10·cof, which is 40 units on a phone and 20 elsewhere.
        var cof = LGApplication.app().isPhone() ? 4 : 2;
        // With m_immediate set, the duration is 0 and the card jumps straight to its end state.
        card.rotateTo(angle, m_immediate ? 0 : card.m_animationDuration, 0, EVRONIATweenBase.Method.EaseInOut);

        x = 0;
        y = 0;
        // The target is (-r·sin a, r·cos a), so each card is offset in the direction it leans; an
        // angle of 0 moves it straight up by r.
        card.moveTo(x - 10 * cof * Mathf.Sin(angle * Mathf.PI / 180), y + 10 * cof * Mathf.Cos(angle * Mathf.PI / 180)
          , m_immediate ? 0 : card.m_animationDuration, 0, EVRONIATweenBase.Method.EaseInOut);
      }

      // Raises the player's place above its siblings so the fan draws on top.
      m_owner.bringSubviewToFront(m_player);

      return pieceArray;
    }
  }
}
