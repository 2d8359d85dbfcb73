/*
 * Shows a timed progress offer with the title, how many days remain, and a step strip driven by
 * m_current and m_total. onDesc opens a modal with the offer's description.
 */
using SELSALIO;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;

public class EVRONIABankProgressCell : EVRONIABankCell
{
    [SerializeField] protected Text m_name;
    [SerializeField] protected Text m_amount;

    [SerializeField] protected List<Image> m_progressBacks;
    [SerializeField] protected List<Text> m_progressTexts;
    [SerializeField] protected List<Image> m_progressSteps;
    [SerializeField] protected Image m_icon;

    public override void setModel(SELSALIO.Common.VELDETOObject model)
    {
        base.setModel(model);

        m_name.text = m_model.m_title;

        // Counts whole days plus one: a lifetime of 0 or 86399 gives 1, 86400 gives 2 and 172800
        // gives 3.
        int PointsDelivaryDays = m_model.m_lifetime / 86400 + 1;

        // One day uses its own key without a number. Counts of 2 to 4 and 22 to 24 use the second
        // key after the number, and every other count uses the third.
        m_amount.text = localizable("bank.bankActionLeft") + ((PointsDelivaryDays == 1) ? localizable("bank.bankActionLeft1") : (PointsDelivaryDays == 2 || PointsDelivaryDays == 3 || PointsDelivaryDays == 4 || PointsDelivaryDays == 22 || PointsDelivaryDays == 23 || PointsDelivaryDays == 24) ? PointsDelivaryDays.ToString() + localizable("bank.bankActionLeft2") : PointsDelivaryDays.ToString() + localizable("bank.bankActionLeft3"));

        // Each list needs at least m_total entries; labels use 1-based keys into m_steps.
        for (int i = 0; i < m_model.m_total; ++i)
        {
            m_progressBacks[i].enabled = i >= m_model.m_current;
            m_progressSteps[i].enabled = i < m_model.m_current;
            m_progressTexts[i].text = m_model.m_steps.ContainsKey(i + 1) ? m_model.m_steps[i + 1] : "";
        }
    }

    public void onDesc()
    {
        EVRONIAModalYesNo modal = (EVRONIAModalYesNo)LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo));
        // The modal frame is resized to 900 by 900 before the title, two "OK" labels and the
        // description are set.
        modal.frame.sizeDelta = new Vector2(900, 900);
        modal.setLabes(
            m_model.m_title,
            "OK",
            "OK",
            m_model.m_description
        );
    }
}
