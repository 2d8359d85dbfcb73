/*
 * Draws slot paylines and their numbered end caps over a RectTransform area, where one grid unit
 * is a fifth of the area's width and a third of its height. onCreate reads the line set from the
 * slot model, subscribes to spin, big-win and match3 events, and schedules showCaps; those events
 * clear the drawn lines and show or hide the object. showLineNormal, showLineActive and
 * showLinePassive each lazily build their own scaled parent, and showLine adds one LineRenderer
 * under it per call, so lines of one kind pile up until clear destroys the parents. Caps live
 * under a separate parent that clear leaves alone; only showCaps and onRetire replace or remove
 * it.
 */
using UnityEngine;
using SELSALIO.Game.Slots;
using SELSALIO.Common.Events;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotLines : EVRONIAObject
    {
        /// <summary>
        /// Prefabs cloned by showCaps for each line's left and right ends; a clone must carry a
        /// child Text and an EVRONIASlotCapOver component.
        /// </summary>
        public GameObject m_capLeft;
        public GameObject m_capRight;

        /// <summary>
        /// Material given to every LineRenderer in showLine, taken from LGSlotCommonModule in
        /// onCreate.
        /// </summary>
        protected Material m_material;

        /// <summary>
        /// The caps parent is built by parentCreateCaps and the three line parents by their
        /// parentCreate methods; each delete method destroys its parent and sets the field back to
        /// null.
        /// </summary>
        protected GameObject m_parentCaps;
        protected GameObject m_parentNormal;
        protected GameObject m_parentActive;
        protected GameObject m_parentPassive;

        protected VELDETOSlotModel m_model;
        protected VELDETOSlotLines m_lines;
        protected RectTransform m_rectTransform;

        /// <summary>
        /// Source of the model read in onCreate, so it has to be assigned before the object is
        /// created.
        /// </summary>
        public LGWSlot m_slot;

        //////////////////////////////////////////////////////////////////////
        void Awake()
        {
        }

        //////////////////////////////////////////////////////////////////////
        protected override void onCreate()
        {
            base.onCreate();
            m_model = m_slot.m_modelSlot;
            m_lines = m_model.lines();
            m_rectTransform = transform as RectTransform;
            m_material = LGSlotCommonModule.lineMaterial();
            
            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/anim/bigwin", onAnimBigwin);
            eventSign("/event/slot/anim/bigwin/end", onAnimBigwinEnd);
            eventSign("/event/match3/match3/init", onMatch3InitEnd);
            // Unity's Invoke calls showCaps by its name after 0.4 seconds, so renaming the method
            // stops the caps from appearing; showCaps checks isCreate in case the object was
            // retired in the meantime.
            Invoke("showCaps", 0.4f);
        }

        //////////////////////////////////////////////////////////////////////
        protected override void onRetire()
        {
            // Unsubscribes the four handlers subscribed in onCreate, then removes every line and
            // cap parent before the base retire runs.
            eventUnsign("/event/slot/spin/Start", onSpinStart);
            eventUnsign("/event/match3/match3/init", onMatch3InitEnd);
            eventUnsign("/event/slot/anim/bigwin", onAnimBigwin);
            eventUnsign("/event/slot/anim/bigwin/end", onAnimBigwinEnd);
            clear();
            deleteCaps();
            base.onRetire();
        }

        //////////////////////////////////////////////////////////////////////
        protected void onAnimBigwin(LGEvent e)
        {
            // A big win removes all drawn lines and hides the object; onAnimBigwinEnd shows it
            // again without redrawing, so lines come back only when a showLine method is called.
            clear();
            hide();
        }

        //////////////////////////////////////////////////////////////////////
        protected void onAnimBigwinEnd(LGEvent e)
        {
            show();
        }

        //////////////////////////////////////////////////////////////////////
        protected void onSpinStart(LGEvent e)
        {
            // Each new spin starts with no lines drawn.
            clear();
            show();
        }

        //////////////////////////////////////////////////////////////////////
        protected void onMatch3InitEnd(LGEvent e)
        {
            clear();
        }

        //////////////////////////////////////////////////////////////////////
        public void clear()
        {
            // Destroys the three line parents but keeps the caps; the next showLine call of each
            // kind rebuilds its parent.
            deleteLinesNormal();
            deleteLinesActive();
            deleteLinesPassive();
        }

        //////////////////////////////////////////////////////////////////////
        public void setActiveLines(bool b)
        {
            // Unity's implicit bool test treats a destroyed object as false, so parents that were
            // never built or were deleted are skipped. showLine calls this with true, which
            // switches all three parents back on even if they were turned off earlier.
            if (m_parentNormal) m_parentNormal.SetActive(b);
            if (m_parentActive) m_parentActive.SetActive(b);
            if (m_parentPassive) m_parentPassive.SetActive(b);
        }

        //////////////////////////////////////////////////////////////////////
        void Update()
        {
        }

        //////////////////////////////////////////////////////////////////////
        static void AnchorsToCorners(RectTransform t)
        {
            // Moves the offsets into the anchors so the rect keeps its place but stretches with
            // its parent. For example, a parent 1000 wide with anchorMin.x 0 and offsetMin.x 100
            // gives anchorMin.x 0.1 and offsetMin.x 0. It returns without change when t is not
            // under a RectTransform.
            if (t == null)
                return;

            RectTransform parent = t.parent as RectTransform;

            if (t == null || parent == null)
                return;

            Vector2 newAnchorsMin = new Vector2(t.anchorMin.x + t.offsetMin.x / parent.rect.width, t.anchorMin.y + t.offsetMin.y / parent.rect.height);
            Vector2 newAnchorsMax = new Vector2(t.anchorMax.x + t.offsetMax.x / parent.rect.width, t.anchorMax.y + t.offsetMax.y / parent.rect.height);
            t.anchorMin = newAnchorsMin;
            t.anchorMax = newAnchorsMax;
            t.offsetMin = new Vector2(0, 0);
            t.offsetMax = new Vector2(0, 0);
        }

        //////////////////////////////////////////////////////////////////////
        public void showCaps()
        {
            if (isCreate() == false) 
                return;

            // z is scaled by 150 so that the i/150 depth step below becomes exactly i. For
            // example, a 1000 by 600 rect gives a scale of (200, 200, 150).
            Vector3 scale = new Vector3(m_rectTransform.rect.width / 5, m_rectTransform.rect.height / 3, 150);
            // Rebuilds the caps parent, so calling showCaps again replaces the old caps instead of
            // adding to them.
            parentCreateCaps();

            // Caps are made only for the line ids in the model's current group; i is the id's
            // index in that list and sets the cap's depth.
            VELDETOSlotGroup group = m_model.group(m_model.groupCurrent());
            for (int i = 0; i < group.positions().Count; ++i)
            {
                int lineId = group.positions()[i];
                VELDETOSlotLine line = m_lines.line(lineId);
                
                // The isLeft, isRight and isBothCaps flags decide whether a line gets a left cap,
                // a right cap, or both.
                if (line.isLeft() || line.isBothCaps())
                {
                    // Worked example with scale (200, 200, 150): a first point (0, 1.5) at i = 2
                    // gives v = (0, 1.5, 0.0133) and p = (0, 300, 2), before capLeft is added to
                    // x.
                    Vector3 v = line.point(0)+Vector3.forward*i/150;
                    Vector3 p = new Vector3(v.x*scale.x, v.y*scale.y, v.z*scale.z);
                    p = new Vector3(p.x + m_lines.capLeft(), p.y, p.z);
                    // When capLine is 0 the line's own x is dropped and the cap sits at the left
                    // edge, at x = capLeft.
                    if (m_lines.capLine() == 0)
                    {
                        p = new Vector3(0 + m_lines.capLeft(), p.y, p.z);
                    }

                    GameObject capLeft = Instantiate(m_capLeft);
                    capLeft.transform.SetParent(m_parentCaps.transform, false);
                    capLeft.transform.localPosition = p;
                    
                    capLeft.transform.localScale = 
                        new Vector3(m_capLeft.transform.localScale.x,
                                    m_capLeft.transform.localScale.y,
                                    m_capLeft.transform.localScale.z);
                    // The cap shows the line id and passes the same id to its EVRONIASlotCapOver.
                    capLeft.GetComponentInChildren<UnityEngine.UI.Text>().text = lineId.ToString();
                    capLeft.GetComponent<EVRONIASlotCapOver>().idSet(lineId);
                    AnchorsToCorners(capLeft.transform as RectTransform);
                }
    
                if (line.isRight() || line.isBothCaps())
                {
                    // The right cap uses the line's last point, with the same i-based depth as the
                    // left cap.
                    Vector3 v = line.point(line.pointCount() - 1) + Vector3.forward * i / 150;
                    Vector3 p = new Vector3(v.x * scale.x, v.y * scale.y, v.z * scale.z);
                    p = new Vector3(p.x + m_lines.capRight(), p.y, p.z);
                    // When capLine is 0 the cap goes to the right edge, 5 grid units across (1000
                    // for a rect 1000 wide), plus capRight.
                    if (m_lines.capLine() == 0)
                    {
                        p = new Vector3(5 * scale.x, p.y, p.z);
                        p = new Vector3(p.x + m_lines.capRight(), p.y, p.z);
                    }

                    GameObject capRight = Instantiate(m_capRight);
                    capRight.transform.SetParent(m_parentCaps.transform, false);
                    capRight.transform.localPosition = p;

                    capRight.transform.localScale =
                        new Vector3(m_capRight.transform.localScale.x,
                                    m_capRight.transform.localScale.y,
                                    m_capRight.transform.localScale.z);
                    capRight.GetComponentInChildren<UnityEngine.UI.Text>().text = lineId.ToString();
                    capRight.GetComponent<EVRONIASlotCapOver>().idSet(lineId);
                    AnchorsToCorners(capRight.transform as RectTransform);
                }
            }
        }

        //////////////////////////////////////////////////////////////////////
        protected GameObject parentCreateCaps()
        {
            // Old caps are destroyed first. Unity's Destroy takes effect at the end of the frame,
            // but the field is cleared at once, so the new parent replaces it immediately.
            deleteCaps();
            m_parentCaps = new GameObject();
            m_parentCaps.AddComponent<RectTransform>();
            m_parentCaps.transform.SetParent(transform);
            // rect.min is the bottom-left corner in local space, so grid point (0, 0) lands there.
            // The scale stays at one because showCaps already multiplies cap positions by the grid
            // scale.
            m_parentCaps.transform.localPosition = m_rectTransform.rect.min;
            m_parentCaps.transform.localScale = Vector3.one;
            m_parentCaps.transform.localEulerAngles = new Vector3(0, 0, 0);
            m_parentCaps.name = "caps";
            AnchorsToCorners(m_parentCaps.transform as RectTransform);
            return m_parentCaps;
        }

        //////////////////////////////////////////////////////////////////////
        protected GameObject parentCreateNormal()
        {
            // Returns the existing parent, so all normal lines drawn between two clears share it.
            if (m_parentNormal)
            {
                return m_parentNormal;
            }

            m_parentNormal = new GameObject();
            m_parentNormal.transform.SetParent(transform);
            m_parentNormal.transform.localPosition = m_rectTransform.rect.min;
            // Unlike the caps parent, this parent carries the grid scale itself, so LineRenderer
            // points given in grid units are stretched over the rect.
            Vector3 scale = new Vector3(m_rectTransform.rect.width/5, m_rectTransform.rect.height/3, 150);
            m_parentNormal.transform.localScale = scale;
            m_parentNormal.transform.localEulerAngles = new Vector3(0, 0, 0);
            m_parentNormal.name = "linesgroupnormal";
            return m_parentNormal;
        }

        //////////////////////////////////////////////////////////////////////
        protected GameObject parentCreateActive()
        {
            // Built like the normal parent but kept separate, so active lines can be removed on
            // their own with deleteLinesActive.
            if (m_parentActive)
            {
                return m_parentActive;
            }
            
            m_parentActive = new GameObject();
            m_parentActive.transform.SetParent(transform);
            m_parentActive.transform.localPosition = m_rectTransform.rect.min;
            Vector3 scale = new Vector3(m_rectTransform.rect.width/5, m_rectTransform.rect.height/3, 150);
            m_parentActive.transform.localScale = scale;
            m_parentActive.transform.localEulerAngles = new Vector3(0, 0, 0);
            m_parentActive.name = "linesgroupactive";
            return m_parentActive;
        }

        //////////////////////////////////////////////////////////////////////
        protected GameObject parentCreatePassive()
        {
            if (m_parentPassive)
            {
                return m_parentPassive;
            }
            
            // Built like the normal parent; passive lines get their own parent, removed by
            // deleteLinesPassive.
            m_parentPassive = new GameObject();
            m_parentPassive.transform.SetParent(transform);
            m_parentPassive.transform.localPosition = m_rectTransform.rect.min;
            Vector3 scale = new Vector3(m_rectTransform.rect.width/5, m_rectTransform.rect.height/3, 150);
            m_parentPassive.transform.localScale = scale;
            m_parentPassive.transform.localEulerAngles = new Vector3(0, 0, 0);
            m_parentPassive.name = "linesgrouppassive";
            return m_parentPassive;
        }

        //////////////////////////////////////////////////////////////////////
        public void deleteCaps()
        {
            // Does nothing when there are no caps, so both parentCreateCaps and onRetire can call
            // it whatever the state.
            if (m_parentCaps != null)
            {
                Destroy(m_parentCaps);
                m_parentCaps = null;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public void deleteLinesNormal()
        {
            if (m_parentNormal != null)
            {
                Destroy(m_parentNormal);
                m_parentNormal = null;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public void deleteLinesActive()
        {
            if (m_parentActive != null)
            {
                Destroy(m_parentActive);
                m_parentActive = null;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public void deleteLinesPassive()
        {
            if (m_parentPassive != null)
            {
                Destroy(m_parentPassive);
                m_parentPassive = null;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public void showLine(GameObject parent, int id, Color color, Color glow, int thickness=2)
        {
             // An id unknown to the line set draws nothing and leaves the parents' active state as
             // it was.
             VELDETOSlotLine line = m_lines.line(id);
            if (line == null)
            {
                return;
            }

            setActiveLines(true);

            // Each call adds a new child named after the id, and nothing removes an earlier child
            // with the same id, so a line drawn twice before clear exists twice.
            GameObject gameObject = new GameObject(id.ToString()+"_glow", typeof (RectTransform));
            gameObject.transform.SetParent(parent.transform);
            gameObject.transform.localPosition = new Vector3(0, 0, 0);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);

            LineRenderer m_lineRenderer = gameObject.AddComponent<LineRenderer>();
            m_lineRenderer.numCornerVertices = 4;
            // With the default thickness of 2 the width multiplier is 0.02.
            m_lineRenderer.widthMultiplier = 0.01f*thickness;
            // Local-space points make the line take the parent's grid scale, so line points are
            // given in grid units.
            m_lineRenderer.useWorldSpace = false;
            m_lineRenderer.positionCount = line.pointCount();
            m_lineRenderer.generateLightingData = true;
            m_lineRenderer.material = m_material;
            // The glow color sets both the material color and its emission color.
            m_lineRenderer.material.color = glow;
            m_lineRenderer.material.SetColor("_EmissionColor", glow);
            
            m_lineRenderer.sortingOrder = 2;

            // Each step writes points i and i+1, so inner points are written twice with the same
            // value. A line of n points fills all n positions, and with fewer than two points the
            // loop does not run.
            for (int i = 0; i < line.pointCount() - 1; ++i)
            {
                Vector3 a = line.point(i);
                Vector3 b = line.point(i + 1);
                m_lineRenderer.SetPosition(i, a);
                m_lineRenderer.SetPosition(i + 1, b);
            }
        }

        //////////////////////////////////////////////////////////////////////
        public void showLineNormal(int id)
        {
            // Normal, active and passive lines differ only in their parent and in the color, glow
            // and thickness read from the line set.
            showLine(parentCreateNormal(), id, m_lines.colorNormal(), m_lines.glowNormal(), m_lines.thicknessNormal());
        }

        //////////////////////////////////////////////////////////////////////
        public void showLineActive(int id)
        {
            showLine(parentCreateActive(), id, m_lines.colorActive(), m_lines.glowActive(), m_lines.thicknessActive());
        }

        //////////////////////////////////////////////////////////////////////
        public void showLinePassive(int id)
        {
            showLine(parentCreatePassive(), id, m_lines.colorPassive(), m_lines.glowPassive(), m_lines.thicknessPassive());
        }
    }
}
