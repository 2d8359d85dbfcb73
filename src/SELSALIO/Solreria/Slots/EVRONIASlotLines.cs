/*
 * Draws a slot's pay lines and their numbered end caps inside this object's RectTransform, using
 * line geometry from the slot model. Lines are LineRenderers placed under three group objects that
 * are built on first use, one per style (normal, active, passive). Each group is scaled by width/5
 * and height/3, which turns line points into local positions. Caps are prefab clones under a
 * fourth group, positioned by the same scaling done by hand. Event handlers subscribed in onCreate
 * clear the lines on spin start, big win and match-3 init, and onRetire unsubscribes them and
 * destroys every group. Caps are first placed 0.4 seconds after creation.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
	public class EVRONIASlotLines : EVRONIAObject 
	{
		/// <summary>
		/// Templates cloned by showCaps for the start and the end of a line.
		/// </summary>
		public GameObject	m_capLeft;
		public GameObject	m_capRight;	
		
		/// <summary>
		/// Material from LGSlotCommonModule, assigned to every line renderer made in showLine.
		/// </summary>
		protected Material 	m_material;

		/// <summary>
		/// Holds the cap clones; showCaps rebuilds it from scratch on each call and deleteCaps
		/// destroys it.
		/// </summary>
		protected GameObject m_parentCaps;
		
		/// <summary>
		/// Line groups, one per style. Each is null until the first showLine of that style, and the
		/// delete methods set it back to null so the next call builds a fresh group.
		/// </summary>
		protected GameObject m_parentNormal;
		protected GameObject m_parentActive;
		protected GameObject m_parentPassive;
	
		/// <summary>
		/// Taken from m_slot in onCreate, so m_slot must be assigned before creation.
		/// </summary>
		protected VELDETOSlotModel m_model;
		protected VELDETOSlotLines m_lines;
		protected RectTransform m_rectTransform;
		
		public LGWSlot 	m_slot;

		void Awake()
		{
		}
		
		protected override void onCreate()
		{
			base.onCreate();
			
			// The model's lines and the rect cached here are used by every later draw and cap
			// placement.
			m_model				= m_slot.m_modelSlot;
			m_lines				= m_model.lines();
			m_rectTransform 	= transform as RectTransform;
			m_material			= LGSlotCommonModule.lineMaterial();
			
			// Each subscription here is matched by an eventUnsign in onRetire with the same path
			// and handler.
			eventSign("/event/slot/spin/Start", 			onSpinStart);
			eventSign("/event/slot/anim/bigwin", 			onAnimBigwin);			
			eventSign("/event/slot/anim/bigwin/end", 		onAnimBigwinEnd);	
			eventSign("/event/match3/match3/init",			onMatch3InitEnd);
			
			// Unity's Invoke calls showCaps by name after 0.4 seconds; showCaps returns early if
			// isCreate() is false by then.
			Invoke("showCaps", 0.4f);
		}
		
		protected override void onRetire()
		{	
			eventUnsign("/event/slot/spin/Start", 			onSpinStart);
			eventUnsign("/event/slot/anim/bigwin", 			onAnimBigwin);			
			eventUnsign("/event/slot/anim/bigwin/end", 		onAnimBigwinEnd);	
			eventUnsign("/event/match3/match3/init",		onMatch3InitEnd);
			
			// Lines and caps are destroyed before base.onRetire runs.
			clear();	
			deleteCaps();
			
			base.onRetire();
		}	
		
		
		
		/// <summary>
		/// On a big win the lines are destroyed and the object hidden; onAnimBigwinEnd only shows
		/// it again and does not redraw any line.
		/// </summary>
		protected void onAnimBigwin(LGEvent e)
		{
			clear();
			hide();
		}
		
		protected void onAnimBigwinEnd(LGEvent e)
		{
			show();
		}
		
		/// <summary>
		/// At each spin start the previous lines are removed and show() is called, as after a big
		/// win.
		/// </summary>
		protected void onSpinStart(LGEvent e)
		{
			clear();
			show();
		}
		
		protected void onMatch3InitEnd(LGEvent e)
		{
			clear();
		}
		
        
		
		
		/// <summary>
		/// Destroys all three line groups but leaves the caps in place; the next showLine of a
		/// style rebuilds that style's group.
		/// </summary>
		public void clear()
		{
			deleteLinesNormal();
			deleteLinesActive();
			deleteLinesPassive();
		}
		
		/// <summary>
		/// Turns the built line groups on or off without destroying them; groups not yet built are
		/// skipped and caps are not affected.
		/// </summary>
		public void setActiveLines(bool b)
		{
			if (m_parentNormal)
			{
				m_parentNormal.SetActive(b);
			}
			
			if (m_parentActive)
			{
				m_parentActive.SetActive(b);
			}
			
			if (m_parentPassive)
			{
				m_parentPassive.SetActive(b);
			}
		}
		
		
        void Update()
        {
        }


		/// <summary>
		/// Turns a RectTransform's pixel offsets into anchor fractions of its parent and zeroes the
		/// offsets, so the rect keeps its place but now stretches with the parent. Example: parent
		/// width 500, anchorMin.x 0 and offsetMin.x 100 give anchorMin.x 0.2. Returns without
		/// change when the transform or its parent is not a RectTransform.
		/// </summary>
		static void AnchorsToCorners(RectTransform t)
		{
			if (t == null)
			{
				return;
			}
			
			RectTransform parent = t.parent as RectTransform;

			if (t == null || parent == null)
			{
				return;
			}
			
			Vector2 newAnchorsMin = new Vector2(t.anchorMin.x + t.offsetMin.x / parent.rect.width,
												t.anchorMin.y + t.offsetMin.y / parent.rect.height);
            
			Vector2 newAnchorsMax = new Vector2(t.anchorMax.x + t.offsetMax.x / parent.rect.width,
												t.anchorMax.y + t.offsetMax.y / parent.rect.height);

			t.anchorMin 	= newAnchorsMin;
			t.anchorMax 	= newAnchorsMax;
			t.offsetMin 	= new Vector2(0, 0);
			t.offsetMax 	= new Vector2(0, 0);
		}
		
		/// <summary>
		/// Rebuilds the cap group. A cap goes on the first point of each line in the current group
		/// that takes a left cap and on the last point of each that takes a right cap, each
		/// labelled with its line id.
		/// </summary>
		public void showCaps()
		{
			if (!isCreate())
			{
				return;
			}
			
			// Same cell scaling as the line groups, applied by hand because the cap group has unit
			// scale. With a 1000 by 600 rect, a point (2, 1) lands at (400, 200) before the cap
			// offset.
			Vector3 scale = new Vector3( m_rectTransform.rect.width / 5, m_rectTransform.rect.height / 3, 150);
			
			parentCreateCaps();
			
			// Caps follow the line ids listed in the model's current group, in that order.
			VELDETOSlotGroup 	slotGroup 	= m_model.group(m_model.groupCurrent());
			int             c 			= slotGroup.positions().Count;
			
			for (int i = 0; i < c; i++)
			{
				int 		lineId	= slotGroup.positions()[i];
				VELDETOSlotLine line	= m_lines.line(lineId);
				
				if (line.isLeft() || line.isBothCaps())
				{
					// The position index i shifts each cap along z by i/150, which the z scale of
					// 150 turns into i units, so each cap gets its own depth. The model's capLeft
					// value then moves the cap along x.
					Vector3	point 		= (line.point(0) + Vector3.forward * i / 150);
					Vector3 pointNormal = new Vector3(point.x * scale.x, point.y * scale.y, point.z * scale.z) + new Vector3(m_lines.capLeft(), 0, 0);
							
					GameObject prefab = GameObject.Instantiate(m_capLeft);
					prefab.transform.SetParent(m_parentCaps.transform, false);
					prefab.transform.localPosition 	= pointNormal;
					prefab.transform.localScale 	= new Vector3(m_capLeft.transform.localScale.x, m_capLeft.transform.localScale.y, m_capLeft.transform.localScale.z);
					// The cap prefab must have a Text child and an EVRONIASlotCapOver component, or
					// these calls throw.
					prefab.GetComponentInChildren<Text>().text = lineId.ToString();
					prefab.GetComponent<EVRONIASlotCapOver>().idSet(lineId);
					
					// Runs after the position is set, so the offsets converted to anchors include
					// the cap's final place.
					AnchorsToCorners(prefab.transform as RectTransform);
				}
				
				if (line.isRight() || line.isBothCaps())
				{
					// Right caps sit on the line's last point and are moved along x by capRight
					// instead.
					Vector3	point 		= (line.point(line.pointCount() - 1) + Vector3.forward * i / 150);
					Vector3 pointNormal = new Vector3(point.x * scale.x, point.y * scale.y, point.z * scale.z) + new Vector3(m_lines.capRight(), 0, 0);
				
					GameObject prefab = GameObject.Instantiate(m_capRight);
					prefab.transform.SetParent(m_parentCaps.transform, false);
					prefab.transform.localPosition 	= pointNormal;
					prefab.transform.localScale 	= new Vector3(m_capRight.transform.localScale.x, m_capRight.transform.localScale.y, m_capRight.transform.localScale.z);
					prefab.GetComponentInChildren<Text>().text = lineId.ToString();
					prefab.GetComponent<EVRONIASlotCapOver>().idSet(lineId);
					
					AnchorsToCorners(prefab.transform as RectTransform);
				}
			}
		}		
		
		
		/// <summary>
		/// Deletes any existing cap group first, so repeated showCaps calls replace the caps
		/// instead of adding to them. The new group has unit scale and sits at the rect's
		/// lower-left corner, the origin that line points are measured from.
		/// </summary>
		protected GameObject parentCreateCaps()
		{
			deleteCaps();
		
			m_parentCaps = new GameObject();
			m_parentCaps.AddComponent<RectTransform>();
			m_parentCaps.transform.SetParent(transform);
			m_parentCaps.transform.localPosition 	= m_rectTransform.rect.min;
			m_parentCaps.transform.localScale 		= Vector3.one;
			m_parentCaps.transform.localEulerAngles	= new Vector3(0, 0, 0);
			m_parentCaps.name						= "caps";
			
			AnchorsToCorners(m_parentCaps.transform as RectTransform);
				
			return m_parentCaps;
		}
		
		/// <summary>
		/// Returns the existing group when there is one, so repeated showLineNormal calls add
		/// children to the same group until clear or deleteLinesNormal runs. A new group sits at
		/// the rect's lower-left corner with scale width/5, height/3 and 150, so a local line point
		/// (x, y) ends at (x·width/5, y·height/3) from that corner.
		/// </summary>
		protected GameObject parentCreateNormal()
		{
			if (m_parentNormal)
			{
				return m_parentNormal;
			}

			m_parentNormal = new GameObject();
			m_parentNormal.transform.SetParent(transform);
			m_parentNormal.transform.localPosition = m_rectTransform.rect.min;  
			
			Vector3 scale = new Vector3( m_rectTransform.rect.width / 5, m_rectTransform.rect.height / 3, 150);

			m_parentNormal.transform.localScale = scale;
			m_parentNormal.transform.localEulerAngles = new Vector3(0, 0, 0);
			m_parentNormal.name = "linesgroupnormal";
			
			return m_parentNormal;
		}
		
		
		/// <summary>
		/// Same as parentCreateNormal, for the active style.
		/// </summary>
		protected GameObject parentCreateActive()
		{
			if (m_parentActive)
			{
				return m_parentActive;
			}
		
			m_parentActive = new GameObject();
			m_parentActive.transform.SetParent(transform);
			m_parentActive.transform.localPosition = m_rectTransform.rect.min;  
			
			Vector3 scale = new Vector3( m_rectTransform.rect.width / 5, m_rectTransform.rect.height / 3, 150);
	
			m_parentActive.transform.localScale = scale;
			m_parentActive.transform.localEulerAngles = new Vector3(0, 0, 0);
			m_parentActive.name = "linesgroupactive";
			
			return m_parentActive;
		}
		
		
		/// <summary>
		/// Same as parentCreateNormal, for the passive style.
		/// </summary>
		protected GameObject parentCreatePassive()
		{
			if (m_parentPassive)
			{
				return m_parentPassive;
			}

			m_parentPassive = new GameObject();
			m_parentPassive.transform.SetParent(transform);
			m_parentPassive.transform.localPosition = m_rectTransform.rect.min;  
			
			Vector3 scale = new Vector3( m_rectTransform.rect.width / 5, m_rectTransform.rect.height / 3, 150);

			m_parentPassive.transform.localScale = scale;
			m_parentPassive.transform.localEulerAngles = new Vector3(0, 0, 0);
			m_parentPassive.name = "linesgrouppassive";
			
			return m_parentPassive;
		}
		
		
		/// <summary>
		/// Unity's Destroy takes effect at the end of the frame; the field is set to null at once
		/// so later calls treat the group as gone.
		/// </summary>
		public void deleteCaps()
		{
			if (m_parentCaps != null)
			{
				Destroy(m_parentCaps);
				m_parentCaps = null;
			}
		}
		
		public void deleteLinesNormal()
		{
			if (m_parentNormal != null)
			{
				Destroy(m_parentNormal);
				m_parentNormal = null;
			}
		}
		
		public void deleteLinesActive()
		{
			if (m_parentActive != null)
			{
				Destroy(m_parentActive);
				m_parentActive = null;
			}
		}
		
		public void deleteLinesPassive()
		{
			if (m_parentPassive != null)
			{
				Destroy(m_parentPassive);
				m_parentPassive = null;
			}
		}
		
	
		/// <summary>
		/// Draws line id as one LineRenderer named id_glow under parent, in parent's local space
		/// and in the glow colour; an unknown id draws nothing. Width is 0.01 per thickness unit,
		/// so the default of 2 gives 0.02.
		/// </summary>
		public void showLine(GameObject parent, int id, Color color, Color glow, int thickness	= 2)
		{
			VELDETOSlotLine line = m_lines.line(id);
			
			if (line == null)
			{
				return;
			}
			
			// Re-enables all built line groups, which setActiveLines(false) may have turned off.
			setActiveLines(true);
			
			//glow
			GameObject childGlow = new GameObject(id + "_glow", typeof(RectTransform));
			childGlow.transform.SetParent(parent.transform);
			childGlow.transform.localPosition		= new Vector3(0, 0, 0);
			childGlow.transform.localScale 			= Vector3.one;
			childGlow.transform.localEulerAngles 	= new Vector3(0, 0, 0);
			
			LineRenderer rendererGlow 				= childGlow.AddComponent<LineRenderer>();
			rendererGlow.numCornerVertices 			= 4;
			rendererGlow.widthMultiplier 			= 0.01f * thickness;
			rendererGlow.useWorldSpace 				= false;
			rendererGlow.positionCount 				= line.pointCount();
			rendererGlow.generateLightingData 		= true;
			
			rendererGlow.material = m_material;
			rendererGlow.material.color = glow;
			rendererGlow.material.SetColor("_EmissionColor", glow);
			rendererGlow.sortingOrder = 2;
			
			// Each step writes points i and i+1, so after pointCount-1 steps every point is set; a
			// line of 5 points takes 4 steps. For a line with a single point the loop does not
			// run.
			int c = line.pointCount() - 1;
			for (int i = 0; i < c; i++ )
			{
				Vector3 p1 = line.point(i);
				Vector3 p2 = line.point(i + 1);

				rendererGlow.SetPosition(i + 0, p1);
				rendererGlow.SetPosition(i + 1, p2);
			}
		}
		
		/// <summary>
		/// The three style entry points differ only in the group used and in the colour, glow and
		/// thickness read from the model's lines.
		/// </summary>
		public void showLineNormal(int id)
		{
			showLine(parentCreateNormal(), id, m_lines.colorNormal(), m_lines.glowNormal(), m_lines.thicknessNormal());
		}
		
		public void showLineActive(int id)
		{
			showLine(parentCreateActive(), id, m_lines.colorActive(), m_lines.glowActive(), m_lines.thicknessActive());
		}
		
		public void showLinePassive(int id)
		{
			showLine(parentCreatePassive(), id, m_lines.colorPassive(), m_lines.glowPassive(), m_lines.thicknessPassive());
		}
	}
}
