/*
 * Three-wheel date picker modal for month, day and year (1900–2100). It keeps the selection as
 * three ints and mirrors them onto three Picker scrollers. On awake it builds 12 month cells, 31
 * day cells and 201 year cells, preselects the stored date and hides the day cells past the
 * month's length. Callers set the date through the string setters. The onPickerItem* handlers take
 * row indices, clamp them, recompute day visibility when month or year changes, and raise
 * onSelectItem or onSelectStopItem with a label plus the month, day and year as strings.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;


public class EVRONIADatePicker : EVRONIAPickerBase
{
    public event OnSelectItemDelegate onSelectItem;
    public event OnSelectItemDelegate onSelectStopItem;
    public delegate void OnSelectItemDelegate(string value, string month, string day, string year);

    public const int minYear = 1900;
    public const int maxYear = 2100;

    /// <summary>
    /// Write-only; null or empty becomes "1". The month is not clamped here, only in
    /// preSelectItemMonth, so an out-of-range value set before start stays stored until fill clamps
    /// it.
    /// </summary>
    public string selectedMonth
    {
        set
        {
            var val = value != null && value.Length > 0 ? value : "1";
            m_selectedMonthInt = LGCommon.stringToInt(val);
            if (isStarted())
            {
                preSelectItemMonth();
                // A month change can shorten the month, so the day cells are re-hidden and the day
                // is pulled back if it no longer fits.
                RecalcDays(m_selectedMonthInt, m_selectedYearInt);
            }
        }
    }

    public string selectedDay
    {
        set
        {
            var val = value != null && value.Length > 0 ? value : "1";
            m_selectedDayInt = LGCommon.stringToInt(val);
            // The day is clamped against the month and year already stored, so set year and month
            // first: with month 2 and year 1900 stored, setting "30" yields 28.
            var daysInMonthCount = daysInMonth(m_selectedMonthInt, m_selectedYearInt);
            if (m_selectedDayInt < 1)
            {
                m_selectedDayInt = 1;
            }
            else if (m_selectedDayInt > daysInMonthCount)
            {
                m_selectedDayInt = daysInMonthCount;
            }
            if (isStarted())
            {
                // Day visibility is refreshed before scrolling so preSelectItemDay lands on a
                // shown cell.
                RecalcDays(daysInMonthCount);
                preSelectItemDay();
            }
        }
    }

    public string selectedYear
    {
        set
        {
            // Null or empty falls back to 1900, and out-of-range values are clamped, e.g. "2150"
            // becomes 2100.
            var val = value != null && value.Length > 0 ? value : minYear.ToString();
            m_selectedYearInt = LGCommon.stringToInt(val);
            m_selectedYearInt = Mathf.Clamp(m_selectedYearInt, minYear, maxYear);
            if (isStarted())
            {
                preSelectItemYear();
                // A year change only matters for February: going from 2000 (29 days) to 1900 (28
                // days) pulls a selected 29 down to 28.
                RecalcDays(m_selectedMonthInt, m_selectedYearInt);
            }
        }
    }

    protected void sendOnSelectStopItem()
    {
        if (onSelectStopItem != null)
        {
            // The label is the LGCommon.MonthById text for the month number followed by day and
            // year, e.g. month 3, day 7, year 2024 gives that text plus " 7 2024".
            onSelectStopItem(LGCommon.MonthById(m_selectedMonthInt.ToString()) + " " + m_selectedDayInt.ToString() + " " + m_selectedYearInt.ToString(),
                                m_selectedMonthInt.ToString(),
                                m_selectedDayInt.ToString(),
                                m_selectedYearInt.ToString()
                            );
        }
    }

    protected void sendOnSelectItem()
    {
        if (onSelectItem != null)
        {
            onSelectItem(LGCommon.MonthById(m_selectedMonthInt.ToString()) + " " + m_selectedDayInt.ToString() + " " + m_selectedYearInt.ToString(),
                                m_selectedMonthInt.ToString(),
                                m_selectedDayInt.ToString(),
                                m_selectedYearInt.ToString()
                            );
        }
    }

    /// <summary>
    /// Row index n is zero-based, so row 0 is day 1. Clamping to the month length keeps a row index
    /// from selecting a hidden day.
    /// </summary>
    public void onPickerItemStopDay(int n)
    {
        m_selectedDayInt = Mathf.Clamp(n + 1, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
        sendOnSelectStopItem();
    }

    public void onPickerItemChangedDay(int n)
    {
        m_selectedDayInt = Mathf.Clamp(n + 1, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
        sendOnSelectItem();
    }

    public void onPickerItemStopMonth(int n)
    {
        // Rows 0–11 map to months 1–12. Days are recomputed before notifying, so listeners already
        // see a shortened day.
        m_selectedMonthInt = Mathf.Clamp(n + 1, 1, 12);
        RecalcDays(m_selectedMonthInt, m_selectedYearInt);
        sendOnSelectStopItem();
    }

    public void onPickerItemChangedMonth(int n)
    {
        m_selectedMonthInt = Mathf.Clamp(n + 1, 1, 12);
        RecalcDays(m_selectedMonthInt, m_selectedYearInt);
        sendOnSelectItem();
    }

    public void onPickerItemStopYear(int n)
    {
        // Year rows count from 1900, e.g. row 124 gives 2024.
        m_selectedYearInt = Mathf.Clamp(n + minYear, minYear, maxYear);
        RecalcDays(m_selectedMonthInt, m_selectedYearInt);
        sendOnSelectStopItem();
    }

    public void onPickerItemChangedYear(int n)
    {
        m_selectedYearInt = Mathf.Clamp(n + minYear, minYear, maxYear);
        RecalcDays(m_selectedMonthInt, m_selectedYearInt);
        sendOnSelectItem();
    }

    /// <summary>
    /// Each preselect method clamps the stored value, then converts it to a row (month − 1, day −
    /// 1, year − 1900) and jumps there without animation; preSelectItemDaySmooth instead sets a
    /// target the Picker scrolls to over frames.
    /// </summary>
    protected void preSelectItemMonth()
    {
        m_selectedMonthInt = Mathf.Clamp(m_selectedMonthInt, 1, 12);
        var pos = m_selectedMonthInt - 1;
        pickerMonth.SetElementImmediate(pos);
    }

    protected void preSelectItemDay()
    {
        m_selectedDayInt = Mathf.Clamp(m_selectedDayInt, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
        var pos = m_selectedDayInt - 1;
        pickerDay.SetElementImmediate(pos);
    }

    protected void preSelectItemDaySmooth()
    {
        m_selectedDayInt = Mathf.Clamp(m_selectedDayInt, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
        var pos = m_selectedDayInt - 1;
        pickerDay.SetElement(pos);
    }

    protected void preSelectItemYear()
    {
        m_selectedYearInt = Mathf.Clamp(m_selectedYearInt, minYear, maxYear);
        var pos = m_selectedYearInt - minYear;
        pickerYear.SetElementImmediate(pos);
    }

    protected void fillMonth()
    {
        for (var i = 1; i <= 12; i++)
        {
            var obj = CellHolderPrefab.instantiate();
            obj.transform.SetParent(placeMonth, false);
            var ch = obj.GetComponent<EVRONIAScrollCellHolder>();
            ch.Prefab = CellPrefab;
            // The key is the month number and the label comes from localization keys month.m1 to
            // month.m12.
            ch.setItem(new System.Collections.Generic.KeyValuePair<string, string>(i.ToString(), localizable("month.m" + i.ToString())));
        }
    }

    /// <summary>
    /// Always 31 day cells; RecalcDays hides the surplus rather than rebuilding.
    /// </summary>
    protected void fillDays()
    {
        for (var i = 1; i <= 31; i++)
        {
            var obj = CellHolderPrefab.instantiate();
            obj.transform.SetParent(placeDay, false);
            var ch = obj.GetComponent<EVRONIAScrollCellHolder>();
            ch.Prefab = CellPrefab;
            ch.setItem(new System.Collections.Generic.KeyValuePair<string, string>(i.ToString(), i.ToString()));
        }
    }

    protected void fillYears()
    {
        for (var i = minYear; i <= maxYear; i++)
        {
            var obj = CellHolderPrefab.instantiate();
            obj.transform.SetParent(placeYear, false);
            var ch = obj.GetComponent<EVRONIAScrollCellHolder>();
            ch.Prefab = CellPrefab;
            ch.setItem(new System.Collections.Generic.KeyValuePair<string, string>(i.ToString(), i.ToString()));
        }
    }

    /// <summary>
    /// Gregorian month length: 30 for April, June, September and November, 31 for the rest.
    /// February has 29 days when the year divides by 4 but not by 100, or divides by 400 (2000 →
    /// 29, 1900 → 28, 2024 → 29).
    /// </summary>
    protected int daysInMonth(int mon, int yea)
    {
        int result = 31;
        switch (mon)
        {
            case 2:
                if (((yea % 4) == 0) && (((yea % 100) != 0) || ((yea % 400) == 0)))
                    result = 29;
                else
                    result = 28; break;
            case 4: result = 30; break;
            case 6: result = 30; break;
            case 9: result = 30; break;
            case 11: result = 30; break;
            default: break;
        }
        return result;
    }

    /// <summary>
    /// Shows the first days children of placeDay and hides the rest up to 31, so placeDay must
    /// already hold the 31 cells from fillDays. If the stored day exceeds the new length, it is
    /// pulled to the last day and the wheel scrolls there smoothly: with 28 days, day 31 becomes
    /// 28.
    /// </summary>
    protected void RecalcDays(int days)
    {
        int res = days;
        for (var i = 1; i <= res; i++)
            placeDay.GetChild(i - 1).gameObject.SetActive(true);
        for (var i = res + 1; i <= 31; i++)
            placeDay.GetChild(i - 1).gameObject.SetActive(false);

        if (m_selectedDayInt > res)
        {
            m_selectedDayInt = res;
            preSelectItemDaySmooth();
        }
    }

    protected void RecalcDays(int mon, int yea)
    {
        RecalcDays(daysInMonth(mon, yea));
    }

    protected void fill()
    {
        // Cells are built before RecalcDays indexes placeDay's children. Year and month are
        // preselected before day so the day is clamped against the right month length.
        fillYears();
        fillMonth();
        fillDays();
        preSelectItemYear();
        preSelectItemMonth();
        preSelectItemDay();
        RecalcDays(m_selectedMonthInt, m_selectedYearInt);
    }

    protected override void onAwake()
    {
        base.onAwake();
        fill();
    }

    [SerializeField]
    protected Picker pickerMonth;

    [SerializeField]
    protected Picker pickerDay;

    [SerializeField]
    protected Picker pickerYear;

    [SerializeField]
    protected RectTransform placeMonth;

    [SerializeField]
    protected RectTransform placeDay;

    [SerializeField]
    protected RectTransform placeYear;

    [SerializeField]
    protected EVRONIAObject CellHolderPrefab;

    [SerializeField]
    protected EVRONIAObject CellPrefab;

    protected bool m_seted;
    /// <summary>
    /// The default date is 1 January 1900.
    /// </summary>
    protected int m_selectedMonthInt = 1;
    protected int m_selectedDayInt = 1;
    protected int m_selectedYearInt = minYear;
}
