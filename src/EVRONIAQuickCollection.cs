/*
 * Keeps a grid of scroll cell holders for the quick room list: the holder at index i in places
 * shows the table at presentation position i in m_scene.m_proom. update rebuilds every holder from
 * the filtered presentation model. addTable, deleteTable and updateTable change a single position,
 * using the index the presentation model returns. After a rebuild or an add, coroutines on the
 * application root fill holders with cells at the end of the frame, and only holders visible after
 * layout get one. Cell selection and the play and watch touches record the table in
 * m_scene.m_proom and pass it to m_scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;

public class EVRONIAQuickCollection : EVRONIAObject
{
    /// <summary>
    /// Prefabs given to each holder for its cell. The 10-seat one is used when it is assigned and
    /// the table has ten places in total. freePrefab is the holder itself and must carry
    /// EVRONIAScrollCellHolder.
    /// </summary>
    [SerializeField] protected EVRONIAObject tableCellPrefab;
    [SerializeField] protected EVRONIAObject tableCellPrefab10;
    [SerializeField] protected EVRONIAObject freePrefab;
    /// <summary>
    /// Viewport rectangle, used for the page-size calculation and handed to each holder through
    /// setScroll.
    /// </summary>
    [HideInInspector] public RectTransform m_cellCollectionPlace;

    [HideInInspector] public LGSRoomQuick m_scene;

    /// <summary>
    /// RectTransforms of the holders in presentation order; an entry may be a padding holder with
    /// no table.
    /// </summary>
    protected List<RectTransform> places;

    /// <summary>
    /// The cell last touched, which is deselected on the next touch.
    /// </summary>
    protected EVRONIAQuickTableCell m_selectedCell;

    //----------------------------------------------------------------------------
    protected EVRONIAQuickCollection() 
    {
        // Created in the constructor, so the list exists before any Unity callback runs.
        places = new List<RectTransform>();
    }
    
    //----------------------------------------------------------------------------
    private int numberOfPositionsInOnePage() 
    {
        // Needs a GridLayoutGroup on the same object, and its constraintCount is taken as the
        // column count.
        GridLayoutGroup     grid = GetComponent<GridLayoutGroup>();
        
        float               width = m_cellCollectionPlace.rect.width;
        float               height = m_cellCollectionPlace.rect.height;
        
        width = width - grid.padding.left;
        width = width - grid.padding.right;
        height = height - grid.padding.top;
        height = height - grid.padding.bottom;
        
        int     columns = grid.constraintCount;
        // Adding one spacing to the height counts the gap the last row does not need, and
        // CeilToInt counts a partly shown row. Example: 480 usable height, cell height 100 and
        // spacing 20 give ceil(500/120) = 5 rows, so 3 columns give 15 positions. At least one row
        // is always counted.
        int     rows = Mathf.Max(Mathf.CeilToInt((height + grid.spacing.y) / (grid.cellSize.y + grid.spacing.y)), 1);
        
        return(columns*rows);
    }

    //============================================================================
    protected EVRONIAScrollCellHolder createCellHolder(VELDETOTable table)
    {
        GameObject      buff;
        
        // The holder is parented to this object so the grid lays it out; it then gets a cell
        // prefab, its table, this list and the viewport.
        buff = freePrefab.instantiate();
        buff.transform.SetParent (this.transform, false);

        EVRONIAScrollCellHolder     cellHolder;
        
        cellHolder = buff.GetComponent<EVRONIAScrollCellHolder>();
        cellHolder.Prefab = tableCellPrefab;
        // A null table, used for padding, gets the normal prefab. For example, 4 free plus 6
        // occupied places select tableCellPrefab10.
        if (tableCellPrefab10 != null)
        {
            if (table != null)
            {
                if (table.m_placeFree + table.m_placeOccupied == 10)
                {
                    cellHolder.Prefab = tableCellPrefab10;
                }
            }
        }
        cellHolder.setItem(table);
        cellHolder.setList(this);
        cellHolder.setScroll(m_cellCollectionPlace);

        return(cellHolder);
    }
    
    //----------------------------------------------------------------------------
    public void destroy()
    {
        StopCoroutine("yieldUpdate");
        removeAllTables();
    }

    //----------------------------------------------------------------------------
    public void update() 
    {
        EVRONIAScrollCellHolder     cellHolder = null;
        
        // Existing holders are cleared, hidden and destroyed, then removeAllTables empties places.
        // Every table below is therefore created as a new holder.
        for (int i = 0; i < places.Count; i++) 
        {
            cellHolder = places[i].GetComponent<EVRONIAScrollCellHolder>();
            cellHolder.setItem(null);
            cellHolder.gameObject.SetActive(false);
            Destroy(cellHolder.gameObject);
        }
        removeAllTables();
        
        // - проверяем на соответствие
        List<VELDETOTable>      tablesModel = null;

        // filter returns the room tables that pass the current filters, and fill loads them into
        // the presentation model, whose presented tables are read back below.
        tablesModel = m_scene.m_proom.filter(m_scene.m_room.m_tables);
        m_scene.m_proom.fill(tablesModel);
        
        // - Рисуем новые view
        var presentedTables = m_scene.m_proom.m_presentationTables.m_presentedTables;

        VELDETOTable     table = null;
        
        for (int i = 0; i < presentedTables.Count; i++) 
        {
            table = presentedTables[i];
            
            if (i < places.Count) 
            {
                cellHolder = places[i].GetComponent<EVRONIAScrollCellHolder>();
                cellHolder.gameObject.SetActive(true);

                cellHolder.doSetItem(table);
            } 
            else 
            {
                // Each holder is appended, so its index in places equals the table's key in
                // presentedTables.
                cellHolder = createCellHolder(table);
                places.Add(cellHolder.GetComponent<RectTransform>());
            }
        }

        // Started on the application root rather than this object, so the coroutine's lifetime
        // follows the root.
        LGApplication.root().StartCoroutine(yieldUpdate(presentedTables));
    }

    //----------------------------------------------------------------------------
    private IEnumerator yieldUpdate(Dictionary<int, VELDETOTable> presentationTables) 
    {
        // Waiting for the end of the frame lets the layout place the new holders before isVisible
        // is checked.
        yield return new WaitForEndOfFrame();

        VELDETOTable     table = null;
        
        EVRONIAScrollCellHolder     cellHolder = null;
        
        // Keys must run from 0 to Count-1 and places must hold at least Count holders; a missing
        // key throws KeyNotFoundException.
        for (int i = 0; i < presentationTables.Count; i++) 
        {
            table = presentationTables[i];
            cellHolder = places[i].GetComponent<EVRONIAScrollCellHolder>();

            if (cellHolder.isVisible())
            {
                // A holder that already has a cell reuses it; otherwise a cell is created before
                // the table is set.
                EVRONIAQuickTableCell    cell = cellHolder.getCell() as EVRONIAQuickTableCell;
                if (cell == null) 
                {
                    cell = cellHolder.createCell() as EVRONIAQuickTableCell;
                }
                
                cell.setItem(table);
            }
        }
    }

    //----------------------------------------------------------------------------
    private IEnumerator yieldUpdate(VELDETOTable table, EVRONIAScrollCellHolder cellHolder) 
    {
        // The same end-of-frame fill as above, for the single holder touched by an incremental
        // add.
        yield return new WaitForEndOfFrame();

        if (cellHolder.isVisible())
        {
            EVRONIAQuickTableCell    cell = cellHolder.getCell() as EVRONIAQuickTableCell;
            if (cell == null) 
            {
                cell = cellHolder.createCell() as EVRONIAQuickTableCell;
            }

            cell.setItem(table);
        }
    }

    //----------------------------------------------------------------------------
    public void addTable(VELDETOTable table)
    {
        // Tables that fail the filters are not shown. Otherwise the presentation model adds the
        // table and returns the position it now takes.
        if (!m_scene.m_proom.isSatisfyFilteringCriteriaWithTable(table))
        {
            return;
        }

        int  pos = m_scene.m_proom.addToPresentationModel(table);
        
        doAddTable(table, pos);
    }

    //----------------------------------------------------------------------------
    private void doAddTable(VELDETOTable table, int pos)
    {
        {
            EVRONIAScrollCellHolder     cellHolder = null;
            
            // For a position within the existing holders, holders 0 to pos are made active and the
            // table is set on holder pos; later holders are not shifted.
            if (pos < places.Count) 
            {
                for (int i = 0; i < pos; i++) 
                {
                    cellHolder = places[i].GetComponent<EVRONIAScrollCellHolder>();
                    cellHolder.gameObject.SetActive(true);
                }

                cellHolder = places[pos].GetComponent<EVRONIAScrollCellHolder>();
                cellHolder.gameObject.SetActive(true);
                cellHolder.doSetItem(table);

            } 
            else 
            {
                // For a position past the end, empty holders pad places up to pos so the new
                // holder lands at index pos. For example, 3 holders and pos 5 add empty holders at
                // 3 and 4, then the table at 5.
                for (int i = places.Count; i < pos; i++) 
                {
                    cellHolder = createCellHolder(null);
                    places.Add(cellHolder.GetComponent<RectTransform>());
                }

                cellHolder = createCellHolder(table);
                places.Add(cellHolder.GetComponent<RectTransform>());
            }
            
            LGApplication.root().StartCoroutine(yieldUpdate(table, cellHolder));
        }
    }

    //----------------------------------------------------------------------------
    public void deleteTable(VELDETOTable table)
    {
        if (!m_scene.m_proom.containsTableInPresentationModel(table))
        {
            return;
        }

        // A selected table is deselected and its info panel hidden before it leaves the model.
        if (m_scene.m_proom.isSelect(table))
        {
            m_scene.m_proom.dropSelection();
            m_scene.hideTableInfo();
        }

        // pos is the index the table had, and a negative value makes doDelTable do nothing.
        int     pos = m_scene.m_proom.removeFromPresentationModel(table);

        doDelTable(table, pos);
    }

    //----------------------------------------------------------------------------
    private void doDelTable(VELDETOTable table, int pos)
    {
        if (pos < 0) 
        {
            return;
        }

        // The holder stays in places with no table, so the indexes of later holders do not shift.
        // A visible holder is cleared through setItem and a hidden one through doSetItem.
        EVRONIAScrollCellHolder     cellHolder = places[pos].GetComponent<EVRONIAScrollCellHolder>();
        
        if (cellHolder.isVisible())
        {
            cellHolder.setItem(null);
        }
        else
        {
            cellHolder.doSetItem(null);
        }
    }

    //----------------------------------------------------------------------------
    public void updateTable(VELDETOTable table, bool placesFreeChanged)
    {
        int     id = table.m_id;
        
        bool    add = false;
        bool    del = false;

        bool    isPresented = m_scene.m_proom.containsTableInPresentationModel(table);
        bool    fitsFilter = m_scene.m_proom.isSatisfyFilteringCriteriaWithTable(table);
        
        int     pos = -1;
        
        // With a filter active, a table that starts or stops passing the filter is added or
        // removed, and otherwise it is updated in place. With no filter, every table is updated in
        // place. For example, a table that is shown but no longer passes the filter is deleted at
        // its old position.
        if (m_scene.m_proom.isFilter()) {
            
            if (!isPresented && !fitsFilter) 
            {
                return;
            }
            
            if (!isPresented & fitsFilter) 
            {
                pos = m_scene.m_proom.addToPresentationModel(table);
                add = true;
            } 
            else if (isPresented && !fitsFilter) 
            {
                pos = m_scene.m_proom.removeFromPresentationModel(table);
                del = true;
            }
        }
        
        if (!add && !del)
        {
            pos = m_scene.m_proom.updateInPresentationModel(table);
        }
        
        // -1 means the presentation model did not place the table, so no holder changes.
        if (pos == -1) 
        {
            return;
        }

        if (del)
        {
            doDelTable(table, pos);
            return;
        }
            
        if (add) 
        {
            doAddTable(table, pos);
            return;
        }
        
        {
            // An in-place update reaches the cell only when the holder is visible and already has
            // a cell; otherwise nothing is redrawn here.
            EVRONIAScrollCellHolder     cellHolder = places[pos].GetComponent<EVRONIAScrollCellHolder>();
            
            if (cellHolder.isVisible())
            {
                EVRONIAQuickTableCell    cell = cellHolder.getCell() as EVRONIAQuickTableCell;
                if (cell != null) 
                {
                    cell.update(placesFreeChanged);
                }
            }
        }
    }

    //----------------------------------------------------------------------------
    public void removePresentedTables()
    {
        // Destroys only the first child of each holder; the holder objects themselves remain.
        for (int i = 0; i < places.Count; i++) 
        {
            if (places[i].transform.childCount > 0)
            {
                Destroy(places[i].transform.GetChild(0).gameObject);
            }
        }
    }

    //----------------------------------------------------------------------------
    public void removeAllTables()
    {
        if (places == null) 
        {
            return;
        }
        
        // Holder objects are not destroyed here; update destroys them before calling this.
        removePresentedTables();
        
        places.Clear();
    }

    //----------------------------------------------------------------------------
    public void resetFilters()
    {
        // When the balance is below the room's first bet, the first filter whose exact type is
        // LGPMFilterSuitable gets its state set to 0. Subclasses do not match, and the room needs
        // at least one bet.
        if (LGApplication.app().session().balance() < m_scene.m_room.m_bets[0])
        {
            foreach(var filter in m_scene.m_proom.m_filters)
            {
                if (filter.GetType() == typeof(LGPMFilterSuitable))
                {
                    filter.m_currentStateOfTheContent = 0;
                    break;
                }
            }
        }
    }
    
    //----------------------------------------------------------------------------
    public void deSelectCells()
    {
        // GetComponentsInChildren skips inactive objects, so cells under hidden holders keep their
        // selection, and m_selectedCell stays set.
        EVRONIAQuickTableCell[]     cells = GetComponentsInChildren<EVRONIAQuickTableCell>();
        foreach(var cell in cells)
        {
            cell.deSelectCell();
        }
    }

    //----------------------------------------------------------------------------
    public void onCellTouch(VELDETOTable table, EVRONIAQuickTableCell cell)
    {
        // Only one cell is selected at a time: the previous one is deselected, then the new one is
        // selected, its table remembered and its info shown.
        if (m_selectedCell != null)
        {
            m_selectedCell.deSelectCell();
        }
        
        m_selectedCell = cell;
        m_selectedCell.selectCell();
        
        m_scene.m_proom.rememberSelection(table);
        m_scene.showTableInfo(table, false);
        m_scene.updateTextInvintations();
    }

    //----------------------------------------------------------------------------
    public void onCellPlayTouch(VELDETOTable table)
    {
        // Each play or watch touch remembers the table, records the location and sets
        // m_wantToWatch (false for play, true for watch) before opening the table through the
        // scene.
        m_scene.m_proom.rememberSelection(table);
        
        m_scene.updateLocationPlay();
        
        table.m_wantToWatch = false;
        
        m_scene.open(table);
    }

    //----------------------------------------------------------------------------
    public void onCellPlayPassTouch(VELDETOTable table)
    {
        m_scene.m_proom.rememberSelection(table);
        
        table.m_wantToWatch = false;
        
        m_scene.updateLocationPlayPass();
     
        m_scene.open(table);
    }

    //----------------------------------------------------------------------------
    public void onCellWatchTouch(VELDETOTable table)
    {
        m_scene.m_proom.rememberSelection(table);
        
        m_scene.updateLocationWatch();
        
        table.m_wantToWatch = true;
        
        m_scene.open(table);
    }

    //----------------------------------------------------------------------------
    public void onCellWatchPassTouch(VELDETOTable table)
    {
        m_scene.m_proom.rememberSelection(table);
        
        m_scene.updateLocationWatchPass();
        
        table.m_wantToWatch = true;
        
        m_scene.open(table);
    }

    //----------------------------------------------------------------------------
    public void onCellLockTouch(VELDETOTable table)
    {

    }
}
