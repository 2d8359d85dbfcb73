/*
 * Drives the "double" choice on the Yahtzee rule-settings screen. onAwake fills the title and the
 * two choices with localized text, and onCreate builds a model from the game handle. onStart
 * copies the model's m_double into the selection group, and onDoubleChange writes the user's pick
 * back into that same model.
 */
using SELSALIO;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Yahtzee.Convention
{
    public class EVRONIAYahtzeeConvention : EVRONIAGameConvention
    {
        [UnityEngine.SerializeField] protected Text m_doubleTitle = null;
        [UnityEngine.SerializeField] protected EVRONIASelectableGroup m_double = null;

        protected override void onAwake()
        {
            base.onAwake();
            m_doubleTitle.text = localizable("yahtzee.convention.double");
            m_double.getSelectable(0).text = localizable("yahtzee.convention.double_yes");
            m_double.getSelectable(1).text = localizable("yahtzee.convention.double_no");
        }
        protected override void onCreate()
        {
            base.onCreate();
            VELDETOYahtzeeConvention model = new VELDETOYahtzeeConvention(m_adapter.gameHandle());
            // If defaults fail to load, m_model is not set, and onStart then leaves the choice as
            // it is.
            if (!model.loadDefault())
            {
                return;
            }
            m_model = model;
        }
        protected override void onStart()
        {
            base.onStart();
            VELDETOYahtzeeConvention convention = m_model as VELDETOYahtzeeConvention;
            if (convention == null)
            {
                return;
            }
            // Index 0 holds the "yes" text and index 1 the "no" text set in onAwake, so true
            // selects 0 and false selects 1.
            m_double.setSelected(convention.m_double ? 0 : 1);
        }

        /// <summary>
        /// The bool argument is not used; the value comes from the group's selected index, so index
        /// 0 gives true and any other index gives false.
        /// </summary>
        public void onDoubleChange(bool b)
        {
            (m_model as VELDETOYahtzeeConvention).m_double = m_double.selectedIndex() == 0;
        }
        
    }
}
