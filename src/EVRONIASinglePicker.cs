/*
 * Single-wheel picker modal over a string-keyed dictionary of labels. setItems stores the
 * dictionary and a key list in enumeration order, which fixes each row's index. Cells are built in
 * fill, either at once if already started or from onStart. Row indices from the Picker come back
 * through onPickerItemChanged and onPickerItemStop, which map them to label and key and raise
 * onSelectItem or onSelectStopItem.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;

public class EVRONIASinglePicker : EVRONIAPickerBase
{
    public event OnSelectItemDelegate onSelectItem;
    public event OnSelectItemDelegate onSelectStopItem;
    public delegate void OnSelectItemDelegate(string value, string key);

    /// <summary>
    /// Holds a key, not a label. A value set before items arrive or before start is kept and
    /// applied when fill calls preSelectItem.
    /// </summary>
    public string selectedItem
    {
        get { return m_selectedItem; }
        set
        {
            m_selectedItem = value;
            if (isStarted() && m_elemsList != null)
            {
                preSelectItem();
            }
        }
    }

    public void onPickerItemStop(int n)
	{
        // Out-of-range rows are dropped silently.
        if(n < 0 || n >= m_elemsList.Count)
        {
            return;
        }

        if (m_elems.ContainsKey(m_elemsList[n]))
		{
			if (onSelectStopItem != null)
			{
				onSelectStopItem(m_elems[m_elemsList[n]], m_elemsList[n]);
			}
		}
	}

	public void onPickerItemChanged(int n)
	{
        if (n < 0 || n >= m_elemsList.Count)
        {
            return;
        }

        if (m_elems.ContainsKey(m_elemsList[n]))
		{
			if (onSelectItem != null)
			{
				onSelectItem(m_elems[m_elemsList[n]], m_elemsList[n]);
			}
		}
	}

	protected void preSelectItem()
	{
		// A null or unknown key falls back to the first row.
		if (selectedItem != null && m_elemsList.Contains(selectedItem))
		{
			picker.SetElementImmediate(m_elemsList.IndexOf(selectedItem));
		}
		else
		{
			picker.SetElementImmediate(0);
		}
	}

	protected void fill()
	{
		for (var i = 0; i < m_elemsList.Count; i++ )
		{
			var obj = CellHolderPrefab.instantiate();
            obj.transform.SetParent(place, false);
            var ch = obj.GetComponent<EVRONIAScrollCellHolder>();
            ch.Prefab = CellPrefab;
            ch.setItem(new System.Collections.Generic.KeyValuePair<string, string>(m_elemsList[i], m_elems[m_elemsList[i]]));
		}

        preSelectItem();
	}

    /// <summary>
    /// Only the first call takes effect; later calls return without replacing items or cells.
    /// </summary>
    public void setItems(Dictionary<string, string> el)
    {
        if (m_elemsList != null)
        {
            return;
        }

		m_elems = el;
		m_elemsList = new List<string>();
		foreach (var kv in el)
		{
            m_elemsList.Add(kv.Key);
        }

		if (isStarted())
		{
			fill();
		}
    }

    protected override void onStart()
    {
        base.onStart();
        // Covers the case where setItems ran before start.
        if (m_elemsList != null)
        {
            fill();
        }
    }

    [SerializeField]
    protected Picker picker;

    [SerializeField]
    protected RectTransform place;

    [SerializeField]
    protected EVRONIAObject CellHolderPrefab;

    [SerializeField]
    protected EVRONIAObject CellPrefab;

    protected Dictionary<string, string> m_elems;
    protected List<string> m_elemsList;
    protected bool m_seted;
    public string m_selectedItem;
}
