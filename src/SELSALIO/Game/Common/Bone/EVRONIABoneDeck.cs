/*
 * Shows a draw pile: a deck view built from a prefab and tied to a deck model, whose look changes
 * with the number of bones left. Drawn bones get a new view placed at the template card's position
 * and size. Placed bones tween to that card and fade out, after which they are unlinked and the
 * image is refreshed. When setDelay gives a nonzero delay, both moves are deferred through
 * uniquely named one-shot events handled by Animate1 and Animate2.
 */
using System.Collections.Generic;

using UnityEngine;

using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Bone {
  public class EVRONIABoneDeck : EVRONIABoneCollection, ILGVBoneDeck {
    /// <summary>
    /// Serialized with a default of 8; deck() loops up to this count when building the view list.
    /// </summary>
    [SerializeField] protected int          bonesCount = 8;
    [SerializeField] protected RectTransform bonesPlace;
    
    /// <summary>
    /// Views that setImage shows or hides according to the model's bone count.
    /// </summary>
    protected List<EVRONIABone> m_boneViews;
    
    /// <summary>
    /// Seconds to wait before drawn or placed bones animate; 0 makes them act at once.
    /// </summary>
    private float m_delay;
    private static int g_deckCtr = 0;
    
    /// <summary>
    /// Builds a deck view under the RectTransform named templateName and links it with model d both
    /// ways. SetParent with false keeps the prefab's local layout under that parent. The child
    /// named card becomes the template whose position and size bones copy.
    /// </summary>
    public static EVRONIABoneDeck deck (VELDETOBoneDeck d, EVRONIAGame parent, string templateName) {
      GameObject deckPrefab = EVRONIABoneSpriteStorage.current.DeckPrefab.instantiate();
      EVRONIABoneDeck deckView  = deckPrefab.GetComponent<EVRONIABoneDeck>();
      deckView.m_owner      = parent;
      RectTransform t       = parent.find<RectTransform>(templateName);
      deckPrefab.transform.SetParent(t, false);
      deckView.m_boneTemplate = t.transform.Find("card").GetComponent<RectTransform>();
      deckView.m_model      = d;
      d.m_view              = deckView;
      
      deckView.m_bonePrefab = EVRONIABoneSpriteStorage.current.BonePrefab;
      deckView.m_boneViews  = new List<EVRONIABone>();
      for(int idx = 0; idx < deckView.bonesCount; ++idx) {
      }
      
      // With m_boneViews still empty, this call only picks the state from the model's count.
      deckView.setImage();
      return deckView;
    }
    
    /// <summary>
    /// Registers each state and its skin before setImage, because setImage switches between these
    /// names.
    /// </summary>
    protected override void onStart () {
      base.onStart();
      m_name = "deck";
      stateAdd("empty");
      stateAdd("widow");
      stateAdd("widow1");
      stateAdd("widow2");
      stateAdd("widow3");
      stateAdd("widow4");
      stateAdd("widow5");
      skinFind("widow", "Widow");
      skinFind("widow1", "Widow1");
      skinFind("widow2", "Widow2");
      skinFind("widow3", "Widow3");
      skinFind("widow4", "Widow4");
      skinFind("widow5", "Widow5");
      skinAdd("widow", "widow");
      skinAdd("widow1", "widow1");
      skinAdd("widow2", "widow2");
      skinAdd("widow3", "widow3");
      skinAdd("widow4", "widow4");
      skinAdd("widow5", "widow5");
      setImage();
    }
    
    /// <summary>
    /// Shows views up to the model's count, hides the rest, then picks a state. For example, 7
    /// bones is over 5 but not over 10, so it gives widow5. A count of 4 or 5 gives widow4, 11 or
    /// more gives widow, and 0 gives empty.
    /// </summary>
    private void setImage () {
      if(m_model == null) return;
      int count = (m_model as VELDETOBoneDeck).bones().Count;
      for(int i = 0; i < count && i < m_boneViews.Count; ++i) {
        m_boneViews[i].gameObject.SetActive(true);
      }
      
      for(int i = count; i < m_boneViews.Count; ++i) {
        m_boneViews[i].gameObject.SetActive(false);
      }
      
      if (count > 10) stateChange("widow");
      else if (count > 5) stateChange("widow5");
      else if (count > 3) stateChange("widow4");
      else if (count == 3) stateChange("widow3");
      else if (count == 2) stateChange("widow2");
      else if (count == 1) stateChange("widow1");
      else if (count == 0) stateChange("empty");
      else stateChange("empty");
    }
    
    /// <summary>
    /// Removes the returned bone's view from the owner, unlinks it, and refreshes the image for the
    /// new count.
    /// </summary>
    public void onReturnBone (VELDETOBone bone) {
      if (bone.m_view != null) {
        m_owner.removeChild(bone.m_view as EVRONIAObject);
        bone.m_view = null;
      }
      setImage();
    }
    
    /// <summary>
    /// Creates and links a view for the drawn bone, parents it to the deck and puts it at the
    /// template's position.
    /// </summary>
    public void onDrawBone (VELDETOBone bone) {
      EVRONIABone boneView = EVRONIABone.bone(m_bonePrefab, m_owner);
      boneView.m_model = bone;
      bone.m_view      = boneView;    
      
      if(m_delay == 0.0f) {
        m_owner.bringSubviewToFront(boneView);
        // The scale factor on each axis is template size over bone size, so a 160-wide bone under
        // an 80-wide template gets 0.5.
        boneView.scaleTo(m_boneTemplate.rect.width / boneView.GetComponent<RectTransform>().rect.width, m_boneTemplate.rect.height / boneView.GetComponent<RectTransform>().rect.height);
        boneView.transform.SetParent(transform);
        boneView.transform.position = m_boneTemplate.transform.position;
        setImage();
        return;
      }
      
      boneView.transform.SetParent(transform);
      boneView.transform.position = m_boneTemplate.transform.position;
      // The view is passed as event data so that Animate1 can finish the draw after m_delay
      // seconds.
      string eventname = "drawBoneDeck_" + (++g_deckCtr).ToString();
      eventSign(eventname, Animate1);
      eventSchedule(eventname, 1,  0, (long)(m_delay * 1000.0f), boneView);
    }
    
    public void onShuffle () {setImage();}
    public override void setDelay (float delay) {m_delay = delay;}
    
    /// <summary>
    /// Finishes a delayed draw: unsigns the one-shot name, discloses the bone, scales it to the
    /// template and refreshes the image. The null check skips data that is not an EVRONIABone.
    /// </summary>
    public void Animate1 (LGEvent e) {
      eventUnsign(e.m_name, Animate1);
      EVRONIABone boneView = e.m_data as EVRONIABone;
      if(boneView != null && boneView.gameObject != null) {
        m_owner.bringSubviewToFront(boneView);
        boneView.disclosed = true;
        boneView.scaleTo(m_boneTemplate.rect.width / boneView.GetComponent<RectTransform>().rect.width, m_boneTemplate.rect.height / boneView.GetComponent<RectTransform>().rect.height);
        boneView.transform.position = m_boneTemplate.transform.position;
      }
      setImage();
    }
    
    /// <summary>
    /// Sends a bone back into the deck. It clears all three highlights, reparents the bone, tweens
    /// its position and scale toward the template over its animation duration and fades it out.
    /// Here onAlphaEnd binds to this class's onDestroyBone, so the image refreshes once the fade
    /// ends.
    /// </summary>
    public override void placeBone (ILGVBone bone, int pos) {
      EVRONIABone boneView = bone as EVRONIABone;
      if(m_delay == 0.0f) {
        boneView.highlightedBlue  = false;
        boneView.highlightedGreen = false;
        boneView.highlightedRed   = false;
        boneView.onAlphaEnd = onDestroyBone;
        boneView.transform.SetParent(transform);
        boneView.moveTo(m_boneTemplate.transform.localPosition.x, m_boneTemplate.transform.localPosition.y, boneView.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
        boneView.scaleTo(m_boneTemplate.rect.width / boneView.GetComponent<RectTransform>().rect.width, m_boneTemplate.rect.height / boneView.GetComponent<RectTransform>().rect.height, boneView.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
        boneView.alphaTo(0.0f, boneView.m_animationDuration, 0.0f);
        return;
      }
      
      // With a delay, Animate2 runs the same steps later.
      string eventname = "placeBoneDeck_" + (++g_deckCtr).ToString();
      eventSign(eventname, Animate2);
      eventSchedule(eventname, 1,  0, (long)(m_delay * 1000.0f), bone);
    }
    
    public void Animate2(LGEvent e) {
      eventUnsign(e.m_name, Animate2);
      EVRONIABone boneView = e.m_data as EVRONIABone;
      boneView.highlightedRed   = false;
      boneView.highlightedBlue  = false;
      boneView.highlightedGreen = false;
      boneView.onAlphaEnd = onDestroyBone;
      boneView.transform.SetParent(transform);
      boneView.moveTo(m_boneTemplate.transform.localPosition.x, m_boneTemplate.transform.localPosition.y, boneView.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
      boneView.scaleTo(m_boneTemplate.rect.width / boneView.GetComponent<RectTransform>().rect.width, m_boneTemplate.rect.height / boneView.GetComponent<RectTransform>().rect.height, boneView.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
      boneView.alphaTo(0.0f, boneView.m_animationDuration, 0.0f);
    }
    
    /// <summary>
    /// Takes the deck off its owner and drops the template reference.
    /// </summary>
    public override void destroy () {
      m_owner.removeChild(this);
      m_boneTemplate = null;
    }
    
    /// <summary>
    /// Hides the base handler with new instead of overriding it, and calls setImage after
    /// unlinking.
    /// </summary>
    public new void onDestroyBone (EVRONIAObject bone) {
      EVRONIABone b = bone as EVRONIABone;
      if (m_owner != null) m_owner.removeChild(b);
      if (b.m_model != null) b.m_model.m_view = null;
      b.m_model = null;
      setImage();
    }
    
    /// <summary>
    /// base.clean binds the fades to the base onDestroyBone, which does not refresh the image. So
    /// the image is updated here once, right after the list is cleared.
    /// </summary>
    public override void clean () {
      base.clean();
      setImage();
    }
  }
}
