/*
 * Creates a trick pile that works like the trash pile but is parented under a player's place,
 * while its card size and slot come from a game template named "Trash" by default.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;
using SELSALIO.Views.UI;
using UnityEngine;

namespace SELSALIO.Game.Common.Card {
  public class EVRONIACardTrick : EVRONIACardTrash {
    public static EVRONIACardTrick trick(VELDETOCardTrick d, EVRONIAGame parent, EVRONIAGamePlace place, string templateName = "Trash", bool dissolve = false) {
      var gameObject = EVRONIACardSpriteStorage.current.TrickPrefab.instantiate();
      var t = gameObject.GetComponent<EVRONIACardTrick>();
      t.m_owner = parent;
      var template = parent.find<RectTransform>(templateName);
      gameObject.transform.SetParent(place.transform, false);
      t.m_cardTemplate = template.transform.Find("card").GetComponent<RectTransform>();
      t.m_model = d;
      d.m_view = t;
      t.m_dissolve = dissolve;
      t.setImage();
      return t;
    }
  }
}
