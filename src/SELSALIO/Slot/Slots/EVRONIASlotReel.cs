/*
 * Animates one column of slot symbol images and keeps it in step with the game's spin, stop and
 * win-animation events. Event handlers set a spin state and its data. Update then moves every
 * image each frame according to that state. The column runs through a fixed order: a short upward
 * wind-up, a constant-speed scroll, a refill from the result list, a slowing damping phase, an
 * overshoot, and a settle back up. On settling, the images are snapped to their grid and the
 * reel-stop event is sent. Handlers for the other events only change which images are active and
 * which materials and sprites they use.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotReel : EVRONIAObject
	{
		/// <summary>
		/// One-based reel number. It sets the start and stop stagger through (m_id - 1), selects
		/// this reel's list in results, and is matched against event data.
		/// </summary>
		public int m_id;
		public List<Image> m_slots;
		public bool m_isSpin = false;
		/// <summary>
		/// Update dispatches on this state. A spin moves Waitspin, Prespin, Basespin, Filling,
		/// Damping, Postspin and back to None; nothing moves in None or Waitspin.
		/// </summary>
		public enum StateSpin
		{
			None,
			Waitspin,
			Prespin,
			Basespin,
			Filling,
			Damping,
			Postspin,
		}
		public StateSpin m_state;
		[SerializeField]
		protected LGWSlot m_slot;
		protected bool m_isQuickStop = false;

		/// <summary>
		/// Distance in pixels the column moves upward during Prespin before the downward scroll
		/// begins.
		/// </summary>
		private float m_preOtkat = 40.0f;
		/// <summary>
		/// Distance in pixels the settling image may drop below m_startY during Damping before the
		/// column reverses into Postspin.
		/// </summary>
		private float m_postOtkat = 60.0f;
		/// <summary>
		/// Number of images set up in the scene, counted before onCreate appends its two extra
		/// images.
		/// </summary>
		protected int m_count;
		protected float m_startY;
		protected float m_endY;
		protected float m_betweenY;
		protected float m_backY;
		public float m_delta;
		public float m_startDelay = 0.08f;
		public float m_stoppingDelay = 0.30f;
		protected float m_PreSpinPx = 0.0f;

		public float m_speed = 1800;
		public float m_speedCurrent = 1800;

		/// <summary>
		/// Index in m_slots of the image that received the final symbol taken from m_reelStop; the
		/// stop checks and the final list rotation are keyed to it.
		/// </summary>
		public int m_indexLast;
		/// <summary>
		/// Distance from that image's post-wrap position down to m_startY; Damping slows down
		/// across this length.
		/// </summary>
		public float m_dampingLength;
		public float m_dampingPx;
		protected override void onCreate()
		{
			base.onCreate();
			// With no serialized slot, the nearest LGWSlot above the parent is used; materials,
			// sprites and the model all come from it.
			if (m_slot == null) m_slot = transform.parent.GetComponentInParent<LGWSlot>();

			m_materialSpriteNormal = m_slot.materialSpriteReels();
			m_materialSpriteTint = m_slot.materialSpriteTint();
			m_state = StateSpin.None;
			m_isQuickStop = false;
			m_PreSpinPx = 0.0f;
			m_dampingPx = 0.0f;
			m_count = m_slots.Count;
			m_startY = m_slots[0].rectTransform.localPosition.y;
			// Positive when the second image sits below the first, which moveSlot's downward
			// motion relies on.
			m_betweenY = m_startY - m_slots[1].rectTransform.localPosition.y;
			// With startY 100, spacing 100 and 3 images, endY is -200; an image below that has
			// left the column.
			m_endY = m_startY - m_betweenY * m_count;
			// Wrap distance over all count + 2 images. In the example it is 500, so an image that
			// falls just below -200 reappears near 300, at the top of the loop.
			m_backY = (m_slots.Count + 2) * m_betweenY;
			Image slotsPrototype = null;
			m_model = m_slot.m_modelSlot;
			VELDETOSlotSpinResult slotResult = m_model.result();
			for (int i = 0; i < m_slots.Count; i++)
			{
				slotsPrototype = m_slots[i];
				int symbol = -1;
				if (slotResult != null)
				{
					symbol = slotResult.reel(m_id)[i];
				}
				// A zero symbol in the result is treated like -1, so the image gets a random
				// symbol instead.
				if (symbol == 0) symbol = -1;
				slotsPrototype.sprite = spriteCreate(symbol);
				slotsPrototype.overrideSprite = spriteCreate(symbol);
			}

			// Two hidden extra images are cloned from the last image and placed one and two
			// spacings above the top row. They fill the gap that appears above the column while it
			// scrolls.
			Image image = Instantiate(slotsPrototype, slotsPrototype.transform.position, slotsPrototype.transform.rotation, slotsPrototype.transform.parent);
			image.rectTransform.localPosition = new Vector2(m_slots[0].rectTransform.localPosition.x, m_slots[0].rectTransform.localPosition.y + m_betweenY * 2);
			image.sprite = spriteCreate();
			image.overrideSprite = spriteCreate();
			m_slots.Add(image);
			image.gameObject.SetActive(false);

			Image image1 = Instantiate(slotsPrototype, slotsPrototype.transform.position, slotsPrototype.transform.rotation, slotsPrototype.transform.parent);
			image1.rectTransform.localPosition = new Vector2(m_slots[0].rectTransform.localPosition.x, m_slots[0].rectTransform.localPosition.y + m_betweenY);
			image1.sprite = spriteCreate();
			image1.overrideSprite = spriteCreate();
			m_slots.Add(image1);
			image1.gameObject.SetActive(false);

			// Each subscription here is removed in onRetire. The stopping event is subscribed
			// separately in every onSpinStart.
			eventSign("/event/slot/eLinesChange", onLinesChange);
			eventSign("/event/slot/spin/Start", onSpinStart);
			eventSign("/event/slot/spin/rResult", onSpinResult);
			eventSign("/event/slot/spin/Stop", onSpinStop);
			eventSign("/event/slot/anim/active", onAnimActive);
			eventSign("/event/slot/anim/start", onAnimStart);
			eventSign("/event/slot/anim/stop", onAnimStop);
			eventSign("/event/slot/anim/passive", onAnimPassive);
			eventSign("/event/slot/anim/bigwin", onAnimBigwin);
			eventSign("/event/slot/anim/shadow", onShowShadow);
			eventSign("/event/slot/anim/expanding", onShowExpanding);
			eventSign("/event/match3/match3/init", onMatch3InitEnd);
			eventSign("/event/slot/gamble/start", onGambleStart);
			eventSign("/event/slot/bonus/start", onBonusStart);
			eventSign("/event/slot/bonus/end", onBonusOrGambleEnd);
		}

		protected override void onRetire()
		{
			eventUnsign("/event/slot/eLinesChange", onLinesChange);

			eventUnsign("/event/slot/spin/Start", onSpinStart);
			eventUnsign("/event/slot/spin/rResult", onSpinResult);
			eventUnsign("/event/slot/spin/Stop", onSpinStop);

			eventUnsign("/event/slot/anim/active", onAnimActive);
			eventUnsign("/event/slot/anim/start", onAnimStart);
			eventUnsign("/event/slot/anim/stop", onAnimStop);
			eventUnsign("/event/slot/anim/passive", onAnimPassive);
			eventUnsign("/event/slot/anim/bigwin", onAnimBigwin);
			eventUnsign("/event/slot/anim/shadow", onShowShadow);
			eventUnsign("/event/slot/anim/expanding", onShowExpanding);
			eventUnsign("/event/match3/match3/init", onMatch3InitEnd);
			eventUnsign("/event/slot/gamble/start", onGambleStart);
			eventUnsign("/event/slot/bonus/start", onBonusStart);
			eventUnsign("/event/slot/bonus/end", onBonusOrGambleEnd);
			base.onRetire();
		}

		private Sprite m_spriteExpanding = null;
		/// <summary>
		/// Caches the expanding sprite. While the model's expanding symbol is 0 it returns null and
		/// caches nothing. onSpinStart and onBonusOrGambleEnd reset or replace the cache.
		/// </summary>
		private Sprite spriteExpanding()
		{
			if (m_spriteExpanding == null) {
				if (m_model.symbolExpanding() == 0) {
					return null;
				}
				m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding());
			}
			return m_spriteExpanding;
		}

		private Sprite spriteCreate(int symbol = -1)
		{
			if (symbol == -1)
			{
				// The int overload of Random.Range excludes its upper bound, so the random index
				// runs from 1 to symbolCount - 1.
				int random = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
				symbol = m_model.reel(m_id).symbol(random);
			}
			// Any symbol equal to a positive expanding symbol is drawn with the cached expanding
			// sprite, not the normal one.
			if (m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding()) {
				return spriteExpanding();
			}
			return m_slot.symbol(symbol);
		}

		private Sprite spriteCreateExpanding(int symbol = -1)
		{
			if (symbol == -1)
			{
				int random = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
				symbol = m_model.reel(m_id).symbol(random);
			}
			return m_slot.symbolExpanding(symbol);
		}

		private Sprite spriteCreateShadow(int symbol = -1)
		{
			if (symbol == -1)
			{
				int random = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
				symbol = m_model.reel(m_id).symbol(random);
			}
			return m_slot.symbolShadow(symbol);
		}

		private Sprite spriteSmallCreate(int symbol = -1)
		{
			if (symbol == -1)
			{
				int random = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
				symbol = m_model.reel(m_id).symbol(random);
			}
			if (m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding()) {
				return spriteExpanding();
			}
			return m_slot.symbolSmall(symbol);
		}

		/// <summary>
		/// Shifts an image down by delta (negative moves it up). It stays active only inside the
		/// band from m_endY to one spacing above m_startY.
		/// </summary>
		protected void moveSlot(int i, float delta)
		{
			var rect = m_slots[i].rectTransform;
			rect.localPosition = new Vector3(rect.localPosition.x, rect.localPosition.y - delta);
			if (rect.localPosition.y < m_endY)
			{
				rect.gameObject.SetActive(false);
			}
			else if (rect.localPosition.y > m_startY + m_betweenY)
			{
				rect.gameObject.SetActive(false);
			}
			else
			{
				rect.gameObject.SetActive(true);
			}
		}

		protected void onLinesChange(LGEvent e)
		{
			makeTintIfLinesAll();
		}

		/// <summary>
		/// Acts only in all-lines mode. Line counts up to 3, 9, 27, 81 and 243 leave reels 1, 1–2,
		/// 1–3, 1–4 and all reels normal. Other reels get only their middle row highlighted. Above
		/// 243 nothing changes.
		/// </summary>
		protected void makeTintIfLinesAll() {
			if (!m_model.isLinesAll()) return;
			int n = m_model.linesCurrent();
			if (n <= 3) {
				if (m_id != 1) {
					tintNoCentral();
				} else {
					reelNormal();
				}
			} else
			if (n <= 9) {
				if (m_id > 2) {
					tintNoCentral();
				} else {
					reelNormal();
				}
			} else
			if (n <= 27) {
				if (m_id > 3) {
					tintNoCentral();
				} else {
					reelNormal();
				}
			} else
			if (n <= 81) {
				if (m_id > 4) {
					tintNoCentral();
				} else {
					reelNormal();
				}
			} else
			if (n <= 243) {
				reelNormal();
			}
		}

		/// <summary>
		/// Shows the top three rows. The middle row keeps the normal material and rows 0 and 2 get
		/// the tint material.
		/// </summary>
		protected void tintNoCentral() {
			Debug.LogWarning("tintNoCentral id=" + m_id);
			for (int i = 0;i < 3;i++) {
				m_slots[i].gameObject.SetActive(true);
				if (i == 1) {
					m_slots[i].material = m_materialSpriteNormal;
				} else {
					m_slots[i].material = m_materialSpriteTint;
				}
			}
		}

		/// <summary>
		/// Counts Damping frames on reels 1 to 3 only.
		/// </summary>
		public long ff = 1;
		void Update()
		{
			if (m_state == StateSpin.None)
			{
				return;
			}
			else if (m_state == StateSpin.Waitspin)
			{
				return;
			}
			else if (m_state == StateSpin.Prespin)
			{
				preSpin();
			}
			else if (m_state == StateSpin.Basespin)
			{
				spin();
			}
			else if (m_state == StateSpin.Filling)
			{
				filling();
			}
			else if (m_state == StateSpin.Damping)
			{
				damping();
			}
			else if (m_state == StateSpin.Postspin)
			{
				postSpin();
			}
		}

		protected void preSpin()
		{
			// Wind-up at half speed, with negative delta so the images move up. At speed 1800 and
			// a 0.016 s frame, delta is round(14.4) = 14, and 40 px is passed on the third frame.
			m_speedCurrent = m_speed / 2.0f;
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			for (int i = 0; i < m_slots.Count; i++)
			{
				moveSlot(i, -m_delta);
			}
			m_PreSpinPx += m_delta;
			if (m_PreSpinPx >= m_preOtkat)
			{
				m_state = StateSpin.Basespin;
			}
		}

		protected void spin()
		{
			m_speedCurrent = m_speed;
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			for (int i = 0; i < m_slots.Count; i++)
			{
				moveSlot(i, m_delta);
				if (m_slots[i].rectTransform.localPosition.y < m_endY)
				{
					// Each time an image wraps, its override toggles. Because Unity's Image shows
					// overrideSprite over sprite, the image switches between a random small symbol
					// and its own base sprite.
					if (m_slots[i].overrideSprite == null)
					{
						m_slots[i].overrideSprite = spriteSmallCreate();
					}
					else
					{
						m_slots[i].overrideSprite = null;
					}
					moveSlot(i, -m_backY);
				}
			}
		}

		protected void filling()
		{
			// Stays in Filling without moving until onSpinResult has filled m_reelStop.
			if (m_reelStop.Count == 0) {
				return;
			}
			m_speedCurrent = m_speed;
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			for (int i = 0; i < m_slots.Count; i++)
			{
				moveSlot(i, m_delta);
				if (m_slots[i].rectTransform.localPosition.y < m_endY)
				{
					if (m_reelStop.Count == 0) {
						LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!! filling m_reelStop.Count=" + m_reelStop.Count.ToString() + 
						" id=" + m_id.ToString() + 
						" slot i=" + i.ToString());
						moveSlot(i, -m_backY);
					} else {
						// Pops from the end of the list. Wrapped images re-enter at the top, so
						// the last row's symbol goes in first and ends lowest, and the first row's
						// symbol goes in last.
						int sym = m_reelStop[m_reelStop.Count - 1];
						m_reelStop.RemoveAt(m_reelStop.Count - 1);

						m_slots[i].overrideSprite = spriteCreate(sym);
						moveSlot(i, -m_backY);
						
						if (m_reelStop.Count == 0) {
							// The image holding the first row's symbol ends the column. Damping
							// measures the rest of its travel down to m_startY.
							m_indexLast = i;
							m_dampingLength = m_slots[i].rectTransform.localPosition.y - m_startY;
							m_dampingPx = 0;
							m_state = StateSpin.Damping;
						}
					}
				}
			}
		}

		protected void damping()
		{
			// Speed falls linearly with the distance still to cover. It is clamped to at least a
			// third of m_speed and at least 300. At 1800 and halfway it is 900; near the end it
			// stays at 600.
			m_speedCurrent = Mathf.Round((m_dampingLength - m_dampingPx) / m_dampingLength * m_speed);
			if (m_speedCurrent < m_speed / 3) m_speedCurrent = m_speed / 3;
			if (m_speedCurrent < 300) m_speedCurrent = 300;
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
			m_dampingPx += m_delta;
			if (m_id == 1 || m_id == 2 || m_id == 3) {
				ff++;
			}

			for (int i = 0; i < m_slots.Count; i++)
			{
				moveSlot(i, m_delta);
				if (i == m_indexLast) {
					// Once the final image overshoots m_startY by more than m_postOtkat, the
					// column reverses.
					if (m_slots[i].rectTransform.localPosition.y < (m_startY - m_postOtkat))
					{
						m_state = StateSpin.Postspin;
					}
				}
			}
		}
		
		protected void postSpin()
		{
			// Climbs back up at 30% of m_speed (540 at 1800) until the final image rises above
			// m_startY.
			m_speedCurrent = Mathf.Round(0.30f * m_speed);
			m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);

			m_dampingPx -= m_delta;
			for (int i = 0; i < m_slots.Count; i++)
			{
				moveSlot(i, -m_delta);
				if (i == m_indexLast) {
					if (m_slots[i].rectTransform.localPosition.y > m_startY) {
						m_state = StateSpin.None;
					}
				}
			}

			if (m_state == StateSpin.None) {
				// Rotates the list so the final image comes first. The cyclic order is kept, so
				// list order again matches top-to-bottom screen order.
				List<Image> sb = new List<Image>();
				for (int j = m_indexLast;j < m_slots.Count;j++) {
					sb.Add(m_slots[j]);
				}
				for (int j = 0;j < m_indexLast;j++) {
					sb.Add(m_slots[j]);
				}
				m_slots.Clear();
				m_slots = sb;

				// Snaps the visible rows to exact grid positions to remove the sub-step error left
				// by whole-pixel moves.
				for (int i = 0; i < m_count; i++) {
			 		m_slots[i].rectTransform.localPosition = new Vector2(m_slots[i].rectTransform.localPosition.x, m_startY - m_betweenY * i);
				}
				List<int> result = m_model.result().reel(m_id);
				for (int i = 0; i < result.Count; i++)
				{
					m_slots[i].sprite = spriteCreate(result[i]);
				}
				// Returns the two extra images to their hidden slots above the top row, ready for
				// the next spin.
				m_slots[m_count    ].rectTransform.localPosition = new Vector2(m_slots[m_count].rectTransform.localPosition.x, m_startY + m_betweenY * 2);
				m_slots[m_count + 1].rectTransform.localPosition = new Vector2(m_slots[m_count + 1].rectTransform.localPosition.x, m_startY + m_betweenY);
				m_slots[m_count    ].gameObject.SetActive(false);
				m_slots[m_count + 1].gameObject.SetActive(false);

				// Reports this reel as stopped, with its id and a zero value.
				eventSend("/event/slot/reel/stop", m_id, 0L);
			}
		}

		protected void onSpinStop(LGEvent e)
		{
			// Staggers reel handling by 0.04 s per reel id.
			Invoke("spinStopAfterDelay", 0.04f * m_id);
		}

		/// <summary>
		/// Sets each row's base sprite to the small version of its result symbol and gives the
		/// extra images random small symbols. The tint rule is then applied again. The override
		/// sprites are left as they are.
		/// </summary>
		protected void spinStopAfterDelay() {
			if (m_model.result() == null) {
				return;
			}
			List<int> result = m_model.result().reel(m_id);
			for (int i = 0; i < result.Count; i++)
			{
				m_slots[i].sprite = spriteSmallCreate(result[i]);
			}
			m_slots[m_count].overrideSprite     = spriteSmallCreate();
			m_slots[m_count].sprite     = spriteSmallCreate();
			m_slots[m_count + 1].overrideSprite = spriteSmallCreate();
			m_slots[m_count + 1].sprite = spriteSmallCreate();
			makeTintIfLinesAll();
		}

		protected void onSpinStart(LGEvent e)
		{
			// Subscribed on every spin and removed by onStopping, so only the first stopping event
			// of a spin is handled.
			eventSign("/event/slot/stopping", onStopping);
			if (m_model.isActionBet()) {
				m_spriteExpanding = null;
			}

			gameObject.SetActive(true);
			m_state = StateSpin.Waitspin;
			m_isQuickStop = false;
			for (int i = 0; i < 3; i++)
			{
				m_slots[i].gameObject.SetActive(true);
				m_slots[i].material = m_materialSpriteNormal;
			}

			StartCoroutine(startSpin());
		}

		protected IEnumerator startSpin() {
			// Reel 1 starts at once and reel n after (n - 1) × m_startDelay, which is 0.16 s for
			// reel 3 at the default.
			yield return new WaitForSeconds(m_startDelay * (m_id - 1));
			for (int i = 0; i < 3; i++)
			{
				m_slots[i].gameObject.SetActive(true);
				m_slots[i].material = m_materialSpriteNormal;
			}
			if (m_model.resultPrev() != null)
			{
				List<int> resultPrev = m_model.resultPrev().reel(m_id);
				for (int i = 0; i < resultPrev.Count; i++)
				{
					// Rows that have both a base sprite and an override show the base sprite
					// again. Other rows are redrawn from the previous result.
					if (m_slots[i].sprite != null && m_slots[i].overrideSprite != null) {
						m_slots[i].overrideSprite = null;
					} else {
						m_slots[i].sprite = spriteSmallCreate(resultPrev[i]);
					}
				}
			}

			m_state = StateSpin.Prespin;
			m_PreSpinPx = 0.0f;
		}

		private List<int> m_reelResult;
		private List<int> m_reelStop;

		private VELDETOSlotModel m_model;

		private Material m_materialSpriteNormal;
		private Material m_materialSpriteTint;
		protected void onSpinResult(LGEvent e)
		{
			m_reelResult = m_model.result().reel(m_id);
			// Copies the list, so popping symbols during Filling does not change m_reelResult or
			// the model's list.
			m_reelStop = new List<int>(m_reelResult);
		}

		protected void onStopping(LGEvent e)
		{
			eventUnsign("/event/slot/stopping", onStopping);
			m_isQuickStop = (bool)e.m_data;
			StartCoroutine(startStopping());
		}

		protected IEnumerator startStopping()
		{
			// A quick stop halves the per-reel stagger. At the default, reel 3 starts filling
			// after 0.6 s, or after 0.3 s on a quick stop.
			float delay = m_isQuickStop ? m_stoppingDelay / 2.0f : m_stoppingDelay;
			yield return new WaitForSeconds(delay * (m_id - 1));

			m_state = StateSpin.Filling;
			m_PreSpinPx = 0.0f;
		}

		protected void onAnimActive(LGEvent e)
		{
			for (int i = 0; i < 3; i++)
			{
				m_slots[i].material = m_materialSpriteTint;
			}
			makeTintIfLinesAll();
		}

		protected void onAnimStart(LGEvent e)
		{
			int window = (int)e.m_data;
			VELDETOSlotSymbolCoord coord = m_model.windowToPair(window);
			// The model turns a window into a reel and a one-based row. Only the matching reel
			// hides that row's image, and onAnimStop shows it again.
			if (coord.x == m_id)
			{
				m_slots[coord.y - 1].gameObject.SetActive(false);
			}
		}

		protected void onAnimStop(LGEvent e)
		{
			int window = (int)e.m_data;
			VELDETOSlotSymbolCoord coord = m_model.windowToPair(window);
			if (coord.x == m_id)
			{
				m_slots[coord.y - 1].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The event data is compared against symbol ids. Matching rows get the expanding sprite,
		/// and other rows get their shadow sprite or, if they have none, the tint material.
		/// </summary>
		protected void onShowShadow(LGEvent e) {
			int window = (int)e.m_data;
			List<int> reel = m_model.result().reel(m_id);
			for (int i = 0; i < reel.Count; i++)
			{
				if (m_slots[i].sprite != null) {
					LGES.LogWarning("onShowShadow reel=" + m_id.ToString() + " i" + i.ToString() + " " + m_slots[i].sprite.name);
				}
				m_slots[i].gameObject.SetActive(true);
				if (reel[i] == window) {
					m_slots[i].material = m_materialSpriteNormal;
					m_slots[i].sprite = spriteCreateExpanding(reel[i]);
					m_slots[i].overrideSprite = spriteCreateExpanding(reel[i]);
				} else {
					Sprite result = spriteCreateShadow(reel[i]);
					if (result != null) {
						m_slots[i].material = m_materialSpriteNormal;
						m_slots[i].sprite = result;
						m_slots[i].overrideSprite = result;
					} else {
						m_slots[i].material = m_materialSpriteTint;
					}
				}
			}
		}

		protected void onShowExpanding(LGEvent e) {
			if ((int)e.m_data != m_id) {
				return;
			}
			StartCoroutine(showExpandingCoroutine());
		}

		/// <summary>
		/// The result list is read once, before the waits. Rows that already hold the expanding
		/// symbol are skipped with no delay. Each other row turns into it 0.3 s after the previous
		/// one, with a sound.
		/// </summary>
		protected IEnumerator showExpandingCoroutine() {
			List<int> reelResult = m_model.result().reel(m_id);
			
			yield return new WaitForSeconds(0.1f);

			for (int i = 0; i < reelResult.Count; i++)
			{
				if (reelResult[i] != m_model.symbolExpanding()) {
			 		yield return new WaitForSeconds(0.30f);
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

		protected void onAnimPassive(LGEvent e)
		{
			for (int i = 0; i < 3; i++)
			{
				m_slots[i].gameObject.SetActive(true);
			}
			makeTintIfLinesAll();
		}

		protected void onAnimBigwin(LGEvent e)
		{
			// Unlike onAnimPassive, this reactivates all m_count original images, not just the top
			// three.
			for (int i = 0; i < m_count; i++)
			{
				m_slots[i].gameObject.SetActive(true);
			}
			makeTintIfLinesAll();
		}

		protected void reelNormal() {
			for (int i = 0; i < 3; i++)
			{
				m_slots[i].gameObject.SetActive(true);
				m_slots[i].material = m_materialSpriteNormal;
			}
		}

		protected void onBonusStart(LGEvent e)
		{
			reelNormal();
		}

		protected void onGambleStart(LGEvent e)
		{
			reelNormal();
		}

		protected void onMatch3InitEnd(LGEvent e)
		{
			reelNormal();
		}

		protected void onBonusOrGambleEnd(LGEvent e)
		{
			VELDETOSlotBonusOrGambleResult result = e.m_data as VELDETOSlotBonusOrGambleResult;
			// After the expanding bonus ends, the cached sprite is rebuilt for the model's current
			// expanding symbol, if there is one.
			if (result.id() == VELDETOSlotModel.BONUS_TYPE_EXPANDING) {
				if (m_model.symbolExpanding() > 0) {
					m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding());
				}
			}
		}

		/// <summary>
		/// Takes a one-based row and returns that row's symbol from the latest result received.
		/// </summary>
		public int symbol(int id) {
			return m_reelResult[id - 1];
		}
	}
}
