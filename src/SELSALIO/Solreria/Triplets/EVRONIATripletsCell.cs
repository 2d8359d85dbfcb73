/*
 * View for one cell of the triplets board. It mirrors a model cell's color into Animator integer
 * parameters and shows a cursor while the cell is selected. Selecting marks the model cell, asks
 * the owning field to deselect cells of other colors and sends a count-recalculation event.
 * Removal has two stages: disappear starts the animation and hides the cursor a little later, and
 * destroy calls an optional callback and then destroys the GameObject. The field calls setCell and
 * setPosition right after instantiating the cell.
 */
using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Triplets {
public class EVRONIATripletsCell : EVRONIAObject {
    public GameObject m_cursor;
    public EVRONIAObject  m_obj;
    public EVRONIATripletsField m_field;
    public Animator   m_animator;

    Action<MonoBehaviour> onDestroy;
    VELDETOTripletsCell m_cell;
    int             m_posX;
    int             m_posY;
    void Awake() {
        m_cursor.SetActive(false);
    }
    /// <summary>
    /// Cells with color 0 are left in their default animator state; the others get their color
    /// state here as well as in setCell.
    /// </summary>
    void Start() {
        if (m_cell != null && m_cell.color() > 0) {
            normal();
        }
    }
    /// <summary>
    /// normal() runs only when an animator is assigned, since it writes animator parameters.
    /// </summary>
    public void setCell(VELDETOTripletsCell cell) {
        m_cell = cell;
        if (m_animator != null) {
            normal();
        }
    }
    public void setPosition(int x, int y) {
        m_posX = x; m_posY = y;
    }
    public int posX() { return m_posX; }
    public int posY() { return m_posY; }
    public int color() { return m_cell.color(); }
    /// <summary>
    /// Clears the select parameter before writing color, so only the color state drives the
    /// animator; needs both m_animator and m_cell set.
    /// </summary>
    public void normal() {
        resetSelect();
        m_animator.SetInteger("color", m_cell.color());
        m_cursor.SetActive(false);
    }
    /// <summary>
    /// Cells of color 0 cannot be selected; the color parameter is zeroed first so the select
    /// parameter alone chooses the state.
    /// </summary>
    public void select() {
        if (color() == 0) return;
        resetColor();
        m_animator.SetInteger("select", m_cell.color());
        m_cursor.SetActive(true);
        m_cell.setSelect(true);
        // deselectBesides leaves cells of the same color alone, so several cells of one color can
        // stay selected together while any other selection is cleared.
        m_field.deselectBesides(m_cell.color());
        eventSend("/event/slot/triplets/calc/count");
    }
    public void deselect() {
        resetColor();
        resetSelect();
        m_cursor.SetActive(false);
        m_cell.setSelect(false);
        m_animator.SetInteger("color", m_cell.color());
    }
    /// <summary>
    /// A positive delay re-enters through Invoke by name, which later runs the parameterless
    /// overload; zero or a negative delay runs it at once.
    /// </summary>
    public void disappear(float delay) {
        if (0 < delay) {
          Invoke("disappear", delay);
          return;
        }
        disappear();
    }
    /// <summary>
    /// Without an animator nothing happens; the cursor is hidden 0.65 s after the disappear state
    /// starts, so it stays visible during the start of the animation.
    /// </summary>
    public void disappear() {
        if (m_animator == null) return;
        resetColorAndSelect();
        m_animator.SetInteger("disappear", m_cell.color());
        Invoke("cursorHide", 0.65f);
    }
    public void cursorHide() {
      m_cursor.SetActive(false);
    }
    
    /// <summary>
    /// Invoke uses the method name, so it must stay in step with destroy().
    /// </summary>
    public void destroyWithDelay(float delay) {
        Invoke("destroy", delay);
    }
    public void destroy() {
        if (onDestroy != null) {
            onDestroy(this);
        }
        GameObject.Destroy(gameObject);
    }
    public void click() { select(); }
    public void scale(float x, float y, float duration = 0f, float delay = 0f, EVRONIATweenBase.Method method = EVRONIATweenBase.Method.EaseInOut) {
        m_obj.scaleTo(x, y, duration, delay, method);
    }
    public void move(float x, float y, float duration = 0f, float delay = 0f, EVRONIATweenBase.Method method = EVRONIATweenBase.Method.EaseInOut) {
        m_obj.moveTo(x, y, duration, delay, method);
    }
    /// <summary>
    /// Each reset writes 0 only when the parameter is not already 0.
    /// </summary>
    protected void resetGlow() {
        if (m_animator.GetInteger("glow") != 0) {
            m_animator.SetInteger("glow", 0);
        }
    }
    protected void resetSelect() {
        if (m_animator.GetInteger("select") != 0) {
            m_animator.SetInteger("select", 0);
        }
    }
    protected void resetColor() {
        if (m_animator.GetInteger("color") != 0) {
            m_animator.SetInteger("color", 0);
        }
    }
    protected void resetColorAndSelect() {
        resetColor();
        resetSelect();
    }
    public string toString() {
        return "cell x:" + m_posX.ToString() + " y:" + m_posY.ToString() + " color:" + m_cell.color().ToString();
    }
    public EVRONIATripletsCell() { }
}
}
