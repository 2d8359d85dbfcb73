/*
 * Lobby variant that lays out the current category as a grid. updateCells walks the category's
 * ordered keys and creates a quick room cell or a subcategory cell for each, then fills the rest
 * of the grid with empty cells.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class LGSQuick : LGSLobby
{
    // categories place
    [SerializeField] protected EVRONIAObject category2CellPrefab;

    protected override void updateCells()
    {
        if (m_menuElems.Count > 0) m_menuElems.Clear();

        // i keeps its value after the loop, and the padding below resumes at the number of ordered
        // keys. With a 3 by 4 grid and 5 keys it adds 7 empty cells, whatever number of cells and
        // spacers those keys produced.
        int i;
        for (i = 0; i < m_category.m_order.Count; i++)
        {
            string key = m_category.m_order[i];

            // Keys that name rooms get no cell here; a key present in both quicks and
            // subcategories gets both cells.
            if (m_category.m_rooms.ContainsKey(key))
                continue;

            // add quick
            if (m_category.m_quicks.ContainsKey(key))
            {
                VELDETORoom room = m_category.m_quicks[key];

                EVRONIACategoryCollectionQuickCell quickCell = CreateCell(quickCellPrefab).GetComponent<EVRONIACategoryCollectionQuickCell>();
                // Quick cells are registered under the room path joined by dots, followed by the
                // key.
                m_menuElems.Add(room.path(".") + key, quickCell);
                quickCell.m_room = room;
                quickCell.m_key = key;
                quickCell.OnButtonPress = onCellPress1;
                quickCell.OnButtonPress2 = onCellPress2;
                quickCell.showCounter(false);
                quickCell.update();
                // Two empty cells follow each quick cell and each ordinary category cell as
                // spacing; settings, bank and bugreport get none.
                CreateCell(emptyCellPrefab);
                CreateCell(emptyCellPrefab);
            }
            

            // if cell is subcategory
            if (m_category.m_subcategories.ContainsKey(key))
            {
                VELDETOCategory cat = m_category.m_subcategories[key];
                // Subcategories titled main are skipped.
                if (cat.m_title == "main") continue;
                if (cat.m_name == "settings" || cat.m_name == "bank" || cat.m_name == "bugreport")
                {
                    EVRONIACategoryCollectionCategoryCell categoryCell = CreateCell(category2CellPrefab).GetComponent<EVRONIACategoryCollectionCategoryCell>();
                    m_menuElems.Add(cat.m_path, categoryCell);
                    categoryCell.m_category = cat;
                    categoryCell.OnButtonPress = onCellPress;
                    categoryCell.showCounter(false);
                    categoryCell.update();
                }
                else
                {
                    EVRONIACategoryCollectionCategoryCell categoryCell = CreateCell(categoryCellPrefab).GetComponent<EVRONIACategoryCollectionCategoryCell>();
                    m_menuElems.Add(cat.m_path, categoryCell);
                    categoryCell.m_category = cat;
                    categoryCell.OnButtonPress = onCellPress;
                    categoryCell.showCounter(false);
                    categoryCell.update();
                    CreateCell(emptyCellPrefab);
                    CreateCell(emptyCellPrefab);
                }
            }
        }

        // create empty cells
        for (; i < grid.x * grid.y; i++)
            CreateCell(emptyCellPrefab);
    }
}
