/*
 * Keeps a list of bone views and sets display flags on them: active, blue, green and red
 * highlight, shadowed, disclosed and freezed. A flag can be set on every bone, on the bones of a
 * given model set, or later through a scheduled named event. Each flag has three layers: a
 * one-argument setter for every non-gap bone, a set-based setter that can also invert the flag on
 * bones outside the set, and a delayed setter that packs its arguments into an event whose handler
 * calls back into the set-based one. The list is emptied either by a fade that unlinks each bone
 * when its alpha animation ends, or at once. Placement and display hooks are empty here and are
 * filled in by subclasses such as the deck.
 */
using System.Collections.Generic;

using UnityEngine;

using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Bone {
  public class EVRONIABoneCollection : EVRONIAActiveObject, ILGVBoneCollection {
    public EVRONIAObject        m_bonePrefab;
    public RectTransform    m_view;
    public RectTransform    m_boneTemplate;
    public bool             m_immediate;
    public VELDETOBoneCollection m_model;
    
    /// <summary>
    /// Views held by this collection. The foreach loops below cast each entry to EVRONIABone, so
    /// every entry must be an EVRONIABone or null, or the loop throws InvalidCastException.
    /// </summary>
    protected List<ILGVBone> m_bones;
    /// <summary>
    /// Shared by every instance and every subclass. Each delayed call increments it, so its event
    /// name, such as vcollectionActive_5, differs from earlier ones and the handler can unsign just
    /// that name.
    /// </summary>
    protected static int g_vcollectionCtr = 0;
    
    
    /// <summary>
    /// Creating the list here means bones() and the loops never meet a null list, even before any
    /// bone is placed.
    /// </summary>
    public EVRONIABoneCollection () {
      m_bones         = new List<ILGVBone>();
    }
    
    /// <summary>
    /// The base placement, removal and display hooks do nothing; EVRONIABoneDeck overrides
    /// placeBone, setDelay, destroy and clean.
    /// </summary>
    public virtual void placeBone (
      ILGVBone bone,
      int      pos
    ) {}
    
    public virtual void removeBone (
      ILGVBone bone
    ) {}
    
    public virtual void displayBonesFrom (float delay) {}
    public virtual void displayBonesTo (float delay) {}
    
    /// <summary>
    /// Returns the live list, not a copy, so a caller that adds or removes entries changes what the
    /// flag setters and clean walk over.
    /// </summary>
    public virtual List<ILGVBone> bones () {
      return m_bones;
    }
    
    public virtual void setDelay (float delay) {}
    public virtual void displayBones (float delay) {}
    public virtual void destroy () {}
    
    /// <summary>
    /// Fades each bone to alpha 0 over its own animation duration, and the fade-end callback does
    /// the actual unlinking. The list is cleared right away, so bones that are still fading are no
    /// longer reached by the flag setters.
    /// </summary>
    public virtual void clean () {
      foreach (EVRONIABone bone in m_bones) {
        if (bone != null) {
          // Set before alphaTo starts so the callback is in place when the fade ends. Inside this
          // class the name binds to this onDestroyBone, even when a subclass hides it with new.
          bone.onAlphaEnd = onDestroyBone;
          bone.alphaTo(0.0f, bone.m_animationDuration, 0.0f);
        }
      }
      
      m_bones.Clear();
    }
    
    /// <summary>
    /// Runs when a bone's fade ends. It takes the view off the owner and breaks the model-view link
    /// both ways, so the model no longer points at a removed view. The argument is expected to be
    /// an EVRONIABone.
    /// </summary>
    public void onDestroyBone (EVRONIAObject bone) {
      EVRONIABone b = bone as EVRONIABone;
      if (m_owner != null) m_owner.removeChild(b);
      if (b.m_model != null) b.m_model.m_view = null;
      b.m_model = null;
    }
    
    /// <summary>
    /// Does the same unlinking as clean, but synchronously and with no fade, so the bones have left
    /// the owner before this returns.
    /// </summary>
    public virtual void cleanImmediate () {
      foreach (EVRONIABone bone in m_bones) {
        if (bone != null) {
          if (m_owner != null) m_owner.removeChild(bone);
          if (bone.m_model != null) bone.m_model.m_view = null;
          bone.m_model = null;
        }
      }
      
      m_bones.Clear();
    }
    
    /// <summary>
    /// With modify set, every non-gap bone is written: bones whose model is in the set get active,
    /// and all others get the opposite. For example, set {A} with active true over bones A, B and C
    /// gives A true, B false and C false. Without modify, only set members whose view is in this
    /// collection change, gap checks are skipped, and other bones keep their value. A null set
    /// falls back to setting every non-gap bone.
    /// </summary>
    public void bonesPropertyActive (
      VELDETOBoneSet bones,
      bool       active,
      bool       modify
    ) {
      if(bones == null) { bonesPropertyActive(active); return; }
      if(modify) {
        foreach(EVRONIABone v in m_bones) {
          if(v != null && v.m_model != null && !v.m_model.m_gap) {
            if(bones.bones().Contains(v.m_model)) {
              v.m_active = active;
            }
            else {
              v.m_active = !active;
            }
          } 
        }
      }
      else {
        foreach(VELDETOBone b in bones.bones()) {
          // Membership is tested by the model's view reference, so a bone whose view belongs to
          // another collection is left alone.
          if(m_bones.Contains(b.m_view)) {
            (b.m_view as EVRONIABone).m_active = active;
          }
        }
      }
    }
    
    /// <summary>
    /// Applies the same three modes as bonesPropertyActive to the blue highlight. The green, red,
    /// shadowed, disclosed and freezed methods below follow the same pattern for their own flag.
    /// </summary>
    public virtual void bonesPropertyHighlightedBlue (
      VELDETOBoneSet bones,
      bool       highlighted,
      bool       modify
    ) {
      if(bones == null) { bonesPropertyHighlightedBlue(highlighted); return; }
      if(modify) {
        foreach(EVRONIABone v in m_bones) {
          if(v != null && v.m_model != null && !v.m_model.m_gap) {
            if(bones.bones().Contains(v.m_model)) {
              v.highlightedBlue = highlighted;
            }
            else {
              v.highlightedBlue = !highlighted;
            }
          } 
        }
      }
      else {
        foreach(VELDETOBone b in bones.bones()) {
          if(m_bones.Contains(b.m_view)) {
            (b.m_view as EVRONIABone).highlightedBlue = highlighted;
          }
        }
      }
    }
    
    public virtual void bonesPropertyHighlightedGreen (VELDETOBoneSet bones, bool highlighted, bool modify) {
      if(bones == null) { bonesPropertyHighlightedGreen(highlighted); return; }
      if(modify) {
        foreach(EVRONIABone v in m_bones) {
          if(v != null && v.m_model != null && !v.m_model.m_gap) {
            if(bones.bones().Contains(v.m_model)) {
              v.highlightedGreen = highlighted;
            }
            else {
              v.highlightedGreen = !highlighted;
            }
          } 
        }
      }
      else {
        foreach(VELDETOBone b in bones.bones()) {
          if(m_bones.Contains(b.m_view)) {
            (b.m_view as EVRONIABone).highlightedGreen = highlighted;
          }
        }
      }
    }
    
    public virtual void bonesPropertyHighlightedRed (VELDETOBoneSet bones, bool highlighted, bool modify) {
      if(bones == null) { bonesPropertyHighlightedRed(highlighted); return; }
      if(modify) {
        foreach(EVRONIABone v in m_bones) {
          if(v != null && v.m_model != null && !v.m_model.m_gap) {
            if(bones.bones().Contains(v.m_model)) {
              v.highlightedRed = highlighted;
            }
            else {
              v.highlightedRed = !highlighted;
            }
          } 
        }
      }
      else {
        foreach(VELDETOBone b in bones.bones()) {
          if(m_bones.Contains(b.m_view)) {
            (b.m_view as EVRONIABone).highlightedRed = highlighted;
          }
        }
      }
    }
    
    public void bonesPropertyShadowed (VELDETOBoneSet bones, bool shadowed, bool modify) {
      if(bones == null) { bonesPropertyShadowed(shadowed); return; }
      if(modify) {
        foreach(EVRONIABone v in m_bones) {
          if(v != null && v.m_model != null && !v.m_model.m_gap) {
            if(bones.bones().Contains(v.m_model)) {
              v.shadowed = shadowed;
            }
            else {
              v.shadowed = !shadowed;
            }
          } 
        }
      }
      else {
        foreach(VELDETOBone b in bones.bones()) {
          if(m_bones.Contains(b.m_view)) {
            (b.m_view as EVRONIABone).shadowed = shadowed;
          }
        }
      }
    }
    
    public void bonesPropertyDisclosed (VELDETOBoneSet bones, bool disclosed, bool modify) {
      if(bones == null) { bonesPropertyDisclosed(disclosed); return; }
      if(modify) {
        foreach(EVRONIABone v in m_bones) {
          if(v != null && v.m_model != null && !v.m_model.m_gap) {
            if(bones.bones().Contains(v.m_model)) {
              v.disclosed = disclosed;
            }
            else {
              v.disclosed = !disclosed;
            }
          } 
        }
      }
      else {
        foreach(VELDETOBone b in bones.bones()) {
          if(m_bones.Contains(b.m_view)) {
            (b.m_view as EVRONIABone).disclosed = disclosed;
          }
        }
      }
    }
    
    public void bonesPropertyFreezed (
      VELDETOBoneSet bones,
      bool       freezed,
      bool       modify
    ) {
      if(bones == null) { bonesPropertyFreezed(freezed); return; }
      if(modify) {
        foreach(EVRONIABone v in m_bones) {
          if(v != null && v.m_model != null && !v.m_model.m_gap) {
            if(bones.bones().Contains(v.m_model)) {
              v.freezed = freezed;
            }
            else {
              v.freezed = !freezed;
            }
          } 
        }
      }
      else {
        foreach(VELDETOBone b in bones.bones()) {
          if(m_bones.Contains(b.m_view)) {
            (b.m_view as EVRONIABone).freezed = freezed;
          }
        }
      }
    }
    
    /// <summary>
    /// Defers setting every bone. The flag travels as a boxed int (1 or 0), and the delay in
    /// seconds becomes milliseconds, so 0.25 becomes 250. The handler is signed under a fresh name
    /// just before scheduling.
    /// </summary>
    public void bonesPropertyActive (bool active, float delay) {
      string eventname = "vcollectionActive_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onActive);
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), active ? 1 : 0);
    }
    
    /// <summary>
    /// A null set takes the all-bones path. Otherwise the set and both flags go into a
    /// three-element object array, which the handler tells apart from the plain int.
    /// </summary>
    public void bonesPropertyActive (VELDETOBoneSet bones, bool active, bool modify, float delay) {
      if(bones == null) { bonesPropertyActive(active, delay); return; }
      string eventname = "vcollectionActive_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onActive);
      var data = new object[] { bones, (active ? 1 : 0), (modify ? 1 : 0) };
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), data);
    }
    
    /// <summary>
    /// Unsigns itself by the event name first, so each scheduled call runs its handler once. A
    /// boxed int means all bones. Anything else is read as the array built by the set-based
    /// overload and passed on to the immediate set-based method.
    /// </summary>
    protected void onActive (LGEvent e) {
      if(e.m_name != null) eventUnsign(e.m_name, onActive);
      // Both senders in this class give a non-null payload: either a boxed int or an object array,
      // and GetType is how the two shapes are told apart.
      if(e.m_data.GetType() == typeof(int)) {
        bool value = (int)e.m_data != 0;
        bonesPropertyActive(null, value, false);
        return;
      }
      var data       = e.m_data as object[];
      var bones      = data[0] as VELDETOBoneSet;
      var active     = (int) data[1] != 0;
      var modify     = (int) data[2] != 0;
      bonesPropertyActive(bones, active, modify);
      return;
    }
    
    /// <summary>
    /// The delayed highlight, shadow, disclosure and freeze methods below repeat the active
    /// pattern, each with its own event prefix and handler.
    /// </summary>
    public void bonesPropertyHighlightedBlue (bool highlighted, float delay) {
      string eventname = "vcollectionHighlightedBlue_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onHighlightedBlue);
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), highlighted ? 1 : 0);
    }
    
    public void bonesPropertyHighlightedBlue (VELDETOBoneSet bones, bool highlighted, bool modify, float delay) {
      if(bones == null) { bonesPropertyHighlightedBlue(highlighted, delay); return; }
      string eventname = "vcollectionHighlightedBlue_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onHighlightedBlue);
      var data = new object[] { bones, (highlighted ? 1 : 0), (modify ? 1 : 0) };
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), data);
    }
    
    protected void onHighlightedBlue (LGEvent e) {
      if(e.m_name != null) eventUnsign(e.m_name, onHighlightedBlue);
      if(e.m_data.GetType() == typeof(int)) {
        bool value = (int)e.m_data != 0;
        bonesPropertyHighlightedBlue(null, value, false);
        return;
      }
      var data       = e.m_data as object[];
      var bones      = data[0] as VELDETOBoneSet;
      var highlighted = (int) data[1] != 0;
      var modify     = (int) data[2] != 0;
      bonesPropertyHighlightedBlue(bones, highlighted, modify);
      return;
    }
    
    public void bonesPropertyHighlightedGreen (bool highlighted, float delay) {
      string eventname = "vcollectionHighlightedGreen_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onHighlightedGreen);
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), highlighted ? 1 : 0);
    }
    
    public void bonesPropertyHighlightedGreen (VELDETOBoneSet bones, bool highlighted, bool modify, float delay) {
      if(bones == null) { bonesPropertyHighlightedGreen(highlighted, delay); return; }
      string eventname = "vcollectionHighlightedGreen_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onHighlightedGreen);
      var data = new object[] { bones, (highlighted ? 1 : 0), (modify ? 1 : 0) };
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), data);
    }
    
    protected void onHighlightedGreen (LGEvent e) {
      if(e.m_name != null) eventUnsign(e.m_name, onHighlightedGreen);
      if(e.m_data.GetType() == typeof(int)) {
        bool value = (int)e.m_data != 0;
        bonesPropertyHighlightedGreen(null, value, false);
        return;
      }
      var data       = e.m_data as object[];
      var bones      = data[0] as VELDETOBoneSet;
      var highlighted = (int) data[1] != 0;
      var modify     = (int) data[2] != 0;
      bonesPropertyHighlightedGreen(bones, highlighted, modify);
      return;
    }
    
    public void bonesPropertyHighlightedRed (bool highlighted, float delay) {
      string eventname = "vcollectionHighlightedRed_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onHighlightedRed);
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), highlighted ? 1 : 0);
    }
    
    public void bonesPropertyHighlightedRed (VELDETOBoneSet bones, bool highlighted, bool modify, float delay) {
      if(bones == null) { bonesPropertyHighlightedRed(highlighted, delay); return; }
      string eventname = "vcollectionHighlightedRed_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onHighlightedRed);
      var data = new object[] { bones, (highlighted ? 1 : 0), (modify ? 1 : 0) };
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), data);
    }
    
    protected void onHighlightedRed (LGEvent e) {
      if(e.m_name != null) eventUnsign(e.m_name, onHighlightedRed);
      if(e.m_data.GetType() == typeof(int)) {
        bool value = (int)e.m_data != 0;
        bonesPropertyHighlightedRed(null, value, false);
        return;
      }
      var data       = e.m_data as object[];
      var bones      = data[0] as VELDETOBoneSet;
      var highlighted = (int) data[1] != 0;
      var modify     = (int) data[2] != 0;
      bonesPropertyHighlightedRed(bones, highlighted, modify);
      return;
    }
    
    public void bonesPropertyShadowed (bool shadowed, float delay) {
      string eventname = "vcollectionShadowed_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onShadowed);
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), shadowed ? 1 : 0);
    }
    
    public void bonesPropertyShadowed (VELDETOBoneSet bones, bool shadowed, bool modify, float delay) {
      if(bones == null) { bonesPropertyShadowed(shadowed, delay); return; }
      string eventname = "vcollectionShadowed_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onShadowed);
      var data = new object[] { bones, (shadowed ? 1 : 0), (modify ? 1 : 0) };
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), data);
    }
    
    protected void onShadowed (LGEvent e) {
      if(e.m_name != null) eventUnsign(e.m_name, onShadowed);
      if(e.m_data.GetType() == typeof(int)) {
        bool value = (int)e.m_data != 0;
        bonesPropertyShadowed(null, value, false);
        return;
      }
      var data       = e.m_data as object[];
      var bones      = data[0] as VELDETOBoneSet;
      var shadowed   = (int) data[1] != 0;
      var modify     = (int) data[2] != 0;
      bonesPropertyShadowed(bones, shadowed, modify);
      return;
    }
    
    public void bonesPropertyDisclosed (bool disclosed, float delay) {
      string eventname = "vcollectionDisclosede_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onDisclosed);
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), disclosed ? 1 : 0);
    }
    
    public void bonesPropertyDisclosed (VELDETOBoneSet bones, bool disclosed, bool modify, float delay) {
      if(bones == null) { bonesPropertyDisclosed(disclosed, delay); return; }
      string eventname = "vcollectionDisclosed_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onDisclosed);
      var data = new object[] { bones, (disclosed ? 1 : 0), (modify ? 1 : 0) };
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), data);
    }
    
    protected void onDisclosed(LGEvent e) {
      if(e.m_name != null) eventUnsign(e.m_name, onDisclosed);
      if(e.m_data.GetType() == typeof(int)) {
        bool value = (int)e.m_data != 0;
        bonesPropertyDisclosed(null, value, false);
        return;
      }
      var data       = e.m_data as object[];
      var bones      = data[0] as VELDETOBoneSet;
      var disclosed  = (int) data[1] != 0;
      var modify     = (int) data[2] != 0;
      bonesPropertyDisclosed(bones, disclosed, modify);
      return;
    }
    
    public void bonesPropertyFreezed (bool freezed, float delay) {
      string eventname = "vcollectionFreezed_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onFreezed);
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), freezed ? 1 : 0);
    }
    
    public void bonesPropertyFreezed (VELDETOBoneSet bones, bool freezed, bool modify, float delay) {
      if(bones == null) { bonesPropertyFreezed(freezed, delay); return; }
      string eventname = "vcollectionFreezed_" + (++g_vcollectionCtr).ToString();
      eventSign(eventname, onFreezed);
      var data = new object[] { bones, (freezed ? 1 : 0), (modify ? 1 : 0) };
      eventSchedule(eventname, 1, (long)(delay * 1000.0f), (long)(delay * 1000.0f), data);
    }
    
    protected void onFreezed (LGEvent e) {
      if(e.m_name != null) eventUnsign(e.m_name, onFreezed);
      if(e.m_data.GetType() == typeof(int)) {
        bool value = (int)e.m_data != 0;
        bonesPropertyFreezed(null, value, false);
        return;
      }
      var data       = e.m_data as object[];
      var bones      = data[0] as VELDETOBoneSet;
      var freezed    = (int) data[1] != 0;
      var modify     = (int) data[2] != 0;
      bonesPropertyFreezed(bones, freezed, modify);
      return;
    }
    
    /// <summary>
    /// Sets the flag on every bone whose model exists and is not a gap, skipping null entries and
    /// gap bones. The other one-argument setters below do the same for their flag.
    /// </summary>
    public void bonesPropertyActive (bool active) {
      foreach(EVRONIABone v in m_bones) {
        if(v != null && v.m_model != null && !v.m_model.m_gap) {
          v.m_active = active;
        } 
      }
    }
    
    public void bonesPropertyHighlightedBlue (bool highlighted) {
      foreach(EVRONIABone v in m_bones) {
        if(v != null && v.m_model != null && !v.m_model.m_gap) {
          v.highlightedBlue = highlighted;
        } 
      }
    }
    
    public void bonesPropertyHighlightedGreen (bool highlighted) {
      foreach(EVRONIABone v in m_bones) {
        if(v != null && v.m_model != null && !v.m_model.m_gap) {
          v.highlightedGreen = highlighted;
        } 
      }
    }
    
    public void bonesPropertyHighlightedRed (bool highlighted) {
      foreach(EVRONIABone v in m_bones) {
        if(v != null && v.m_model != null && !v.m_model.m_gap) {
          v.highlightedRed = highlighted;
        } 
      }
    }
    
    public void bonesPropertyShadowed (bool shadowed) {
      foreach(EVRONIABone v in m_bones) {
        if(v != null && v.m_model != null && !v.m_model.m_gap) {
          v.shadowed = shadowed;
        } 
      }
    }
    
    public void bonesPropertyDisclosed (bool disclosed) {
      foreach(EVRONIABone v in m_bones) {
        if(v != null && v.m_model != null && !v.m_model.m_gap) {
          v.disclosed = disclosed;
        } 
      }
    }
    
    public void bonesPropertyFreezed (bool freezed) {
      foreach(EVRONIABone v in m_bones) {
        if(v != null && v.m_model != null && !v.m_model.m_gap) {
          v.freezed = freezed;
        } 
      }
    }
  }
}
