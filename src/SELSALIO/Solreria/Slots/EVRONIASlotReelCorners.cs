/*
 * Drives one vertical slot reel made of UI Image components. Update runs a per-frame state machine
 * that scrolls the images and swaps their sprites as they wrap. Slot-wide events subscribed in
 * onCreate move the reel along. Spin start schedules a staggered pre-spin, the result event copies
 * the stop symbols, and the stopping event schedules when filling begins. Filling, damping and
 * post-spin then land the result rows and send a reel stop event carrying the reel id. Animation,
 * bonus, gamble and freeze events later change the materials and sprites of the visible rows. The
 * image list, the saved rect layouts and the index of a stretched double symbol are shared by all
 * phases, and the image order left by postSpin is where the next spin starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Game.Slots;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots {
	public class EVRONIASlotReelCorners : EVRONIAObject {
		/// <summary>
		/// Update runs Prespin, Basespin, Filling, Damping and Postspin in that order until the
		/// state returns to None. None and Waitspin do nothing per frame, and Waitspin covers the
		/// start delay before Prespin.
		/// </summary>
		public enum StateSpin {
			None,
			Waitspin,
			Prespin,
			Basespin,
			Filling,
			Damping,
			Postspin
		}

		public int m_id;

		/// <summary>
		/// After onCreate this holds m_count visible rows followed by two hidden extra images.
		/// postSpin reorders it so the landed top row is at index 0.
		/// </summary>
		public List<Image> m_slots;
		/// <summary>
		/// Anchors and offsets of each image, recorded at creation and matched to m_slots by index.
		/// They are used to undo the two-row stretch of a double symbol.
		/// </summary>
		internal List<RectTransformSlot> m_rects;

		public bool m_isSpin;

		public StateSpin m_state = StateSpin.None;
		protected bool m_isQuickStop = false;
		/// <summary>
		/// Visible row count, taken before the two extra images are appended.
		/// </summary>
		protected int  m_count;

		/// <summary>
		/// Geometry set by boundSet: top row y, bottom wrap limit, row pitch and wrap distance.
		/// m_delta is the pixel step of the current frame.
		/// </summary>
		public float m_startY,
			m_endY,
			m_betweenY,
			m_backY,
			m_delta;

		/// <summary>
		/// Pixels the reel climbs during pre-spin, and how far the landing image overshoots below
		/// its rest row in damping before post-spin lifts it back.
		/// </summary>
		private float m_preOtkat   =  40f,
		              m_postOtkat  =  60f;
		/// <summary>
		/// Upward pixels accumulated during pre-spin, compared with m_preOtkat.
		/// </summary>
		protected float m_PreSpinPx  =   0f;

		/// <summary>
		/// Per-reel stagger: starting waits m_startDelay*(id-1), and stopping waits
		/// m_stoppingDelay*(id-1) plus any bonus time.
		/// </summary>
		public float m_startDelay    = 0.08f,
		             m_stoppingDelay = 0.30f;

		public float m_speed        = 1800f,
		             m_speedCurrent = 1800f;

		/// <summary>
		/// m_indexLast is the image that received the final stop symbol, and postSpin rotates the
		/// list to start at it. m_indexSymbolDouble is the image stretched over two rows, or -1
		/// when there is none.
		/// </summary>
		public int m_indexLast       = -1,
		           m_indexSymbolDouble = -1;

		/// <summary>
		/// Distance the last filled image must travel to its rest row, and how much of it has been
		/// covered; damping slows the reel by their ratio.
		/// </summary>
		public float m_dampingLength =   1f,
		             m_dampingPx     =   0f;

		/// <summary>
		/// Stop symbols still to be placed on wrapping images during filling, consumed from the
		/// end.
		/// </summary>
		List<int> m_reelStop;

		private Material m_materialSpriteNormal;
		private Material m_materialSpriteTint;
		private bool m_isSymbolsDouble;

		[SerializeField]
		protected LGWSlot m_slot;

		/// <summary>
		/// Returns early while a double symbol is stretched, which keeps the previous bounds.
		/// Example: startY 200, row 1 at 100, 3 rows gives pitch 100, endY -100 and backY 500. That
		/// is the span of all five images, so a wrapped image lands one pitch above the topmost
		/// one.
		/// </summary>
		protected void boundSet() {
			if (m_indexSymbolDouble >= 0)	{
				return;
			}

			m_startY   = m_slots[0].rectTransform.localPosition.y;
			m_betweenY = m_startY - m_slots[1].rectTransform.localPosition.y;

			m_endY     = m_startY - (m_betweenY * m_count);
			m_backY    = (m_count + 2) * m_betweenY;
		}

		VELDETOSlotModel m_model;

		protected override void onCreate() {
			base.onCreate();

			// Falls back to the nearest LGWSlot above the parent when none is assigned in the
			// inspector.
			if (m_slot == null) {
				m_slot = transform.parent.GetComponentInParent<LGWSlot>();
			}
			
			m_indexSymbolDouble = -1;
			m_isSymbolsDouble = m_slot.isSymbolsDouble();

			m_materialSpriteNormal = m_slot.materialSpriteReels();
			m_materialSpriteTint = m_slot.materialSpriteTint();

			m_state = StateSpin.None;
			m_isQuickStop = false;
			m_PreSpinPx = 0f;
			m_dampingPx = 0f;
			
			// Captured before the two extra images are added, so it stays the visible row count.
			m_count = m_slots.Count;
			boundSet();

			Image im = null;
			m_model = m_slot.m_modelSlot;

			// With a result available the rows show it; otherwise they show consecutive strip
			// symbols from a random position.
			VELDETOSlotSpinResult result = m_model.result();
			// The integer Random.Range excludes its maximum, so index falls in 1..symbolCount-9.
			int index = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount() - 8 );
			int prevSymbol = -1;

			for (int i=0; i < m_slots.Count; i++) {
				im = m_slots[i];
				int symbol = -1;
				if (result != null)	{
					symbol = result.reel(m_id)[i];
				}
				else {
					symbol = m_model.reel(m_id).symbol(index + i);
					prevSymbol = m_model.reel(m_id).symbol(index + i - 1);

					// When a strip symbol repeats the previous one, the window jumps three strip
					// positions ahead, and the jump carries over to the rows after it.
					if (symbol == prevSymbol)	{
						index += 3;
						symbol = m_model.reel(m_id).symbol(index + i);
					}
				}
				// Symbol 0 becomes -1, which spriteCreate replaces with a random strip symbol.
				if (symbol == 0) symbol = -1;
				im.sprite = spriteCreate(symbol);

				im.overrideSprite = spriteCreate(symbol);
				prevSymbol = symbol;
			}

			// Two hidden copies of the first image are stacked one and two rows above it. Each is
			// shifted by the anchor gap between rows 0 and 1, and they feed the top of the reel
			// while it spins.
			var im0 = m_slots[0];
			var imP = Instantiate( im0.gameObject, im0.transform.position, im0.transform.rotation, im0.transform.parent).GetComponent<Image>();
			imP.sprite = spriteCreate(-1);
			imP.gameObject.SetActive(false);

			var rect0 = m_slots[0].rectTransform;
            var rect1 = m_slots[1].rectTransform;
			var delta = rect0.anchorMin.y - rect1.anchorMin.y;

			Vector2 anchorMin = imP.rectTransform.anchorMin;
			anchorMin.y += delta;
			imP.rectTransform.anchorMin = anchorMin;

			Vector2 anchorMax = imP.rectTransform.anchorMax;
			anchorMax.y += delta;
			imP.rectTransform.anchorMax = anchorMax;

			var im1 = Instantiate( imP.gameObject, imP.transform.position, imP.transform.rotation, imP.transform.parent).GetComponent<Image>();
			im1.sprite = spriteCreate(-1);
			im1.gameObject.SetActive(false);

			anchorMin = im1.rectTransform.anchorMin;
			anchorMin.y += delta;
			im1.rectTransform.anchorMin = anchorMin;

			anchorMax = im1.rectTransform.anchorMax;
			anchorMax.y += delta;
			im1.rectTransform.anchorMax = anchorMax;

			// im1 is added before imP, so m_slots[m_count] is the upper copy and
			// m_slots[m_count+1] is the one just above row 0, matching the positions postSpin
			// restores.
			m_slots.Add(im1);
			m_slots.Add(imP);

			imP.transform.SetAsLastSibling();

			// Offsets whose components are both under 0.1 are snapped to zero, then each image's
			// layout is saved in m_rects at the same index.
			m_rects = new List<RectTransformSlot>();
			for (int i = 0; i < m_slots.Count; i++) {
				var rt = m_slots[i].rectTransform;
				/*
				*fix
				*/
				if(rt.offsetMin.x < 0.1f && rt.offsetMin.y < 0.1f) {
					rt.offsetMin = Vector2.zero;
				}

				if(rt.offsetMax.x < 0.1f && rt.offsetMax.y < 0.1f) {
					rt.offsetMax = Vector2.zero;
				}

				/*
				*set new RectTransform
				*/
				RectTransformSlot rf = new RectTransformSlot();
				rf.anchorMin = rt.anchorMin;
				rf.anchorMax = rt.anchorMax;
				rf.offsetMin = rt.offsetMin;
				rf.offsetMax = rt.offsetMax;

				m_rects.Add(rf);
			}
			// These handlers stay subscribed until onRetire removes the same list. The stopping
			// event is subscribed separately on each spin in onSpinStart.
			eventSign("/event/slot/eLinesChange",              onLinesChange);
			eventSign("/event/slot/spin/Start",                onSpinStart);
			eventSign("/event/slot/spin/rResult",              onSpinResult);
			eventSign("/event/slot/spin/Stop",                 onSpinStop);

			eventSign("/event/slot/anim/active",               onAnimActive);
			eventSign("/event/slot/anim/start",                onAnimStart);
			eventSign("/event/slot/anim/stop",                 onAnimStop);
			eventSign("/event/slot/anim/passive",              onAnimPassive);
			eventSign("/event/slot/anim/bigwin",               onAnimBigwin);
			eventSign("/event/slot/anim/shadow",               onShowShadow);
			eventSign("/event/slot/anim/expanding",            onShowExpanding);
			eventSign("/event/match3/match3/init",             onMatch3InitEnd);
			eventSign("/event/slot/gamble/start",              onGambleStart);

			eventSign("/event/slot/bonus/start",               onBonusStart);
			eventSign("/event/slot/bonus/end",                 onBonusOrGambleEnd);
			eventSign("/event/slot/bonus/freeze",              onFreeze);
			eventSign("/event/slot/bonus/freeze/other",        onFreezeOther);
		}

		protected override void onRetire() {
			eventUnsign("/event/slot/eLinesChange",            onLinesChange);
			eventUnsign("/event/slot/spin/Start",              onSpinStart);
			eventUnsign("/event/slot/spin/rResult",            onSpinResult);
			eventUnsign("/event/slot/spin/Stop",               onSpinStop);

			eventUnsign("/event/slot/anim/active",             onAnimActive);
			eventUnsign("/event/slot/anim/start",              onAnimStart);
			eventUnsign("/event/slot/anim/stop",               onAnimStop);
			eventUnsign("/event/slot/anim/passive",            onAnimPassive);
			eventUnsign("/event/slot/anim/bigwin",             onAnimBigwin);
			eventUnsign("/event/slot/anim/shadow",             onShowShadow);
			eventUnsign("/event/slot/anim/expanding",          onShowExpanding);
			eventUnsign("/event/match3/match3/init",           onMatch3InitEnd);
			eventUnsign("/event/slot/gamble/start",            onGambleStart);

			eventUnsign("/event/slot/bonus/start",             onBonusStart);
			eventUnsign("/event/slot/bonus/end",               onBonusOrGambleEnd);
			eventUnsign("/event/slot/bonus/freeze",            onFreeze);
			eventUnsign("/event/slot/bonus/freeze/other",      onFreezeOther);

			base.onRetire();
		}

		/// <summary>
		/// Caches the expanding sprite. It returns null without caching while the model's expanding
		/// symbol is 0; the cache is cleared on a script spin and rebuilt by bonus end and freeze.
		/// </summary>
		private Sprite spriteExpanding() {
			if(m_spriteExpanding == null){
				if(m_model.symbolExpanding() == 0){
					return null;
				}
				m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding());
			}
			return m_spriteExpanding;
		}

		/// <summary>
		/// -1 picks a random strip symbol from positions 1..symbolCount-1. While an expanding
		/// symbol is set, that symbol gets the cached expanding sprite and every other symbol its
		/// shadow sprite; otherwise the normal sprite is used.
		/// </summary>
		private Sprite spriteCreate(int symbol=-1) {
			if(symbol == -1) {
				int index = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount() );
				symbol = m_model.reel(m_id).symbol(index);
			}

			if(m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding()) {
				return spriteExpanding();
			}
			else if(m_model.symbolExpanding() > 0 && symbol != m_model.symbolExpanding()){
				return m_slot.symbolShadow(symbol);
			}

			return m_slot.symbol(symbol);
		}

		private Sprite spriteCreateExpanding(int symbol=-1) {
			if(symbol == -1) {
				int index = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount() );
				symbol = m_model.reel(m_id).symbol(index);
			}
			return m_slot.symbolExpanding(symbol);
		}

		private Sprite spriteCreateShadow(int symbol=-1) {
			if(symbol == -1) {
				int index = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount() );
				symbol = m_model.reel(m_id).symbol(index);
			}
			return m_slot.symbolShadow(symbol);
		}

		/// <summary>
		/// Makes the same choice as spriteCreate, but falls back to the small sprite; used for
		/// symbols shown while spinning and at stop.
		/// </summary>
		private Sprite spriteSmallCreate(int symbol=-1) {
			if(symbol == -1) {
				int index = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount() );
				symbol = m_model.reel(m_id).symbol(index);
			}

			if(m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding()) {
				return spriteExpanding();
			}
			else if(m_model.symbolExpanding() > 0 && symbol != m_model.symbolExpanding()){
				return m_slot.symbolShadow(symbol);
			}

			return m_slot.symbolSmall(symbol);
		}

		/// <summary>
		/// Falls back to the double sprite of symbol 2 when this symbol has none.
		/// </summary>
		private Sprite spriteDoubleCreate(int symbol) {
			if(m_slot.symbolDouble(symbol) != null) {
				return m_slot.symbolDouble(symbol);
			}
			return m_slot.symbolDouble(2);
		}

		/// <summary>
		/// A positive delta moves the image down. This method only activates images: the stretched
		/// double image, or any image within endY..startY+betweenY. Images that leave that band
		/// stay active.
		/// </summary>
		protected void moveSlot(int i, float delta)	{
			var rt = m_slots[i].rectTransform;
			
			rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - delta);

			if (i == m_indexSymbolDouble) {
				rt.gameObject.SetActive(true);
			}
			else if (!(rt.localPosition.y < m_endY || rt.localPosition.y > (m_startY + m_betweenY))) {
				rt.gameObject.SetActive(true);
			}
		}

		protected void onLinesChange(LGEvent e) {
			makeTintIfLinesAll();
		}
		/// <summary>
		/// In all-lines mode the line count sets how many leading reels are fully shown: up to 3
		/// lines reel 1, 9 lines reels 1-2, 27 lines reels 1-3, 81 lines reels 1-4, 243 lines all.
		/// The other reels get tintNoCentral, so at 27 lines reels 4 and 5 tint their top and
		/// bottom rows. Above 243 lines, or outside all-lines mode, nothing changes.
		/// </summary>
		protected void makeTintIfLinesAll() {
			if(m_model.isLinesAll()){
				int linesLimit = m_model.linesCurrent();
				if(linesLimit <= 3) {
					if(m_id == 1){
						reelNormal();
					}
					else{
						tintNoCentral();
					}
				}
				else if(linesLimit <= 9){
					if(m_id <= 2){
						reelNormal();
					}
					else{
						tintNoCentral();
					}
				}
				else if(linesLimit <= 27){
					if(m_id <= 3){
						reelNormal();
					}
					else{
						tintNoCentral();
					}
				}
				else if(linesLimit <= 81){
					if(m_id <= 4){
						reelNormal();
					}
					else{
						tintNoCentral();
					}
				}
				else if(linesLimit <= 243){
					reelNormal();
				}
			}
		}

		/// <summary>
		/// Affects the first three images only, keeping the middle one on the normal material.
		/// </summary>
		protected void tintNoCentral() {
			for(int i=0; i < 3; i++) {
				var im = m_slots[i];
				im.gameObject.SetActive(true);
				if(i == 1){
					im.material = m_materialSpriteNormal;
				}
				else{
					im.material = m_materialSpriteTint;
				}
			}
		}

		/// <summary>
		/// Each phase moves every image, including the two extras, once per frame.
		/// </summary>
		private void Update() {
			if(m_state == StateSpin.None || m_state == StateSpin.Waitspin) {
				return;
			}

			if (m_state == StateSpin.Prespin) {
				preSpin();
			}
			else if (m_state == StateSpin.Basespin) {
				spin();
			}
			else if (m_state == StateSpin.Filling) {
				filling();
			}
			else if (m_state == StateSpin.Damping) {
				damping();
			}
			else if (m_state == StateSpin.Postspin) {
				postSpin();
			}
		}

		/// <summary>
		/// Climbs at half speed. Example: speed 1800 and deltaTime 0.016 give round(14.4)=14 px per
		/// frame; after three frames 42 ≥ 40, so Basespin starts.
		/// </summary>
		protected void preSpin() {
			m_speedCurrent = m_speed / 2;
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);

			for (int i = 0; i < m_slots.Count; i++) {
				moveSlot(i, -m_delta);
			}

			m_PreSpinPx += m_delta;
			if (m_PreSpinPx >= m_preOtkat) {
				m_state = StateSpin.Basespin;
			}
		}

		/// <summary>
		/// Falls at full speed, and an image dropping past the limit is lifted by m_backY.
		/// Non-double images toggle overrideSprite between a random small sprite and null, so
		/// wrapped images alternate between a random symbol and their base sprite.
		/// </summary>
		protected void spin() {
			m_speedCurrent = m_speed;

			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			for (int i = 0; i < m_slots.Count; i++) {
				moveSlot(i, m_delta);
				// The stretched double image is tested by its anchored position against the limit
				// shifted by (i-1) row pitches, not against the plain bottom limit.
				if ((i != m_indexSymbolDouble && m_slots[i].rectTransform.localPosition.y < m_endY) || (i == m_indexSymbolDouble && m_slots[i].rectTransform.anchoredPosition.y < (m_endY + (i-1)*m_betweenY))) {

					/*
					* Changing sprite if it is finised
					*/

					if(i != m_indexSymbolDouble){
						if(m_slots[i].overrideSprite == null) {
							m_slots[i].overrideSprite = spriteSmallCreate();
						}
						else {
							m_slots[i].overrideSprite = null;
						}
					}
					

					// When the double image wraps, its saved layout is restored and it keeps its
					// overshoot below the limit. The double index is then cleared and the image
					// gets random small sprites.
					if(i == m_indexSymbolDouble) {
						var rt = m_slots[i].rectTransform;
						var rf = m_rects[i];

						var lp = rt.localPosition;
						var dif = m_slots[i].rectTransform.anchoredPosition.y - (m_endY + (i-1)*m_betweenY);

						rt.anchorMin       = rf.anchorMin;
						rt.anchorMax       = rf.anchorMax;
						rt.offsetMin       = rf.offsetMin;
						rt.offsetMax       = rf.offsetMax;
						rt.localPosition   = new Vector2(lp.x, m_endY + dif);

						m_indexSymbolDouble = -1;

						m_slots[i].sprite         = spriteSmallCreate();
						m_slots[i].overrideSprite = spriteSmallCreate();
					}

					moveSlot(i, -m_backY);
				}
			}
		}

		/// <summary>
		/// Does nothing once no stop symbols remain; otherwise it moves like spin, but wrapped
		/// images receive result symbols.
		/// </summary>
		protected void filling() {
			if (m_reelStop.Count == 0) {
				return;
			}

			m_speedCurrent = m_speed;
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			for (int i = 0; i < m_slots.Count; i++) {
				moveSlot(i, m_delta);
				if ((i != m_indexSymbolDouble && m_slots[i].rectTransform.localPosition.y < m_endY) || (i == m_indexSymbolDouble && m_slots[i].rectTransform.anchoredPosition.y < (m_endY + (i-1)*m_betweenY))) {

					/*
					* Changing sprite if it is finised
					*/
					if(i == m_indexSymbolDouble) {
						var rt = m_slots[i].rectTransform;
						var rf = m_rects[i];

						var lp = rt.localPosition;
						var dif = m_slots[i].rectTransform.anchoredPosition.y - (m_endY + (i-1)*m_betweenY);
	
						rt.anchorMin       = rf.anchorMin;
						rt.anchorMax       = rf.anchorMax;
						rt.offsetMin       = rf.offsetMin;
						rt.offsetMax       = rf.offsetMax;
						rt.localPosition   = new Vector2(lp.x, m_endY + dif);

						m_indexSymbolDouble = -1;
					}


					if(m_reelStop.Count == 0){
						LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!! filling m_reelStop.Count=" + m_reelStop.Count + " id=" + m_id + " slot i=" + i);
						moveSlot(i, -m_backY);
					}
					else {
						// Symbols are taken from the end, so the bottom row's symbol goes on the
						// first wrapped image and the rows above follow on top of it. Count+1
						// after removal is the 1-based row: for result [a,b,c], c comes first with
						// Count 2, giving row 3.
						int symbol = m_reelStop[m_reelStop.Count-1];
						m_reelStop.RemoveAt(m_reelStop.Count-1);
						bool isDouble = false;
						if( m_isSymbolsDouble && m_model.result().isDouble()) {
							int pos = m_model.pairToPos(m_id, m_reelStop.Count + 1);

							if(m_model.result().isPosDouble(pos)) {
								isDouble = true;
							}
						}

						// A double symbol lowers anchorMin by one more anchor height so the image
						// covers two rows, and it is drawn above its siblings.
						if(isDouble) {
							float delta = m_slots[i].rectTransform.anchorMax.y - m_slots[i].rectTransform.anchorMin.y;

							m_slots[i].rectTransform.anchorMin = new Vector2(m_slots[i].rectTransform.anchorMin.x, m_slots[i].rectTransform.anchorMin.y - delta);
							m_slots[i].transform.SetAsLastSibling();

							m_slots[i].overrideSprite = spriteDoubleCreate(symbol);

							int pos = m_model.pairToPos(m_id, m_reelStop.Count + 1);

							LGES.LogWarning("@@@ filling isFD pos=" + pos + " posDouble=" + m_model.result().posDouble(0));
						}
						else {
							m_slots[i].overrideSprite = spriteCreate(symbol);
						}

						moveSlot(i, -m_backY);

						// When the last stop symbol is placed, damping begins, with
						// m_dampingLength set to how far that image sits above startY.
						if (m_reelStop.Count == 0) {
							m_indexLast = i;
							m_dampingLength = m_slots[i].rectTransform.localPosition.y - m_startY;
							m_dampingPx = 0;
							m_state = StateSpin.Damping;
						}
					}
				}
			}
		}

		/// <summary>
		/// Speed is the remaining fraction times m_speed, floored at m_speed/3 and at 300. Example:
		/// speed 1800 and length 500 give 900 after 250 px covered; after 450 px the result is 180,
		/// which is raised to 600.
		/// </summary>
		protected void damping() {
			m_speedCurrent = Mathf.Round(((m_dampingLength - m_dampingPx) / m_dampingLength) * m_speed);
			if (m_speedCurrent < m_speed / 3) {
				m_speedCurrent = m_speed / 3;
			}
			if (m_speedCurrent < 300) {
				m_speedCurrent = 300;
			}
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			m_dampingPx += m_delta;
			for (int i = 0; i < m_slots.Count; i++) {
				moveSlot(i, m_delta);
				// Once the last image overshoots m_postOtkat below startY, post-spin starts, and
				// the image before it (the last index when it is 0) is lifted by m_backY.
				if (i == m_indexLast && m_slots[i].rectTransform.localPosition.y < (m_startY - m_postOtkat)) { //преход в постспин
					m_state = StateSpin.Postspin;
					int prev = i - 1;
					if (prev < 0) {
						prev = m_slots.Count - 1;
					}
					moveSlot(prev, -m_backY);
				}
			}
		}

		/// <summary>
		/// Rises at 30% speed until the last image passes startY, then lays out the final reel.
		/// </summary>
		protected void postSpin() {
			m_speedCurrent = Mathf.Round(m_speed * 0.3f);
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			m_dampingPx -= m_delta;
			for (int i = 0; i < m_slots.Count; i++) {
				moveSlot(i, -m_delta);
				if (i == m_indexLast && m_slots[i].rectTransform.localPosition.y > m_startY) {
					m_state = StateSpin.None;
				}
			}
			if (m_state == StateSpin.None) {
				// Rotates the list so m_indexLast becomes index 0; row i is then snapped to startY
				// - i*pitch.
				List<Image> sl = new List<Image>();
				for (int i = m_indexLast; i < m_slots.Count; i++) {
					sl.Add(m_slots[i]);
				}
				for (int i = 0; i < m_indexLast; i++) {
					sl.Add(m_slots[i]);
				}
				m_slots.Clear();
				m_slots = sl;

				for (int i=0; i < m_count; i++)	{
					m_slots[i].rectTransform.localPosition   = new Vector2(m_slots[i].rectTransform.localPosition.x, m_startY - m_betweenY*i);
				}

				// Result rows get their sprites, with double positions using the double sprite.
				List<int> result = m_model.result().reel(m_id);
				for (int i=0; i < result.Count; i++)	{
					int symbol = result[i];
					bool isDouble = false;
					if( m_isSymbolsDouble && m_model.result().isDouble()) {
						int pos = m_model.pairToPos(m_id, i + 1);

						if(m_model.result().isPosDouble(pos)) {
							isDouble = true;
						}
					}

					if(isDouble) {
						m_slots[i].sprite = spriteDoubleCreate(symbol);
						int pos = m_model.pairToPos(m_id, i + 1);
						

						LGES.LogWarning("@@@ postSpin 1 isFD pos=" + pos + " posDouble=" + m_model.result().posDouble(0) + " i=" + i + " symbol="+ symbol);
					}
					else {
						m_slots[i].sprite = spriteCreate(symbol);
					}
				}

				// The extras are parked hidden two pitches and one pitch above the top row.
				m_slots[m_count].rectTransform.localPosition   = new Vector2(m_slots[m_count].rectTransform.localPosition.x, m_startY + m_betweenY * 2 );
				m_slots[m_count+1].rectTransform.localPosition   = new Vector2(m_slots[m_count+1].rectTransform.localPosition.x, m_startY + m_betweenY);

				m_slots[m_count].gameObject.SetActive(false);
				m_slots[m_count+1].gameObject.SetActive(false);

				// Every image gets its saved layout back. Double result rows are stretched over
				// the row below and recorded in m_indexSymbolDouble, which also makes boundSet
				// keep its bounds on the next spin.
				for (int i=0; i < m_slots.Count; i++)	{
					var rt = m_slots[i].rectTransform;
					var rf = m_rects[i];

					rt.anchorMax       = rf.anchorMax;
					rt.offsetMin       = rf.offsetMin;
					rt.offsetMax       = rf.offsetMax;

					bool isDouble = false;

					if( m_isSymbolsDouble && i < result.Count && m_model.result().isDouble()) {
						int pos = m_model.pairToPos(m_id, i + 1);

						if(m_model.result().isPosDouble(pos)) {
							isDouble = true;
						}
					}

					if(isDouble) {
						float delta = rf.anchorMax.y - rf.anchorMin.y;

						rt.anchorMin = new Vector2(rf.anchorMin.x, rf.anchorMin.y - delta);
						rt.SetAsLastSibling();

						m_indexSymbolDouble = i;

						int pos = m_model.pairToPos(m_id, i + 1);

						LGES.LogWarning("@@@ postSpin 2 isFD pos=" + pos + " posDouble=" + m_model.result().posDouble(0) + " m_indexSymbolDouble set to " + i);
					}
					else {
						rt.anchorMin       = rf.anchorMin;
					}
				}

				eventSend("/event/slot/reel/stop", m_id);
			}
		}

		/// <summary>
		/// Invoke calls the method by name, so renaming spinStopAfterDelay breaks it without a
		/// compile error. The delay is 0.04 s per reel id.
		/// </summary>
		protected void onSpinStop(LGEvent e) {
			Invoke("spinStopAfterDelay", 0.04f*m_id);
		}
		/// <summary>
		/// Without a result nothing changes. Otherwise result rows get small sprites (a double
		/// sprite at the stretched index), and the extras get random small sprites.
		/// </summary>
		protected void spinStopAfterDelay() {
			if (m_model.result() == null) {
				return;
			}

			/*
			* Make Result
			*/ 
			var list = m_model.result().reel(m_id);
			for (int i = 0; i < list.Count; i++)	{
				if(i == m_indexSymbolDouble) {
					m_slots[i].sprite = spriteDoubleCreate(list[i]);	
				}
				else {
					m_slots[i].sprite = spriteSmallCreate(list[i]);	
				}
			}

			var sp = spriteSmallCreate();

			m_slots[m_count].overrideSprite = sp;
			m_slots[m_count].sprite = sp;
			
			var spP = spriteSmallCreate();

			m_slots[m_count+1].overrideSprite = spP;
			m_slots[m_count+1].sprite = spP;

			makeTintIfLinesAll();
		}

		/// <summary>
		/// The stopping event is subscribed on each spin, and onStopping unsubscribes on its first
		/// call, so it is handled once per spin.
		/// </summary>
		protected void onSpinStart(LGEvent e) {
			eventSign("/event/slot/stopping", onStopping);

			if(m_model.isStateScriptSpin()){
				m_spriteExpanding = null;
			}

			gameObject.SetActive(true);

			m_state = StateSpin.Waitspin;
			m_isQuickStop = false;

			for (int i=0; i < m_count; i++)	{
				m_slots[i].gameObject.SetActive(true);//basic_reel
				m_slots[i].material = m_materialSpriteNormal;
			}
			boundSet();
			StartCoroutine(startSpin());
		}

		/// <summary>
		/// Reel 1 starts at once, while reel 3 waits 2×0.08 = 0.16 s. Rows holding both sprites
		/// drop the override so the base sprite shows; the others get the previous result's small
		/// sprite, except the stretched double image.
		/// </summary>
		protected IEnumerator startSpin() {
			yield return new WaitForSeconds(m_startDelay * (m_id - 1));

			for (int i=0; i < m_count; i++)	{
				m_slots[i].gameObject.SetActive(true);//basic_reel
				m_slots[i].material = m_materialSpriteNormal;
			}
			if(m_model.resultPrev() != null) {
				List<int> result = m_model.resultPrev().reel(m_id);

				for (int i = 0; i < result.Count; i++)	{
					if (m_slots[i].sprite != null && m_slots[i].overrideSprite != null) {
						m_slots[i].overrideSprite = null;
					}
					else {
						if(i != m_indexSymbolDouble) {
							m_slots[i].sprite = spriteSmallCreate(result[i]);
						}
					}
				}
			}
			m_state = StateSpin.Prespin;
			m_PreSpinPx = 0f;
		}

		/// <summary>
		/// Copies the reel's result so filling can consume it without altering the model's list.
		/// </summary>
		protected void onSpinResult(LGEvent e) {
			List<int> r = m_model.result().reel(m_id);
			m_reelStop = new List<int>(r);
		}

		/// <summary>
		/// The event data is a bool quick-stop flag.
		/// </summary>
		protected void onStopping(LGEvent e) {
			eventUnsign("/event/slot/stopping", onStopping);

			//  * Check if quick stop

			m_isQuickStop = (bool)e.m_data;
			StartCoroutine(startStopping());
		}

		/// <summary>
		/// The wait is delay×(id-1) plus bonus time, with the delay halved on a quick stop. For one
		/// model handle, reels 4 and up wait 5×m_stoppingDelay more if reel 2 shows a bonus symbol,
		/// and reel 4 schedules a bonus stopping sound halfway into that. Other reels after the
		/// first add one delay per jackpot and half a delay per bonus on the previous reel.
		/// Example: reel 3, delay 0.3, previous reel with 1 jackpot and 2 bonuses gives 0.6+0.3+0.3
		/// = 1.2 s.
		/// </summary>
		protected IEnumerator startStopping() {
			
			//  * Sets slot stopping delay

			float delay = (m_isQuickStop)? m_stoppingDelay/2f : m_stoppingDelay;
			float bonusDelay = 0;

			if(m_model.handle() == "slots_m3aladdin" && m_id >= 4) {
				var list = m_model.result().reel(2);
				for (int i = 0; i < list.Count; i++)	{
					int symbol = list[i];

					if(m_model.symbolObject(symbol).isBonus()) {
						bonusDelay = m_stoppingDelay*5;
					}
				}

				if(m_id == 4 && bonusDelay > 0) {
					Invoke("playReelBonusStopping", delay * (m_id - 1) + bonusDelay/2);
				}
			}
			else if(m_id > 1) {
				bonusDelay = delay*m_model.result().countJackpot(m_id - 1) + delay/2*m_model.result().countBonus(m_id - 1);
			}

			Debug.LogWarning("id:" + m_id + " stop delay:" + (delay * (m_id - 1) + bonusDelay) + "  counts:" + m_model.result().countJackpot(m_id - 1) + "::" + m_model.result().countBonus(m_id - 1));

			yield return new WaitForSeconds(delay * (m_id - 1) + bonusDelay);			

			//  * Start stop spin for slot
			m_state = StateSpin.Filling;
			m_PreSpinPx = 0f;
		}

		protected void playReelBonusStopping(){
			m_slot.m_sounds.playReelBonusStopping();	
		}
		
		/// <summary>
		/// Tints every visible row, then reapplies the lines rule.
		/// </summary>
		protected void onAnimActive(LGEvent e)	{
			for (int i=0; i < m_count; i++)	{
				m_slots[i].material = m_materialSpriteTint;//basic_reel
			}
			makeTintIfLinesAll();
		}

		/// <summary>
		/// The window maps to a pair of reel x and 1-based row y. The row is hidden while its
		/// animation plays, and onAnimStop shows it again.
		/// </summary>
		protected void onAnimStart(LGEvent e) {
			int window = (int)e.m_data;

			VELDETOSlotSymbolCoord pair = m_model.windowToPair(window);

			if (pair.x == m_id) {
				m_slots[pair.y - 1].gameObject.SetActive(false);//basic_reel
			}
		}

		protected void onAnimStop(LGEvent e) {
			int window = (int)e.m_data;

			VELDETOSlotSymbolCoord pair = m_model.windowToPair(window);
			if (pair.x == m_id) {
				m_slots[pair.y - 1].gameObject.SetActive(true);//basic_reel
			}
		}

		/// <summary>
		/// Rows equal to the event's symbol get the expanding sprite; the others get their shadow
		/// sprite, or are tinted when there is none.
		/// </summary>
		protected void onShowShadow(LGEvent e) {
			int symbol = (int)e.m_data;

			List<int> result = m_model.result().reel(m_id);

			for (int i=0; i < result.Count; i++)	{
				m_slots[i].gameObject.SetActive(true);

				if(result[i] == symbol) {
					m_slots[i].material = m_materialSpriteNormal;
					
					var spE = spriteCreateExpanding(result[i]);
					m_slots[i].sprite = spE;
					m_slots[i].overrideSprite = spE;
				}
				else {
					var sp = spriteCreateShadow(result[i]);

					if(sp != null) {
						m_slots[i].material = m_materialSpriteNormal;
						m_slots[i].sprite = sp;
						m_slots[i].overrideSprite = sp;
					}
					else {
						m_slots[i].material = m_materialSpriteTint;
					}
				}
			}
		}

		protected void onShowExpanding(LGEvent e) {
			int col = (int)e.m_data;
			if(col != m_id){
				return;
			}
			StartCoroutine(showExpandingCoroutine());
		}

		/// <summary>
		/// After 0.1 s, each row not already holding the expanding symbol is converted, one at a
		/// time and 0.3 s apart, with a sound for each.
		/// </summary>
		protected IEnumerator showExpandingCoroutine() {
			List<int> reelResult = m_model.result().reel(m_id);
			yield return new WaitForSeconds(0.1f);
			for (int i=0; i < reelResult.Count; i++)	{
				if(reelResult[i] != m_model.symbolExpanding() ) {
					yield return new WaitForSeconds(0.3f);
					addToExpanding(i);
				}
			}
		}

		protected void addToExpanding(int i) {
			m_slots[i].gameObject.SetActive(true);
			m_slots[i].material = m_materialSpriteNormal;
			m_slots[i].sprite = spriteCreateExpanding(m_model.symbolExpanding());
			m_slots[i].overrideSprite = spriteCreateExpanding(m_model.symbolExpanding());
			m_slot.m_sounds.playExpanding();
		}

		protected void onAnimPassive(LGEvent e) {
			for (int i=0; i < m_count; i++)	{
				m_slots[i].gameObject.SetActive(true);//basic_reel
			}
			makeTintIfLinesAll();
		}

		protected void onAnimBigwin(LGEvent e) {
			for (int i=0; i < m_count; i++)	{
				m_slots[i].gameObject.SetActive(true);//basic_reel
			}
			makeTintIfLinesAll();
		}

		/// <summary>
		/// Activates the first three images and puts them on the normal material.
		/// </summary>
		protected void reelNormal() {
			for(int i=0; i < 3; i++) {
				var im = m_slots[i];
				im.gameObject.SetActive(true);
				im.material = m_materialSpriteNormal;
			}
		}

		protected void onBonusStart(LGEvent e) {
			reelNormal();
		}

		protected void onGambleStart(LGEvent e) {
			reelNormal();
		}
		
		protected void onMatch3InitEnd(LGEvent e) {
			reelNormal();
		}

		/// <summary>
		/// After an expanding bonus ends, rebuilds the cached expanding sprite if the model has an
		/// expanding symbol.
		/// </summary>
		protected void onBonusOrGambleEnd(LGEvent e) {
			if((e.m_data as VELDETOSlotBonusOrGambleResult).id() == VELDETOSlotModel.BONUS_TYPE_EXPANDING) {
				if(m_model.symbolExpanding() > 0) {
					m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding());
				}
			}
		}

		/// <summary>
		/// The event symbol becomes the cached expanding sprite. The first double position is
		/// mapped to a pair, and on reel 1 the image at index pos.y animates to that sprite over
		/// 1.2 s. Normal material goes only to reel 4's row where i+1 equals pos.y and reel 1's row
		/// where i equals pos.y; all other rows are tinted.
		/// </summary>
		protected void onFreeze(LGEvent e){
			int symbol = (int)e.m_data;
			m_spriteExpanding = spriteCreateExpanding(symbol);

			int doublePos = m_model.result().posDouble(0);
			VELDETOSlotSymbolCoord pos = m_model.windowToPair(doublePos);

			if(m_id == 1) {
				// Only images that are EVRONIASlotImage can animate to the new sprite; others are left
				// unchanged.
				var slotImg = m_slots[pos.y] as EVRONIASlotImage;
				if(slotImg != null){
					slotImg.gotoSprite(m_spriteExpanding, 1.2f);
				}
			}
			
			for (int i=0; i < m_count; i++)	{
				m_slots[i].gameObject.SetActive(true);

				if ((m_id == 4 && (i+1) == pos.y)) {
					m_slots[i].material = m_materialSpriteNormal;
				}
				else if ((m_id == 1 && i == pos.y)) {
					m_slots[i].material = m_materialSpriteNormal;
				}
				else {
					m_slots[i].material = m_materialSpriteTint;
				}
			}
		}

		/// <summary>
		/// Reads the reel 1 symbol at row pos.y+1 of the first double position. Rows on this reel
		/// holding that symbol get the normal material and, except on reel 1, animate to the cached
		/// expanding sprite. The stretched double image stays normal, and the rest get shadow
		/// sprites or a tint. The extras switch to shadows 0.8 s later through a by-name Invoke.
		/// </summary>
		protected void onFreezeOther(LGEvent e) {
			int doublePos = m_model.result().posDouble(0);
			VELDETOSlotSymbolCoord pos = m_model.windowToPair(doublePos);
			int checkPos = m_model.pairToPos(1, pos.y + 1);
			int symbol = m_model.result().symbol(checkPos);

			List<int> list = m_model.result().reel(m_id);
			for (int i = 0; i < list.Count; i++)	{
				m_slots[i].gameObject.SetActive(true);

				if(list[i] == symbol) {
					m_slots[i].material = m_materialSpriteNormal;
					
					if(m_id != 1) {
						var slotImg = m_slots[i] as EVRONIASlotImage;
						if(slotImg != null){
							slotImg.gotoSprite(m_spriteExpanding, 1.2f);
						}
					}
				}
				else {
					if(i == m_indexSymbolDouble) {
						m_slots[i].material = m_materialSpriteNormal;
					}
					else{
						var sp = spriteCreateShadow(list[i]);

						if(sp != null) {
							m_slots[i].material = m_materialSpriteNormal;
							m_slots[i].sprite = sp;
							m_slots[i].overrideSprite = sp;
						}
						else {
							m_slots[i].material = m_materialSpriteTint;
						}
					}
				}
			}

			Invoke("toShadowHideSlots", 0.8f);
		}
		
		/// <summary>
		/// Images past the result rows, which are the two extras, get random shadow sprites.
		/// </summary>
		protected void toShadowHideSlots() {
			for (int i = m_model.result().reel(m_id).Count; i < m_slots.Count; i++)	{
				var sp = spriteCreateShadow();
				
				m_slots[i].sprite = sp;
				m_slots[i].overrideSprite = sp;
			}
		}
		/// <summary>
		/// Cached expanding sprite shared by spriteExpanding and the freeze handlers.
		/// </summary>
		public Sprite m_spriteExpanding;
	}
}
