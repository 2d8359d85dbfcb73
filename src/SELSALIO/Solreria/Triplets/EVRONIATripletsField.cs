/*
 * Builds and drives the on-screen grid for the triplets bonus. initField clears any previous board
 * and offsets the field by the model's y value. It then clones a hidden template Image once per
 * model cell at anchor offsets derived from x and y, and subscribes to triplet events. While a
 * game runs, Update scrolls the field downward at a fixed speed, and each triplet event makes the
 * matching cells disappear. clear retires every cell, restores the starting y and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Common.Http;

namespace SELSALIO.Solreria.Triplets {
public class EVRONIATripletsField : EVRONIAObject {
    [SerializeField]
    protected float m_cellBetweenX = 1;
    [SerializeField]
    protected float m_cellBetweenY = 1;
    [SerializeField]
    protected Image m_cell;
    EVRONIATripletsCell[,] m_cells;
    VELDETOTripletsModel m_model;

    /// <summary>
    /// Captured once in onCreate; setStartPosition and setNullPosition both measure from it.
    /// </summary>
    float m_y0;
    bool m_isGame;
    protected override void onCreate() {
        base.onCreate();
        RectTransform rt = (gameObject.transform as RectTransform);
        m_y0 = rt.localPosition.y;
        m_isGame = false;

        // The template stays inactive, so it is never shown as a cell itself.
        m_cell.gameObject.SetActive(false);
    }
    public void clear() {
        setNullPosition();
        // When no board has been built yet the loops are skipped and only the position, flag and
        // subscription are reset.
        if (m_cells != null) {
            for(int x = m_cells.GetLowerBound(0); x <= m_cells.GetUpperBound(0); ++x) {
                for(int y = m_cells.GetLowerBound(1); y <= m_cells.GetUpperBound(1); ++y) {
                    EVRONIATripletsCell cell = m_cells[x, y];
                    if (cell != null) {
                        cell.retire(true);
                    }
                }
            }
        }
        m_isGame = false;
        m_cells = null;
        // Paired with the eventSign at the end of initField, so after clear no triplet events
        // reach this field.
        eventUnsign("/event/slot/model/triplet", onModelTriplet);
    }
    public void initField(VELDETOTripletsModel model) {
        clear();
        m_model = model;
        setStartPosition();
        // Indexed [x, y], width first, while the filling loops run row by row.
        m_cells = new EVRONIATripletsCell[m_model.width(), m_model.height()];
        // The template is active while cloning, so each copy is created active, and it is hidden
        // again afterwards.
        m_cell.gameObject.SetActive(true);
        for (int y = 0; y < m_model.height(); ++y) {
          for (int x = 0; x < m_model.width(); ++x) {
            var mc = m_model.getCell(x, y);
            createAndSetCell(mc, x, y);
          }
        }
        m_cell.gameObject.SetActive(false);
        m_isGame = true;
        eventSign("/event/slot/model/triplet", onModelTriplet);
    }
    public EVRONIATripletsCell createAndSetCell(VELDETOTripletsCell mc, int x, int y) {
        GameObject go = GameObject.Instantiate(m_cell.gameObject, m_cell.transform.position, 
            m_cell.transform.rotation, m_cell.transform.parent);
        RectTransform rt = go.GetComponent<RectTransform>();
        // Anchors move right by m_cellBetweenX per column and down by m_cellBetweenY per row; with
        // m_cellBetweenX 0.1, column 3 gets the template's anchorMin.x plus 0.3. A zero
        // anchoredPosition then puts the clone exactly on those anchors.
        rt.anchorMin = new Vector2(m_cell.rectTransform.anchorMin.x + m_cellBetweenX * x, 
                                   m_cell.rectTransform.anchorMin.y - m_cellBetweenY * y);
        rt.anchorMax = new Vector2(m_cell.rectTransform.anchorMax.x + m_cellBetweenX * x, 
                                   m_cell.rectTransform.anchorMax.y - m_cellBetweenY * y);
        rt.anchoredPosition = new Vector2(0, 0);

        EVRONIATripletsCell cell = go.GetComponent<EVRONIATripletsCell>();
        cell.setCell(mc);
        cell.gameObject.SetActive(true);
        cell.setPosition(x, y);
        m_cells[x, y] = cell;

        return cell;
    }
    /// <summary>
    /// Visits every grid slot, skipping empty ones and cells of the given color.
    /// </summary>
    public void deselectBesides(int color) {
        for (int y = m_cells.GetLowerBound(1); y <= m_cells.GetUpperBound(1); ++y) {
            for (int x = m_cells.GetLowerBound(0); x <= m_cells.GetUpperBound(0); ++x) {
                EVRONIATripletsCell cell = m_cells[x, y];
                if (cell != null && cell.color() != color) {
                    cell.deselect();
                }
            }
        }
    }
    /// <summary>
    /// The event data must be a List&lt;VELDETOTripletsCell&gt;; each model cell's x and y index
    /// back into m_cells, and the disappear animation starts at once.
    /// </summary>
    void onModelTriplet(LGEvent e) {
        List<VELDETOTripletsCell> cells = e.m_data as List<VELDETOTripletsCell>;
        for (int i = 0; i < cells.Count; ++i) {
            VELDETOTripletsCell mc = cells[i];
            
            EVRONIATripletsCell cell = m_cells[mc.x(), mc.y()];
            if (cell != null) {
                cell.disappear();
            }
        }
    }
    void Update() {
        if (m_isGame) {
          // The speed is in units per second because moveField scales it by Time.deltaTime; at 60
          // frames per second each frame moves about 1.83 units.
          moveField(110);
        }
    }
    protected void moveField(float delta) {
        RectTransform rt = (gameObject.transform as RectTransform);
        delta *= Time.deltaTime;
        rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - delta);
    }
    protected void setStartPosition() {
        RectTransform rt = (gameObject.transform as RectTransform);
        // If m_y0 is 0 and m_model.y() returns -1700, the field starts at y 1700 and then scrolls
        // down from there.
        rt.localPosition = new Vector3(rt.localPosition.x, (m_y0 - m_model.y()));
    }
    protected void setNullPosition() {
        RectTransform rt = (gameObject.transform as RectTransform);
        rt.localPosition = new Vector3(rt.localPosition.x, m_y0);
    }
}
}
