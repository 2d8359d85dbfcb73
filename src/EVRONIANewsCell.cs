/*
 * Displays one news item. setModel copies the item's name, content and time into three text fields
 * and stores this cell on the model, and a press forwards the model to whatever handler the owning
 * list assigned.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIANewsCell : EVRONIAObject {

    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_content;
    [SerializeField] protected Text m_time;

    protected VELDETONews m_model;
    public VELDETONews model() { return m_model; }

    public virtual void setModel(VELDETOObject model) {
        m_model = model as VELDETONews;
        m_name.text = m_model.m_name;
        m_content.text = m_model.m_content;
        m_time.text = m_model.m_time;
        m_model.m_cell = this;
    }

    public delegate void onCellPress(VELDETONews model);
    public onCellPress onCellPressDelegate;

    /// <summary>
    /// Only the content text is refreshed; name and time keep the values set by setModel.
    /// </summary>
    public void update() {
        m_content.text = m_model.m_content;
    }

    public void stop() {
        eventUnsignAll();
        eventUnscheduleAll();
    }

    public virtual void onPress() {
        if (onCellPressDelegate != null)
            onCellPressDelegate(m_model);
    }
}
