/*
 * Builds the on-table view for a blackjack hand with one of three static factories: a seat's main
 * hand, a seat's split hand, or the dealer's hand. Each factory follows the same steps. It
 * instantiates the shared hand-line prefab under a layout slot, scales it to fill the slot, links
 * the hand model and its view to each other, applies default layout values and then any overrides
 * from props, and redraws existing cards. The returned line is inactive but accepts user
 * interaction. The factories differ only in which slot they use and whether a place is attached.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Common;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackHandLine : EVRONIACardHandLine
    {
        /// <summary>
        /// placeId is 1-based: seat 3 uses hands[2], and placeId 0 would index -1 and throw.
        /// </summary>
        public static EVRONIACardHandLine handBlackjack(VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, int placeId, Dictionary<string, int> props)
        {
            GameObject handLineObject = EVRONIACardSpriteStorage.current.HandLinePrefab.instantiate();
            RectTransform where = EVRONIABlackjackPrefabs.hands[placeId - 1];
            // Passing false keeps the prefab's local position and scale, so it is laid out
            // relative to the slot rather than keeping its world position.
            handLineObject.transform.SetParent(where, false);
            EVRONIACardHandLine r = handLineObject.GetComponent<EVRONIACardHandLine>();
            r.m_owner = parent;
            r.m_player = place;
            // Scale factors are slot size over prefab size: a 300-wide slot and a 100-wide prefab
            // give an x scale of 3.
            r.scaleTo(where.rect.width / r.GetComponent<RectTransform>().rect.width,
                      where.rect.height / r.GetComponent<RectTransform>().rect.height);
            // The slot must have a child named "card", because Transform.Find returns null when no
            // such child exists and the GetComponent call would then fail.
            r.m_cardTemplate = where.transform.Find("card").GetComponent<RectTransform>();
            r.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
            r.m_model = f;
            // The model and view reference each other, so later changes to the hand can reach this
            // line through f.m_view.
            f.m_view = r;
            r.m_view = where.GetComponent<RectTransform>();
            // The default flags are combined with a bitwise OR, and an "m_nextCardInRowPosition"
            // entry in props replaces the whole combined value with its raw int.
            r.m_nextCardInRowPosition = EVRONIACardHandLine.NEXT_CARD_RIGHT | EVRONIACardHandLine.NEXT_CARD_ABOVE;
            r.m_centerOffset = 0;
            // When props is null, the defaults stay. Unknown keys are ignored. Boolean settings
            // become true only for values greater than 0, so 0 and negative values both give
            // false.
            if (props != null)
            {
                foreach (string k in props.Keys)
                {
                    if (k == "m_groupSuits")
                    {
                        r.m_groupSuits = props[k] > 0;
                    }
                    else if (k == "m_straight")
                    {
                        r.m_straight = props[k] > 0;
                    }
                    else if (k == "m_centerOffset")
                    {
                        r.m_centerOffset = props[k];
                    }
                    else if (k == "m_minOffset")
                    {
                        r.m_minOffset = props[k];
                    }
                    else if (k == "m_maxOffset")
                    {
                        r.m_maxOffset = props[k];
                    }
                    else if (k == "m_nextCardInRowPosition")
                    {
                        r.m_nextCardInRowPosition = props[k];
                    }
                    else if (k == "m_avatarTopmost")
                    {
                        r.m_avatarTopmost = props[k] > 0;
                    }
                }
            }
            // The cards are redrawn only when the model already holds cards, for example when a
            // view is rebuilt for a hand already in play; an empty hand is drawn as cards arrive.
            if (f.cards().Count > 0)
            {
                r.restore();
            }

            r.m_active = false;
            r.m_allowsUserInteraction = true;
            return r;
        }

        /// <summary>
        /// This is the same construction as handBlackjack, except the slot comes from handsSplit,
        /// again indexed by the 1-based placeId minus one.
        /// </summary>
        public static EVRONIACardHandLine handSplitBlackjack(VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, int placeId, Dictionary<string, int> props)
        {
            GameObject handLineObject = EVRONIACardSpriteStorage.current.HandLinePrefab.instantiate();
            RectTransform where = EVRONIABlackjackPrefabs.handsSplit[placeId - 1];
            handLineObject.transform.SetParent(where, false);
            EVRONIACardHandLine r = handLineObject.GetComponent<EVRONIACardHandLine>();
            r.m_owner = parent;
            r.m_player = place;
            r.scaleTo(where.rect.width / r.GetComponent<RectTransform>().rect.width,
                      where.rect.height / r.GetComponent<RectTransform>().rect.height);
            r.m_cardTemplate = where.transform.Find("card").GetComponent<RectTransform>();
            r.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
            r.m_model = f;
            f.m_view = r;
            r.m_view = where.GetComponent<RectTransform>();
            r.m_nextCardInRowPosition = EVRONIACardHandLine.NEXT_CARD_RIGHT | EVRONIACardHandLine.NEXT_CARD_ABOVE;
            r.m_centerOffset = 0;
            if (props != null)
            {
                foreach (string k in props.Keys)
                {
                    if (k == "m_groupSuits")
                    {
                        r.m_groupSuits = props[k] > 0;
                    }
                    else if (k == "m_straight")
                    {
                        r.m_straight = props[k] > 0;
                    }
                    else if (k == "m_centerOffset")
                    {
                        r.m_centerOffset = props[k];
                    }
                    else if (k == "m_minOffset")
                    {
                        r.m_minOffset = props[k];
                    }
                    else if (k == "m_maxOffset")
                    {
                        r.m_maxOffset = props[k];
                    }
                    else if (k == "m_nextCardInRowPosition")
                    {
                        r.m_nextCardInRowPosition = props[k];
                    }
                    else if (k == "m_avatarTopmost")
                    {
                        r.m_avatarTopmost = props[k] > 0;
                    }
                }
            }
            if (f.cards().Count > 0)
            {
                r.restore();
            }

            r.m_active = false;
            r.m_allowsUserInteraction = true;
            return r;
        }

        /// <summary>
        /// The dealer hand has no seat id and uses a single fixed slot.
        /// </summary>
        public static EVRONIACardHandLine handDealer(VELDETOCardHand f, EVRONIAGame parent, Dictionary<string, int> props)
        {
            GameObject handLineObject = EVRONIACardSpriteStorage.current.HandLinePrefab.instantiate();
            RectTransform where = EVRONIABlackjackPrefabs.handDealer;
            handLineObject.transform.SetParent(where, false);
            EVRONIACardHandLine r = handLineObject.GetComponent<EVRONIACardHandLine>();
            r.m_owner = parent;
            // The dealer line belongs to no player place.
            r.m_player = null;
            r.scaleTo(where.rect.width / r.GetComponent<RectTransform>().rect.width,
                      where.rect.height / r.GetComponent<RectTransform>().rect.height);
            r.m_cardTemplate = where.transform.Find("card").GetComponent<RectTransform>();
            r.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
            r.m_model = f;
            f.m_view = r;
            r.m_view = where.GetComponent<RectTransform>();
            r.m_nextCardInRowPosition = EVRONIACardHandLine.NEXT_CARD_RIGHT | EVRONIACardHandLine.NEXT_CARD_ABOVE;
            r.m_centerOffset = 0;
            if (props != null)
            {
                foreach (string k in props.Keys)
                {
                    if (k == "m_groupSuits")
                    {
                        r.m_groupSuits = props[k] > 0;
                    }
                    else if (k == "m_straight")
                    {
                        r.m_straight = props[k] > 0;
                    }
                    else if (k == "m_centerOffset")
                    {
                        r.m_centerOffset = props[k];
                    }
                    else if (k == "m_minOffset")
                    {
                        r.m_minOffset = props[k];
                    }
                    else if (k == "m_maxOffset")
                    {
                        r.m_maxOffset = props[k];
                    }
                    else if (k == "m_nextCardInRowPosition")
                    {
                        r.m_nextCardInRowPosition = props[k];
                    }
                    else if (k == "m_avatarTopmost")
                    {
                        r.m_avatarTopmost = props[k] > 0;
                    }
                }
            }
            if (f.cards().Count > 0)
            {
                r.restore();
            }

            r.m_active = false;
            r.m_allowsUserInteraction = true;
            return r;
        }
    }

}
