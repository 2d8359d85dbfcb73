/*
 * Vertical snapping wheel built on ScrollRect. Each row is Vlg.padding.top units tall, so the
 * content's anchored y divided by that step gives the row under view. While not dragged,
 * LateUpdate either drives the content toward a target row set by SetElement, SetElementImmediate
 * or a click, or reports the row under view through onItemChanged. Once velocity drops below
 * maxVelocity, it snaps to that row and fires onItemStop. Dragging suspends all of this.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Picker : ScrollRect, IPointerClickHandler
{
    [Serializable]
    public class PagerEvent : UnityEvent<int> { }

    [SerializeField]
    protected VerticalLayoutGroup Vlg;

    public PagerEvent onItemChanged
    {
        get { return m_OnItemChanged; }
        set { m_OnItemChanged = value; }
    }
    public PagerEvent onItemStop
    {
        get { return m_OnItemStop; }
        set { m_OnItemStop = value; }
    }

    [SerializeField]
    protected PagerEvent m_OnItemChanged = new PagerEvent();

    [SerializeField]
    protected PagerEvent m_OnItemStop = new PagerEvent();

    [SerializeField]
    protected float maxVelocity = 10.0f;

    protected bool m_Dragging1;                         //Флаг на захват элемента
    /// <summary>
    /// Target row, or -1 when there is none; LateUpdate clears it once the view reaches it.
    /// </summary>
    protected int gotoPos = -1;
    protected int curSelected;
    protected int prevSelected;

    protected RectTransform MyRecttransform;

    protected override void Awake()
    {
        base.Awake();

        MyRecttransform = GetComponent<RectTransform>();
        // These scroll settings are forced here over inspector values. Clearing viewport makes
        // viewRect fall back to this object's own rect.
        base.horizontal = false;
        base.vertical = true;
        base.movementType = MovementType.Elastic;
        base.elasticity = 0.1f;
        base.inertia = true;
        base.decelerationRate = 0.135f;
        base.scrollSensitivity = 1.0f;
        base.viewport = null;
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (!IsActive())
            return;

        m_Dragging1 = true;
        gotoPos = -1;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        if (eventData.button != PointerEventData.InputButton.Left)
            return;
        m_Dragging1 = false;
        gotoPos = -1;
    }

    /// <summary>
    /// Clamps pos to the existing rows and jumps the content there in one step, e.g. row 3 with a
    /// 40-unit step puts y at 120. gotoPos stays set, so LateUpdate treats it as the target until
    /// the view matches.
    /// </summary>
    public void SetElementImmediate(int pos)
    {
        if (pos < 0) pos = 0;
        else if (pos > content.childCount - 1) pos = content.childCount - 1;
        gotoPos = pos;
        float j = gotoPos * Vlg.padding.top;
        content.anchoredPosition = Vector2.up * j;
    }

	/// <summary>
	/// Same clamping, but without moving the content; LateUpdate scrolls there over frames.
	/// </summary>
	public void SetElement(int pos)
	{
		if (pos < 0) pos = 0;
        else if (pos > content.childCount - 1) pos = content.childCount - 1;
        gotoPos = pos;
	}

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        Vector2 localCursor = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            viewRect,
            eventData.position,
            eventData.pressEventCamera,
            out localCursor);

        // A click in the upper third of the view moves one row up, and one in the lower third
        // moves one row down, capped at the last row; the middle third does nothing.
        if (-localCursor.y < viewRect.rect.height / 3f)
        {
            gotoPos = curSelected - 1;
            return;
        }
        if (-localCursor.y > viewRect.rect.height * 2/3f)
            gotoPos = Mathf.Min(curSelected + 1, content.childCount - 1);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (!m_Dragging1)
        {
            // Rounds to the nearest row and clamps, e.g. y 95 with a step of 40 gives row 2.
            int view = Mathf.RoundToInt(content.anchoredPosition.y / Vlg.padding.top);
            if (view < 0) view = 0;
            else if (view > content.childCount - 1) view = content.childCount - 1;

            if (gotoPos > -1)
            {
                float j = gotoPos * Vlg.padding.top;
                // Moves one unit toward the target each frame and sets velocity to twice the
                // remaining distance, so inertia also carries the content there.
                content.anchoredPosition += Vector2.up * Mathf.Sign(j - content.anchoredPosition.y);
                velocity = new Vector2(0, (j - content.anchoredPosition.y) * 2);

                if (gotoPos == view)
                {
                    gotoPos = -1;
                }
            }
            else
            {
                // Fires only when the row under view changes, and only while no target is pending.
                if (curSelected != view)
                {
                    onItemChanged.Invoke(view);
                    curSelected = view;
                }

                // Once slow enough, velocity pulls the content to the row's exact position, and
                // onItemStop fires once per newly settled row.
                if (Mathf.Abs(velocity.y) < maxVelocity)
                {
                    float j = view * Vlg.padding.top;
                    velocity = new Vector2(0, (j - content.anchoredPosition.y) * 2);

                    if (prevSelected != view)
                    {
                        prevSelected = view;
                        onItemStop.Invoke(view);
                    }
                }
            }
        }
    }
}
