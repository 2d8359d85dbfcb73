/*
 * A slot in a scroll list that creates its cell from Prefab only once the slot becomes visible.
 * Visibility comes from the cull-state callback of CullListner. Item data set before the cell
 * exists is kept in m_context and passed on when the cell is created or shown again. Cell creation
 * and activation are deferred to the end of the frame through coroutines. isVisible is a separate
 * corner test against the scroll rectangle captured by setScroll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class EVRONIAScrollCellHolder : EVRONIAObject {
    
    [SerializeField]
    protected MaskableGraphic CullListner;
    [HideInInspector]
    public EVRONIAObject Prefab;
    protected EVRONIAScrollCell m_cell;
    protected bool m_wasVisible = false;
    protected bool m_wasSet = false;
    protected MonoBehaviour m_list;
    protected RectTransform m_scroll;

    private Rect m_scrollRect;
    private Vector3[] m_holderRect;

	protected override void onAwake()	{
		base.onAwake();
        CullListner.onCullStateChanged.AddListener(onCullStateChanged);
        // Starting culled means the first change reported through the mask is a transition to
        // visible, which reaches onCullStateChanged.
        CullListner.canvasRenderer.cull = true;

        // This corner buffer is reused by isVisible so that no array is allocated per call.
        m_holderRect = new Vector3[4];
    }

    public virtual void setList(MonoBehaviour list)
    {
        m_list = list;
    }

    public virtual void setScroll(RectTransform scroll)
    {
        m_scroll = scroll;
        Vector3[] scrollRect = new Vector3[4];
        m_scroll.GetWorldCorners(scrollRect);
        // The rectangle is built from the bottom-left corner and the top-right minus bottom-left
        // size. It is captured once, so later moves or resizes of the scroll are not reflected.
        m_scrollRect = new Rect(scrollRect[0], scrollRect[2] - scrollRect[0]);
    }

    protected virtual void onSetItem(object context)
    {
        // The stored m_context is passed on rather than the parameter; every caller shown passes
        // m_context anyway.
        m_cell.setItem(m_context);
        m_cell.setList(m_list);
        m_cell.setHolder(this);
    }

    public virtual void setItem(object context)
    {
        // Data is always stored. It is forwarded now only if the cell exists; otherwise createCell
        // forwards it later because m_wasSet is true.
        doSetItem(context);
        if (m_cell != null)
        {
            onSetItem(m_context); 
        }
    }

    public virtual void doSetItem(object context)
    {        
        m_wasSet = true;
        m_context = context; 
    }

    public virtual object getItem()
    {
        return m_context;
    }

	public EVRONIAScrollCell createCell()
    {
        if (m_cell != null)
        {
            return m_cell;
        }
        GameObject obj = Prefab.instantiate();             
        // Passing false keeps the prefab's local layout relative to this slot.
        obj.transform.SetParent(transform, false);        
        
        // The prefab must carry an EVRONIAScrollCell component.
        m_cell = obj.GetComponent<EVRONIAScrollCell>();
        m_cell.setHolder(this);
        if (m_wasSet)
        {
            onSetItem(m_context);
        }
        return m_cell;
    }

    public EVRONIAScrollCell getCell()
    {
        return m_cell;
    }

    protected IEnumerator addElement()
    {
        if (m_cell == null)
        {
            yield return new WaitForEndOfFrame();
            // If two coroutines pass the null check in the same frame, createCell's own check
            // still leaves a single cell.
            createCell();
        }
    }

    protected IEnumerator setActiveElement(bool active)
    {
        yield return new WaitForEndOfFrame();
        m_cell.gameObject.SetActive(active);
        if (m_wasSet && active)
        {
            onSetItem(m_context);
        }
    }

    
    public void onCullStateChanged(bool notVisible)
    {
        // Cull changes are ignored while this slot or its parent is inactive.
        if (transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
        {
            // There are four cases. Visible with no cell creates one. Visible with a cell
            // re-activates it and reapplies the data. Hidden with a cell deactivates it. Hidden
            // with no cell does nothing.
            if (!notVisible && m_cell == null)
            {
                m_wasVisible = true;
                StartCoroutine(addElement());
            }
            else if (!notVisible)
            {
                StartCoroutine(setActiveElement(true));
            }
            else if (m_cell != null)
            {
                StartCoroutine(setActiveElement(false));
            }
        }
    }

    /// <summary>
    /// Returns true when any corner of the slot lies inside the scroll rectangle, so a partly shown
    /// slot counts. A slot larger than the scroll area with all four corners outside it returns
    /// false.
    /// </summary>
    public bool isVisible()
    {
        if (m_scroll == null)
        {
            return false;
        }
        if (m_holderRect == null)
        {
            return false;
        }

        GetComponent<RectTransform>().GetWorldCorners(m_holderRect);

        foreach (Vector3 v in m_holderRect)
        {
            if (m_scrollRect.Contains(v))
            {
                return true;
            }
        }

        return false;
    }

    protected override void onRetire() {        
        // Listeners are removed on retire so callbacks stop once the slot is retired.
        CullListner.onCullStateChanged.RemoveAllListeners();
        base.onRetire();
    }
}
