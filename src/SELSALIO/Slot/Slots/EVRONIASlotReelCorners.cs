/*
 * Animates one vertical slot reel built from UI Images, moving them each frame through a state
 * machine that Update dispatches: Waitspin, Prespin, Basespin, Filling, Damping, Postspin, then
 * back to None. Events subscribed in onCreate drive it. The spin start event runs a staggered
 * coroutine into Prespin, the result event copies this reel's symbols into m_reelStop, and the
 * stopping event later switches to Filling, which pops those symbols onto slots as they wrap.
 * Postspin snaps the slots to the grid, stretches any double or triple symbol and sends a reel
 * stop event with m_id. The other events swap materials between normal and tint and replace
 * sprites with expanding or shadow versions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Slots;
using SELSALIO.Common.Events;

namespace SELSALIO.Slot.Slots
{
  /// <summary>
  /// m_slots, m_rects and m_indexSymbolDouble are shared by every state handler. The first m_count
  /// entries of m_slots are the visible rows and the last two are the hidden back slots that
  /// onCreate adds.
  /// </summary>
  public class EVRONIASlotReelCorners : EVRONIAObject
  {

    public float m_startDelay = 0.08f;
    public float m_stoppingDelay = 0.3f;
    public float m_speed = 1800f;
    /// <summary>
    /// Distance in pixels that preSpin moves the reel upward before it switches to Basespin.
    /// </summary>
    private float m_preOtkat = 40f;
    /// <summary>
    /// Overshoot in pixels below m_startY that the last filled slot must pass in damping before
    /// postSpin moves the reel back up.
    /// </summary>
    private float m_postOtkat = 60f;
    /// <summary>
    /// Update advances the reel only in Prespin, Basespin, Filling, Damping and Postspin; None and
    /// Waitspin leave it idle.
    /// </summary>
    public enum StateSpin { None, Waitspin, Prespin, Basespin, Filling, Damping, Postspin };

    public int m_id;
    /// <summary>
    /// Starts as the inspector rows; onCreate appends two back slots. postSpin rebuilds the list in
    /// rotated order, so an index names a list position, not a fixed Image.
    /// </summary>
    public List<Image> m_slots;
    /// <summary>
    /// Snapshot of each slot's anchors and offsets, taken by list index in onCreate, used to undo
    /// the stretch of a double or triple symbol.
    /// </summary>
    internal List<RectTransformSlot> m_rects;

    public bool m_isSpin;
    public StateSpin m_state;

    protected bool m_isQuickStop;
    /// <summary>
    /// Row count taken before the back slots are added, so it excludes them.
    /// </summary>
    protected int m_count;

    /// <summary>
    /// Worked bounds: slot 0 at y 200 and slot 1 at y 50 give m_betweenY 150. With m_count 3,
    /// m_endY is 200-450 = -250 and m_backY is 5*150 = 750, so a slot that falls to -260 wraps to
    /// 490.
    /// </summary>
    public float m_startY;
    public float m_endY;
    public float m_betweenY;
    public float m_indent;
    public float m_backY;
    public float m_delta;
    protected float m_PreSpinPx;
    public float m_speedCurrent = 1800f;

    /// <summary>
    /// Index of the slot that took the last popped stop symbol; damping and postSpin watch only
    /// this slot's y.
    /// </summary>
    public int m_indexLast;
    /// <summary>
    /// Index of the slot currently stretched over extra rows, or -1 when none; it is set in
    /// postSpin and cleared when that slot wraps during a spin.
    /// </summary>
    public int m_indexSymbolDouble;

    public float m_dampingLength;
    public float m_dampingPx;

    /// <summary>
    /// Copy of the result reel that filling consumes from the end; it stays null until the first
    /// result event arrives.
    /// </summary>
    private List<int> m_reelStop;
    private VELDETOSlotModel m_model;

    private Material m_materialSpriteNormal;
    private Material m_materialSpriteTint;
    private bool m_isSymbolsDouble;

    [SerializeField]
    protected LGWSlot m_slot;
    public Sprite m_spriteExpanding;

    /// <summary>
    /// Measures the grid from the first two slots, so m_slots needs at least two entries. While a
    /// slot is stretched it returns without measuring and keeps the previous bounds. Example: a
    /// height of 120 with spacing 150 gives m_indent = 30/120 = 0.25.
    /// </summary>
    protected void boundSet()
    {
      if (m_indexSymbolDouble >= 0)
      {
        return;
      }
      m_startY = m_slots[0].rectTransform.localPosition.y;
      m_betweenY = m_startY - m_slots[1].rectTransform.localPosition.y;
      m_indent = (m_betweenY - m_slots[1].rectTransform.rect.height) / m_slots[1].rectTransform.rect.height;

      m_endY = m_startY - m_betweenY * m_count;
      m_backY = (m_count + 2) * m_betweenY;
    }

    protected override void onCreate()
    {
      base.onCreate();

      // Falls back to the nearest LGWSlot above the parent when the serialized field is empty.
      if (m_slot == null)
      {
        m_slot = transform.parent.GetComponentInParent<LGWSlot>();
      }

      // Cleared before boundSet so that the first measurement is not skipped.
      m_indexSymbolDouble = -1;
      m_isSymbolsDouble = m_slot.isSymbolsDouble();
      m_materialSpriteNormal = m_slot.materialSpriteReels();
      m_materialSpriteTint = m_slot.materialSpriteTint();
      m_state = StateSpin.None;
      m_isQuickStop = false;
      m_PreSpinPx = 0;
      m_dampingPx = 0;
      // Read before the back slots are appended, so it counts only the inspector rows.
      m_count = m_slots.Count;

      boundSet();

      Image slot;
      m_model = m_slot.m_modelSlot;
      VELDETOSlotSpinResult result = m_model.result();
      // Range with int arguments excludes the upper bound, so the start lies in 1..symbolCount-7.
      // Adding k keeps the strip index at most symbolCount-8+m_count.
      int symbolStart = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount() - 6);
      for (int k = 0; k < m_slots.Count; k++)
      {
        slot = m_slots[k];
        int symbol = -1;
        if (result != null)
        {
          symbol = result.reel(m_id)[k];
        }
        else
        {
          symbol = m_model.reel(m_id).symbol(symbolStart + k);
        }
        // spriteCreate treats -1 as a request for a random strip symbol, so a result value of 0
        // never reaches the sprite lookup.
        if (symbol == 0)
        {
          symbol = -1; // Full random
        }
        slot.sprite = spriteCreate(symbol);
        slot.overrideSprite = spriteCreate(symbol);
      }

      // The first back slot is a clone of row 0, moved one row higher in anchor space by the
      // anchorMin gap between rows 0 and 1. It stays inactive until moveSlot brings it into range.
      slot = m_slots[0];
      Image backSlot = UnityEngine.Object.Instantiate(slot.gameObject, slot.transform.position, slot.transform.rotation, slot.transform.parent).GetComponent<Image>();
      backSlot.sprite = spriteCreate(-1);
      backSlot.gameObject.SetActive(false);
      RectTransform r1 = slot.rectTransform;
      RectTransform r2 = m_slots[1].rectTransform;
      float delta = r1.anchorMin.y - r2.anchorMin.y;
      Vector2 v2 = backSlot.rectTransform.anchorMin;
      v2.y += delta;
      backSlot.rectTransform.anchorMin = v2;
      v2 = backSlot.rectTransform.anchorMax;
      v2.y += delta;
      backSlot.rectTransform.anchorMax = v2;

      // The second back slot is cloned from the first and shifted one more row, so it sits two
      // rows above row 0.
      Image backSlot2 = UnityEngine.Object.Instantiate(backSlot.gameObject, backSlot.transform.position, backSlot.transform.rotation, backSlot.transform.parent).GetComponent<Image>();
      backSlot2.sprite = spriteCreate(-1);
      backSlot2.gameObject.SetActive(false);
      v2 = backSlot2.rectTransform.anchorMin;
      v2.y += delta;
      backSlot2.rectTransform.anchorMin = v2;
      v2 = backSlot2.rectTransform.anchorMax;
      v2.y += delta;
      backSlot2.rectTransform.anchorMax = v2;

      // Appended order matters: index m_count is the higher back slot and m_count+1 the lower one,
      // which matches the positions postSpin assigns them.
      m_slots.Add(backSlot2);
      m_slots.Add(backSlot);
      backSlot.transform.SetAsLastSibling();

      m_rects = new List<RectTransformSlot>();
      for (int i = 0; i < m_slots.Count; i++)
      {
        RectTransform r = m_slots[i].rectTransform;
        // An offset counts as zero when both components are under 0.1, and that includes negative
        // values. For example, offsetMin (0.05, -3) is reset to zero before the snapshot.
        if (r.offsetMin.x < 0.1f && r.offsetMin.y < 0.1f)
        {
          r.offsetMin = Vector2.zero;
        }
        if (r.offsetMax.x < 0.1f && r.offsetMax.y < 0.1f)
        {
          r.offsetMax = Vector2.zero;
        }
        RectTransformSlot rs = new RectTransformSlot();
        rs.anchorMin = r.anchorMin;
        rs.anchorMax = r.anchorMax;
        rs.offsetMin = r.offsetMin;
        rs.offsetMax = r.offsetMax;
        m_rects.Add(rs);
      }

      // The same handlers are removed in onRetire. The stopping event is subscribed per spin in
      // onSpinStart instead.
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
      eventSign("/event/slot/bonus/freeze", onFreeze);
      eventSign("/event/slot/bonus/freeze/other", onFreezeOther);
    }

    /// <summary>
    /// Removes every subscription made in onCreate before the base teardown runs.
    /// </summary>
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
      eventUnsign("/event/slot/bonus/freeze", onFreeze);
      eventUnsign("/event/slot/bonus/freeze/other", onFreezeOther);

      base.onRetire();
    }

    /// <summary>
    /// Builds the cached expanding sprite on first use and returns null while the model has no
    /// expanding symbol (0). onSpinStart clears the cache on action bets, and onFreeze and
    /// onBonusOrGambleEnd replace it.
    /// </summary>
    private Sprite spriteExpanding()
    {
      if (m_spriteExpanding == null)
      {
        if (m_model.symbolExpanding() == 0)
        {
          return null;
        }
        m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding());
      }
      return m_spriteExpanding;
    }

    /// <summary>
    /// With -1, a random strip position in 1..symbolCount-1 picks the symbol. When the model has an
    /// expanding symbol, that symbol gets the cached expanding sprite and every other symbol gets
    /// its shadow sprite. Example: with expanding symbol 5, symbol 5 gets the expanding sprite and
    /// 3 gets shadow 3; with no expanding symbol the normal sprite is used.
    /// </summary>
    private Sprite spriteCreate(int symbol = -1)
    {
      if (symbol == -1)
      {
        int symbolStart = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
        symbol = m_model.reel(m_id).symbol(symbolStart);
      }

      if (m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding())
      {
        return spriteExpanding();
      }

      if (m_model.symbolExpanding() > 0 && symbol != m_model.symbolExpanding())
      {
        return m_slot.symbolShadow(symbol);
      }

      return m_slot.symbol(symbol);
    }

    private Sprite spriteCreateExpanding(int symbol = -1)
    {
      if (symbol == -1)
      {
        int symbolStart = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
        symbol = m_model.reel(m_id).symbol(symbolStart);
      }
      return m_slot.symbolExpanding(symbol);
    }

    private Sprite spriteCreateShadow(int symbol = -1)
    {
      if (symbol == -1)
      {
        int symbolStart = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
        symbol = m_model.reel(m_id).symbol(symbolStart);
      }
      return m_slot.symbolShadow(symbol);
    }

    /// <summary>
    /// Same choice as spriteCreate, except that with no expanding symbol it returns the small
    /// sprite. Spin, wrap and stop code use this one.
    /// </summary>
    private Sprite spriteSmallCreate(int symbol = -1)
    {
      if (symbol == -1)
      {
        int symbolStart = UnityEngine.Random.Range(1, m_model.reel(m_id).symbolCount());
        symbol = m_model.reel(m_id).symbol(symbolStart);
      }

      if (m_model.symbolExpanding() > 0 && symbol == m_model.symbolExpanding())
      {
        return spriteExpanding();
      }

      if (m_model.symbolExpanding() > 0 && symbol != m_model.symbolExpanding())
      {
        return m_slot.symbolShadow(symbol);
      }

      return m_slot.symbolSmall(symbol);
    }

    /// <summary>
    /// Falls back to the double sprite of symbol 2 when the requested symbol has none.
    /// </summary>
    private Sprite spriteDoubleCreate(int symbol)
    {
      if (m_slot.symbolDouble(symbol) != null)
      {
        return m_slot.symbolDouble(symbol);
      }
      return m_slot.symbolDouble(2);
    }

    /// <summary>
    /// A positive delta moves the slot down and a negative one moves it up. The slot is activated
    /// only when it lands within m_endY..m_startY+m_betweenY or is the stretched slot; this method
    /// never deactivates anything.
    /// </summary>
    protected void moveSlot(int i, float delta)
    {
      RectTransform r2 = m_slots[i].rectTransform;
      r2.localPosition = new Vector3(r2.localPosition.x, r2.localPosition.y - delta);

      if (i == m_indexSymbolDouble)
      {
        r2.gameObject.SetActive(true);
        return;
      }
      if (r2.localPosition.y >= m_endY && r2.localPosition.y <= (m_startY + m_betweenY))
      {
        r2.gameObject.SetActive(true);
      }
    }

    protected void onLinesChange(LGEvent e)
    {
      makeTintIfLinesAll();
    }

    /// <summary>
    /// Acts only in all-lines mode. Each threshold of 3, 9, 27, 81 or 243 lines leaves reels with
    /// id up to 1, 2, 3 or 4 (or every reel) fully normal, and higher reels tint all but their
    /// middle row. Example: 27 lines keeps reels 1 to 3 normal and tints rows 0 and 2 of reel 4.
    /// Above 243 lines nothing changes.
    /// </summary>
    protected void makeTintIfLinesAll()
    {
      if (m_model.isLinesAll())
      {
        int lines = m_model.linesCurrent();
        if (lines <= 3)
        {
          if (m_id == 1)
          {
            reelNormal();
          }
          else
          {
            tintNoCentral();
          }
        }
        else if (lines <= 9)
        {
          if (m_id <= 2)
          {
            reelNormal();
          }
          else
          {
            tintNoCentral();
          }
        }
        else if (lines <= 27)
        {
          if (m_id <= 3)
          {
            reelNormal();
          }
          else
          {
            tintNoCentral();
          }
        }
        else if (lines <= 81)
        {
          if (m_id <= 4)
          {
            reelNormal();
          }
          else
          {
            tintNoCentral();
          }
        }
        else if (lines <= 243)
        {
          reelNormal();
        }
      }
    }

    /// <summary>
    /// Touches only the first three slots: index 1 gets the normal material and indices 0 and 2 get
    /// the tint.
    /// </summary>
    protected void tintNoCentral()
    {
      for (int i = 0; i < 3; i++)
      {
        m_slots[i].gameObject.SetActive(true);
        if (i == 1)
        {
          m_slots[i].material = m_materialSpriteNormal;
        }
        else
        {
          m_slots[i].material = m_materialSpriteTint;
        }
      }
    }

    private void Update()
    {
      if (m_state == StateSpin.None)
      {
        return;
      }
      if (m_state == StateSpin.Waitspin)
      {
        return;
      }
      if (m_state == StateSpin.Prespin)
      {
        preSpin();
        return;
      }
      if (m_state == StateSpin.Basespin)
      {
        spin();
        return;
      }
      if (m_state == StateSpin.Filling)
      {
        filling();
        return;
      }
      if (m_state == StateSpin.Damping)
      {
        damping();
        return;
      }
      if (m_state == StateSpin.Postspin)
      {
        postSpin();
      }
    }

    /// <summary>
    /// Moves every slot up at half speed until m_PreSpinPx reaches m_preOtkat. Example: at 1800
    /// speed and 0.016 s a frame, the delta is round(14.4) = 14, so the third frame reaches 42 and
    /// switches to Basespin.
    /// </summary>
    protected void preSpin()
    {
      m_speedCurrent = m_speed / 2f;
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

    /// <summary>
    /// Moves every slot down at full speed (29 px at 0.016 s and 1800) and lifts any slot that
    /// passes the bottom bound by m_backY. On each wrap, overrideSprite toggles between a random
    /// small sprite and null, so alternate passes show the underlying sprite.
    /// </summary>
    protected void spin()
    {
      m_speedCurrent = m_speed;
      m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
      for (int i = 0; i < m_slots.Count; i++)
      {
        // I should clear overrideSprite, else it has priority over sprite 
        moveSlot(i, m_delta);
        // A stretched slot is measured by anchoredPosition against a bound raised by (i-1) rows,
        // because its anchors no longer match the ordinary rows.
        if (((i != m_indexSymbolDouble) && m_slots[i].rectTransform.localPosition.y < m_endY)
          || ((i == m_indexSymbolDouble) && m_slots[i].rectTransform.anchoredPosition.y < m_endY + (i - 1) * m_betweenY))
        {
          if (i != m_indexSymbolDouble)
          {
            if (m_slots[i].overrideSprite == null)
            {
              m_slots[i].overrideSprite = spriteSmallCreate();
            }
            else
            {
              m_slots[i].overrideSprite = null;
            }
          }
          if (i == m_indexSymbolDouble)
          {
            // Restores the snapshot geometry, then places the slot at m_endY plus its overshoot so
            // the wrap distance stays consistent, and gives it ordinary random sprites.
            RectTransform r = m_slots[i].rectTransform;
            RectTransformSlot rs = m_rects[i];

            Vector3 pos = r.localPosition;
            float delta0 = m_slots[i].rectTransform.anchoredPosition.y - (m_endY + (i - 1) * m_betweenY);

            r.anchorMin = rs.anchorMin;
            r.anchorMax = rs.anchorMax;
            r.offsetMin = rs.offsetMin;
            r.offsetMax = rs.offsetMax;
            r.localPosition = new Vector2(pos.x, m_endY + delta0);

            m_indexSymbolDouble = -1;
            m_slots[i].sprite = spriteSmallCreate();
            m_slots[i].overrideSprite = spriteSmallCreate();
          }
          moveSlot(i, -m_backY);
        }
      }
    }


    /// <summary>
    /// Keeps the reel still until the result event fills m_reelStop, then runs like spin. Each
    /// wrapping slot takes the last remaining result symbol instead of a random one.
    /// </summary>
    protected void filling()
    {
      if (m_reelStop.Count == 0)
      {
        return;
      }

      m_speedCurrent = m_speed;
      m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
      for (int i = 0; i < m_slots.Count; i++)
      {
        moveSlot(i, m_delta);
        if (((i != m_indexSymbolDouble) && m_slots[i].rectTransform.localPosition.y < m_endY)
          || ((i == m_indexSymbolDouble) && m_slots[i].rectTransform.anchoredPosition.y < m_endY + (i - 1) * m_betweenY))
        {
          int symbol;
          bool isDouble;
          if (i == m_indexSymbolDouble)
          {
            RectTransform r = m_slots[i].rectTransform;
            RectTransformSlot rs = m_rects[i];

            Vector3 pos = r.localPosition;
            float delta0 = m_slots[i].rectTransform.anchoredPosition.y - (m_endY + (i - 1) * m_betweenY);

            r.anchorMin = rs.anchorMin;
            r.anchorMax = rs.anchorMax;
            r.offsetMin = rs.offsetMin;
            r.offsetMax = rs.offsetMax;
            r.localPosition = new Vector2(pos.x, m_endY + delta0);

            m_indexSymbolDouble = -1;
          }
          // Reached when more slots wrap in one frame than symbols remain; the slot is still
          // lifted so the reel spacing holds.
          if (m_reelStop.Count == 0)
          {
            LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!! filling m_reelStop.Count=" + m_reelStop.Count.ToString() + " id=" + m_id.ToString() + " slot i=" + i.ToString());
            moveSlot(i, -m_backY);
            continue;
          }
          // Popping from the end gives the bottom row to the first slot that wraps. Later slots
          // enter above it, so the rows settle in result order.
          symbol = m_reelStop[m_reelStop.Count - 1];
          m_reelStop.RemoveAt(m_reelStop.Count - 1);
          isDouble = false;
          if (m_isSymbolsDouble && m_model.result().isDouble())
          {
            // After removal, Count+1 is the popped symbol's 1-based row. Example: with 3 rows, the
            // first pop leaves Count 2, so the row is 3.
            int pos = m_model.pairToPos(m_id, m_reelStop.Count + 1);
            if (m_model.result().isPosDouble(pos))
            {
              isDouble = true;
            }
          }
          if (m_isSymbolsDouble && m_model.result().isTripple())
          {
            int pos = m_model.pairToPos(m_id, m_reelStop.Count + 1);
            if (m_model.result().isPosTriple(pos))
            {
              isDouble = true;
            }
          }

          if (isDouble)
          {
            // Lowers anchorMin by one row height, or by two for a triple, so the image covers the
            // rows below it. SetAsLastSibling draws it over them.
            float delta = m_slots[i].rectTransform.anchorMax.y - m_slots[i].rectTransform.anchorMin.y;
            if (m_model.result().isTripple())
            {
              delta = 2 * delta;
            }
            m_slots[i].rectTransform.anchorMin = new Vector2(m_slots[i].rectTransform.anchorMin.x, m_slots[i].rectTransform.anchorMin.y - delta);
            m_slots[i].transform.SetAsLastSibling();
            m_slots[i].overrideSprite = spriteDoubleCreate(symbol);
            int pos = m_model.pairToPos(m_id, m_reelStop.Count + 1);
            if (m_model.result().isDouble())
            {
              LGES.LogWarning("@@@ filling isFD pos=" + pos.ToString() + " posDouble=" + m_model.result().posDouble(0).ToString());
            }
          }
          else
          {
            m_slots[i].overrideSprite = spriteCreate(symbol);
          }

          moveSlot(i, -m_backY);
          // Once the last symbol is placed, the distance of that slot above m_startY becomes the
          // damping length.
          if (m_reelStop.Count == 0)
          {
            m_indexLast = i;
            m_dampingLength = m_slots[i].rectTransform.localPosition.y - m_startY;
            m_dampingPx = 0;
            m_state = StateSpin.Damping;
          }
        }
      }
    }

    /// <summary>
    /// Speed falls linearly with the share of m_dampingLength still left, with a floor of the
    /// larger of speed/3 and 300. Example: speed 1800 and length 600 give 900 at 300 px travelled,
    /// and at 500 px the computed 300 is raised to 600.
    /// </summary>
    protected void damping()
    {
      m_speedCurrent = Mathf.Round((m_dampingLength - m_dampingPx) / m_dampingLength * m_speed);
      if (m_speedCurrent < m_speed / 3)
      {
        m_speedCurrent = m_speed / 3;
      }
      if (m_speedCurrent < 300)
      {
        m_speedCurrent = 300;
      }
      m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
      m_dampingPx += m_delta;

      for (int i = 0; i < m_slots.Count; i++)
      {
        moveSlot(i, m_delta);
        if (i == m_indexLast && m_slots[i].rectTransform.localPosition.y < m_startY - m_postOtkat)
        {
          m_state = StateSpin.Postspin;
        }
      }

    }

    /// <summary>
    /// Moves every slot back up at 0.3 of the speed (540 at 1800) until the last filled slot rises
    /// above m_startY. After that it settles the reel and sends the reel stop event once.
    /// </summary>
    protected void postSpin()
    {
      m_speedCurrent = Mathf.Round(0.3f * m_speed);
      m_delta = Mathf.Round(Time.deltaTime * m_speedCurrent);
      m_dampingPx -= m_delta;

      for (int i = 0; i < m_slots.Count; i++)
      {
        moveSlot(i, -m_delta);

        if (i == m_indexLast && m_slots[i].rectTransform.localPosition.y > m_startY)
        {
          m_state = StateSpin.None;
        }
      }

      if (m_state == StateSpin.None)
      {
        // Rotates the list so the last filled slot comes first. Example: 5 slots with m_indexLast
        // 3 become the order 3, 4, 0, 1, 2.
        List<Image> revisedSlots = new List<Image>();
        for (int j = m_indexLast; j < m_slots.Count; j++)
        {
          revisedSlots.Add(m_slots[j]);
        }
        for (int j = 0; j < m_indexLast; j++)
        {
          revisedSlots.Add(m_slots[j]);
        }
        m_slots.Clear();
        m_slots = revisedSlots;

        // Snaps the visible rows to exact grid positions, removing the fraction left over from
        // rounded per-frame deltas.
        for (int i = 0; i < m_count; i++)
        {
          m_slots[i].rectTransform.localPosition = new Vector3(m_slots[i].rectTransform.localPosition.x, m_startY - m_betweenY * i);
        }

        List<int> reel = m_model.result().reel(m_id);
        for (int i = 0; i < reel.Count; i++)
        {
          int symbol = reel[i];
          bool isDouble = false;
          if (m_isSymbolsDouble && m_model.result().isDouble())
          {
            int pos = m_model.pairToPos(m_id, i + 1);
            if (m_model.result().isPosDouble(pos))
            {
              isDouble = true;
            }
          }
          if (m_isSymbolsDouble && m_model.result().isTripple())
          {
            int pos = m_model.pairToPos(m_id, i + 1);
            if (m_model.result().isPosTriple(pos))
            {
              isDouble = true;
            }
          }

          if (isDouble)
          {
            m_slots[i].sprite = spriteDoubleCreate(symbol);
            int pos = m_model.pairToPos(m_id, i + 1);
            if (m_model.result().isDouble())
            {
              LGES.LogWarning("@@@ postSpin 1 isFD pos=" + pos.ToString() + " posDouble=" + m_model.result().posDouble(0).ToString() + " i=" + i.ToString() + " symbol=" + symbol.ToString());
            }
          }
          else
          {
            m_slots[i].sprite = spriteCreate(symbol);
          }
        }

        // Puts the two trailing slots back two rows and one row above the top row, hidden, ready
        // for the next spin.
        m_slots[m_count].rectTransform.localPosition = new Vector3(m_slots[m_count].rectTransform.localPosition.x, m_startY + m_betweenY * 2);
        m_slots[m_count + 1].rectTransform.localPosition = new Vector3(m_slots[m_count + 1].rectTransform.localPosition.x, m_startY + m_betweenY);

        m_slots[m_count].gameObject.SetActive(false);
        m_slots[m_count + 1].gameObject.SetActive(false);

        // double
        for (int i = 0; i < m_slots.Count; i++)
        {
          RectTransform r = m_slots[i].rectTransform;
          RectTransformSlot rs = m_rects[i];

          // Resets geometry from m_rects by list position. Only result rows are checked for double
          // or triple, and any match is stretched and recorded in m_indexSymbolDouble.
          r.anchorMax = rs.anchorMax;
          r.offsetMin = rs.offsetMin;
          r.offsetMax = rs.offsetMax;

          bool isDouble = false;
          if (m_isSymbolsDouble && i < reel.Count && m_model.result().isDouble())
          {
            int pos = m_model.pairToPos(m_id, i + 1);
            if (m_model.result().isPosDouble(pos))
            {
              isDouble = true;
            }
          }
          if (m_isSymbolsDouble && i < reel.Count && m_model.result().isTripple())
          {
            int pos = m_model.pairToPos(m_id, i + 1);
            if (m_model.result().isPosTriple(pos))
            {
              isDouble = true;
            }
          }
          if (isDouble)
          {
            float delta = rs.anchorMax.y - rs.anchorMin.y;
            if (m_model.result().isTripple())
            {
              delta = 2 * delta;
            }
            r.anchorMin = new Vector2(rs.anchorMin.x, rs.anchorMin.y - delta);
            r.SetAsLastSibling();
            m_indexSymbolDouble = i;

            int pos = m_model.pairToPos(m_id, i + 1);
            if (m_model.result().isDouble())
            {
              LGES.LogWarning("@@@ postSpin 2 isFD pos=" + pos.ToString() + " posDouble=" + m_model.result().posDouble(0).ToString() + " m_indexSymbolDouble set to " + i.ToString());
            }
          }
          else
          {
            r.anchorMin = rs.anchorMin;
          }
        }

        // stop

        eventSend("/event/slot/reel/stop", m_id);
      }
    }

    /// <summary>
    /// Invoke calls by method name after a delay that grows with the reel id: 0.04 s for reel 1 and
    /// 0.12 s for reel 3.
    /// </summary>
    protected void onSpinStop(LGEvent e)
    {
      Invoke("spinStopAfterDelay", 0.04f * m_id);
    }

    /// <summary>
    /// Does nothing without a result. Otherwise it shows the final sprites, double for the
    /// stretched row and small for the others, gives the two back slots fresh random sprites and
    /// reapplies the lines tint.
    /// </summary>
    protected void spinStopAfterDelay()
    {
      if (m_model.result() == null)
      {
        return;
      }
      List<int> reel = m_model.result().reel(m_id);
      for (int i = 0; i < reel.Count; i++)
      {
        if (i == m_indexSymbolDouble)
        {
          m_slots[i].sprite = spriteDoubleCreate(reel[i]);
        }
        else
        {
          m_slots[i].sprite = spriteSmallCreate(reel[i]);
        }
      }
      Sprite spriteBack = spriteSmallCreate();
      Sprite spriteBack2 = spriteSmallCreate();
      m_slots[m_count].overrideSprite = spriteBack;
      m_slots[m_count].sprite = spriteBack;
      m_slots[m_count + 1].overrideSprite = spriteBack2;
      m_slots[m_count + 1].sprite = spriteBack2;

      makeTintIfLinesAll();
    }

    /// <summary>
    /// Subscribes to the stopping event for this spin only, since onStopping removes it. The reel
    /// sits in Waitspin until the startSpin coroutine moves it to Prespin.
    /// </summary>
    protected void onSpinStart(LGEvent e)
    {
      eventSign("/event/slot/stopping", onStopping);

      if (m_model.isActionBet())
      {
        m_spriteExpanding = null;
      }

      gameObject.SetActive(true);
      m_state = StateSpin.Waitspin;
      m_isQuickStop = false;
      for (int i = 0; i < m_count; i++)
      {
        m_slots[i].gameObject.SetActive(true);
        m_slots[i].material = m_materialSpriteNormal;
      }

      boundSet();

      StartCoroutine(startSpin());
    }

    /// <summary>
    /// Start times are staggered by m_startDelay per reel: reel 1 starts at once and reel 3 after
    /// 0.16 s at the default delay.
    /// </summary>
    protected IEnumerator startSpin()
    {
      yield return new WaitForSeconds(m_startDelay * (m_id - 1));

      for (int i = 0; i < m_count; i++)
      {
        m_slots[i].gameObject.SetActive(true);
        m_slots[i].material = m_materialSpriteNormal;
      }
      if (m_model.resultPrev() != null)
      {
        List<int> reel = m_model.resultPrev().reel(m_id);
        int i = 0;
        for (i = 0; i < reel.Count; i++)
        {
          // Where both sprites are set, clearing the override reveals the sprite beneath. Other
          // non-stretched rows are redrawn from the previous result.
          if (m_slots[i].sprite != null && m_slots[i].overrideSprite != null)
          {
            m_slots[i].overrideSprite = null;
          }
          else if (i != m_indexSymbolDouble)
          {
            m_slots[i].sprite = spriteSmallCreate(reel[i]);
          }
        }
      }
      m_state = StateSpin.Prespin;
      m_PreSpinPx = 0;
    }

    protected void onSpinResult(LGEvent e)
    {
      List<int> reel = m_model.result().reel(m_id);
      // Copied so that popping in filling leaves the model's list untouched.
      m_reelStop = new List<int>(reel);
    }

    protected void onStopping(LGEvent e)
    {
      eventUnsign("/event/slot/stopping", onStopping);
      // The event data is a bool for quick stop; a quick stop halves the per-reel stagger in
      // startStopping.
      m_isQuickStop = (bool)e.m_data;

      StartCoroutine(startStopping());
    }

    protected IEnumerator startStopping()
    {
      float delay = m_isQuickStop ? m_stoppingDelay / 2 : m_stoppingDelay;
      // Example: reel 3 waits 0.6 s normally or 0.3 s on a quick stop; reel 1 switches to Filling
      // at once.
      yield return new WaitForSeconds(delay * (m_id - 1));

      m_state = StateSpin.Filling;
      m_PreSpinPx = 0;
    }

    /// <summary>
    /// Tints every visible row, then lets the all-lines rule restore the rows it keeps normal.
    /// </summary>
    protected void onAnimActive(LGEvent e)
    {
      for (int i = 0; i < m_count; i++)
      {
        m_slots[i].material = m_materialSpriteTint;
      }
      makeTintIfLinesAll();
    }

    protected void onAnimStart(LGEvent e)
    {
      int index = (int)e.m_data;
      // windowToPair yields the reel in x and the 1-based row in y. Only the matching reel hides
      // that row, and onAnimStop shows it again.
      VELDETOSlotSymbolCoord coord = m_model.windowToPair(index);
      if (coord.x == m_id)
      {
        m_slots[coord.y - 1].gameObject.SetActive(false);
      }
    }

    protected void onAnimStop(LGEvent e)
    {
      int index = (int)e.m_data;
      VELDETOSlotSymbolCoord coord = m_model.windowToPair(index);
      if (coord.x == m_id)
      {
        m_slots[coord.y - 1].gameObject.SetActive(true);
      }
    }

    /// <summary>
    /// Rows holding the event's symbol switch to the expanding sprite. Other rows use their shadow
    /// sprite when one exists and otherwise fall back to the tint material.
    /// </summary>
    protected void onShowShadow(LGEvent e)
    {
      int symbolExpanding = (int)e.m_data;
      List<int> reel = m_model.result().reel(m_id);

      for (int i = 0; i < reel.Count; i++)
      {
        m_slots[i].gameObject.SetActive(true);
        if (reel[i] == symbolExpanding)
        {
          m_slots[i].material = m_materialSpriteNormal;
          m_slots[i].sprite = spriteCreateExpanding(reel[i]);
          m_slots[i].overrideSprite = spriteCreateExpanding(reel[i]);
        }
        else
        {
          Sprite spriteShadow = spriteCreateShadow(reel[i]);
          if (spriteShadow != null)
          {
            m_slots[i].material = m_materialSpriteNormal;
            m_slots[i].sprite = spriteShadow;
            m_slots[i].overrideSprite = spriteShadow;
          }
          else
          {
            m_slots[i].material = m_materialSpriteTint;
          }
        }
      }
    }

    /// <summary>
    /// Only the reel whose id equals the event data runs the coroutine.
    /// </summary>
    protected void onShowExpanding(LGEvent e)
    {
      if ((int)e.m_data != m_id)
      {
        return;
      }
      StartCoroutine(showExpandingCoroutine());
    }

    /// <summary>
    /// After 0.1 s, each row not already showing the expanding symbol turns into it, one every 0.3
    /// s with a sound. Example: 3 rows with 1 already expanding finish after 0.7 s.
    /// </summary>
    protected IEnumerator showExpandingCoroutine()
    {
      List<int> reelResult = m_model.result().reel(m_id);

      yield return new WaitForSeconds(0.1f);
      for (int i = 0; i < reelResult.Count; i++)
      {
        if (reelResult[i] != m_model.symbolExpanding())
        {
          yield return new WaitForSeconds(0.3f);
          addToExpanding(i);
        }
      }
    }

    protected void addToExpanding(int i)
    {
      m_slots[i].gameObject.SetActive(true);
      m_slots[i].material = m_materialSpriteNormal;
      m_slots[i].sprite = spriteCreateExpanding(m_model.symbolExpanding()); // expanding
      m_slots[i].overrideSprite = spriteCreateExpanding(m_model.symbolExpanding()); // expanding
      m_slot.m_sounds.playExpanding();

    }

    /// <summary>
    /// Shows every visible row and reapplies the lines tint; onAnimBigwin does the same.
    /// </summary>
    protected void onAnimPassive(LGEvent e)
    {
      for (int i = 0; i < m_count; i++)
      {
        m_slots[i].gameObject.SetActive(true);
      }
      makeTintIfLinesAll();
    }

    protected void onAnimBigwin(LGEvent e)
    {
      for (int i = 0; i < m_count; i++)
      {
        m_slots[i].gameObject.SetActive(true);
      }
      makeTintIfLinesAll();
    }


    /// <summary>
    /// Restores the first three slots to visible and normal material, whatever the line count.
    /// </summary>
    protected void reelNormal()
    {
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
      // The as cast yields null for other payload types. For the expanding bonus it rebuilds the
      // cached expanding sprite when the model has an expanding symbol.
      VELDETOSlotBonusOrGambleResult result = e.m_data as VELDETOSlotBonusOrGambleResult;
      if (result.id() == VELDETOSlotModel.BONUS_TYPE_EXPANDING)
      {
        if (m_model.symbolExpanding() > 0)
        {
          m_spriteExpanding = spriteCreateExpanding(m_model.symbolExpanding()); // expanding
        }
      }
    }

    /// <summary>
    /// Caches the expanding sprite of the event's symbol and locates posDouble(0) as reel and row.
    /// Reel 1 animates and keeps normal the slot at index coord.y, reel 4 keeps normal index
    /// coord.y-1, and every other row is tinted. Example: coord.y 2 keeps index 2 on reel 1 and
    /// index 1 on reel 4.
    /// </summary>
    protected void onFreeze(LGEvent e)
    {
      int symbol = (int)e.m_data;
      m_spriteExpanding = spriteCreateExpanding(symbol); // expanding
      int posDouble = m_model.result().posDouble(0);
      VELDETOSlotSymbolCoord coord = m_model.windowToPair(posDouble);

      if (m_id == 1)
      {
        EVRONIASlotImage image = m_slots[coord.y] as EVRONIASlotImage;
        if (image != null)
        {
          image.gotoSprite(m_spriteExpanding, 1.2f);
        }
      }
      for (int i = 0; i < m_count; i++)
      {
        m_slots[i].gameObject.SetActive(true);
        if (m_id == 4)
        {
          if (i + 1 == coord.y)
          {
            m_slots[i].material = m_materialSpriteNormal;
          }
          else
          {
            m_slots[i].material = m_materialSpriteTint;
          }
        }
        else if (m_id == 1)
        {
          if (i == coord.y)
          {
            m_slots[i].material = m_materialSpriteNormal;
          }
          else
          {
            m_slots[i].material = m_materialSpriteTint;
          }
        }
        else
        {
          m_slots[i].material = m_materialSpriteTint;
        }
      }
    }

    protected void onFreezeOther(LGEvent e)
    {
      // The target symbol is read from reel 1 at row coord.y+1, the same slot that onFreeze
      // animates on reel 1.
      int posDouble = m_model.result().posDouble(0);
      VELDETOSlotSymbolCoord coord = m_model.windowToPair(posDouble);
      int pos1 = m_model.pairToPos(1, coord.y + 1);
      int symbol = m_model.result().symbol(pos1);

      List<int> reelResult = m_model.result().reel(m_id);

      for (int i = 0; i < reelResult.Count; i++)
      {
        m_slots[i].gameObject.SetActive(true);
        if (reelResult[i] == symbol)
        {
          m_slots[i].material = m_materialSpriteNormal;
          // Reel 1 is skipped here because onFreeze already animates its slot.
          if (m_id != 1)
          {
            EVRONIASlotImage image = m_slots[i] as EVRONIASlotImage;
            if (image != null)
            {
              image.gotoSprite(m_spriteExpanding, 1.2f);
            }
          }
        }
        else if (i == m_indexSymbolDouble)
        {
          m_slots[i].material = m_materialSpriteNormal;
        }
        else
        {
          Sprite spriteShadow = spriteCreateShadow(reelResult[i]);
          if (spriteShadow != null)
          {
            m_slots[i].material = m_materialSpriteNormal;
            m_slots[i].sprite = spriteShadow;
            m_slots[i].overrideSprite = spriteShadow;
          }
          else
          {
            m_slots[i].material = m_materialSpriteTint;
          }
        }
      }

      // After 0.8 s the slots beyond the result rows receive shadow sprites.
      Invoke("toShadowHideSlots", 0.8f);
    }

    protected void toShadowHideSlots()
    {
      List<int> reelResult = m_model.result().reel(m_id);
      // Starts after the result rows, so it covers only the back slots. Each gets an independent
      // random shadow sprite.
      for (int i = reelResult.Count; i < m_slots.Count; i++)
      {
        Sprite spriteShadow = spriteCreateShadow();
        m_slots[i].sprite = spriteShadow;
        m_slots[i].overrideSprite = spriteShadow;
      }
    }
  }
}
