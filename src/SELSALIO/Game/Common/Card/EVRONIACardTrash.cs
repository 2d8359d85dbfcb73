/*
 * Shows a discard pile: cards placed into it slide to the pile's card template and fade out, or
 * just fade out in dissolve mode. When the fade ends, onDestroyCard removes the card and unlinks
 * it from its model. A non-zero delay set through setDelay turns each placement into a scheduled
 * event that is handled later by Animate2. Each scheduled event gets a unique name from a counter
 * shared by all instances.
 */
using SELSALIO.Common.Events;
using SELSALIO.Views.UI;
using UnityEngine;

namespace SELSALIO.Game.Common.Card {
  public class EVRONIACardTrash : EVRONIACardCollection, ILGVCardTrash {
    private float m_delay;

    public bool m_dissolve;

    /// <summary>
    /// The card template comes from the "card" child of the named template, and the pile is
    /// parented under that template.
    /// </summary>
    public static EVRONIACardTrash trash(VELDETOCardTrash d, EVRONIAGame parent, string templateName, bool dissolve = false) {
      var gameObject = EVRONIACardSpriteStorage.current.TrashPrefab.instantiate();
      var t = gameObject.GetComponent<EVRONIACardTrash>();
      t.m_owner = parent;
      var template = parent.find<RectTransform>(templateName);
      gameObject.transform.SetParent(template, false);
      t.m_cardTemplate = template.transform.Find("card").GetComponent<RectTransform>();
      t.m_model = d;
      d.m_view = t;
      t.m_dissolve = dissolve;
      t.setImage();
      return t;
    }

    protected override void onStart() {
      base.onStart();
      m_name = "trash";
      setImage();
    }

    protected void setImage() {
    }

    public override void setDelay(float delay) {
      m_delay = delay;
    }

    /// <summary>
    /// Every path sets onAlphaEnd, so each card placed here is destroyed once its fade-out ends.
    /// </summary>
    public override void placeCard(ILGVCard icard, int pos) {
      var v = icard as EVRONIACard;
      if (m_delay == 0) {
        v.transform.SetParent(transform);
        if (m_dissolve) {
          v.highlighted = false;
          v.onAlphaEnd = onDestroyCard;
          v.alphaTo(0, v.m_animationDuration, 0);
        }
        else {
          v.highlighted = false;
          v.onAlphaEnd = onDestroyCard;
          // The target adds the pile's own local position to the template offset.
          v.moveTo(m_cardTemplate.transform.localPosition.x + transform.localPosition.x,
            m_cardTemplate.transform.localPosition.y + transform.localPosition.y
            , v.m_animationDuration
            , 0
            , EVRONIATweenBase.Method.EaseInOut
          );
          v.scaleTo(m_cardTemplate.rect.width / v.GetComponent<RectTransform>().rect.width
            , m_cardTemplate.rect.height / v.GetComponent<RectTransform>().rect.height
            , v.m_animationDuration
            , 0
            , EVRONIATweenBase.Method.EaseInOut
          );
          v.alphaTo(0, v.m_animationDuration
            , 0);
        }
      }
      else {
        // The shared counter gives each scheduled placement its own event name. The delay is
        // m_delay scaled by 1000.
        eventSign("placeCardTrash_" + ++g_trashCtr, Animate2);
        eventSchedule("placeCardTrash_" + g_trashCtr, 1, 0, (long) (m_delay * 1000), v);
      }
    }

    /// <summary>
    /// Unsubscribes first, so this handler runs once per event name. The dissolve path fades the
    /// card without reparenting it.
    /// </summary>
    public void Animate2(LGEvent e) {
      eventUnsign(e.m_name, Animate2);
      var v = e.m_data as EVRONIACard;
      if (v == null) return;
      v.highlighted = false;
      v.onAlphaEnd = onDestroyCard;
      if (m_dissolve) {
        v.alphaTo(0, v.m_animationDuration
          , 0);
        return;
      }

      // After reparenting, the target is just the template's local position.
      v.transform.SetParent(transform);
      v.moveTo(m_cardTemplate.transform.localPosition.x, m_cardTemplate.transform.localPosition.y
        , v.m_animationDuration
        , 0
        , EVRONIATweenBase.Method.EaseInOut
      );
      v.scaleTo(m_cardTemplate.rect.width / v.GetComponent<RectTransform>().rect.width
        , m_cardTemplate.rect.height / v.GetComponent<RectTransform>().rect.height
        , v.m_animationDuration
        , 0
        , EVRONIATweenBase.Method.EaseInOut
      );
      v.alphaTo(0, v.m_animationDuration
        , 0);
    }

    public override void destroy() {
      m_owner.removeChild(this);
      m_cardTemplate = null;
    }

    /// <summary>
    /// Called when a card's fade ends. It removes the card from the owner and clears the model-view
    /// link in both directions.
    /// </summary>
    public void onDestroyCard(EVRONIAObject card) {
      var d = card as EVRONIACard;
      if (m_owner != null) {
        m_owner.removeChild(d);
      }

      if (d.m_model != null) {
        d.m_model.m_view = null;
      }

      d.m_model = null;
      setImage();
    }

    public override void clean() {
      base.clean();
      setImage();
    }

    private static int g_trashCtr;
  }
}
