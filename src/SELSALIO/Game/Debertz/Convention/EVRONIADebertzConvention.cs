/*
 * Unity settings panel for a Debertz convention. On awake it fills six two-choice option groups
 * and their titles with localized text. On create it makes a loaded default Debertz convention the
 * model, and on start it copies that model's values into the groups. Each change handler writes
 * its group's selection back into the model. Index 0 means yes (or 301 for the score group), and
 * index 1 means no (or any other score).
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Game.Debertz.Context;

namespace SELSALIO.Game.Debertz.Convention
{
    public class EVRONIADebertzConvention : SELSALIO.Game.Common.Convention.EVRONIAGameConvention
    {
        [SerializeField] protected Text m_kharkovTitle;
        [SerializeField] protected EVRONIASelectableGroup m_kharkov;
        [SerializeField] protected Text m_scoreTitle;
        [SerializeField] protected EVRONIASelectableGroup m_score;
        [SerializeField] protected Text m_greedyTitle;
        [SerializeField] protected EVRONIASelectableGroup m_greedy;
        [SerializeField] protected Text m_multihangTitle;
        [SerializeField] protected EVRONIASelectableGroup m_multihang;
        [SerializeField] protected Text m_responsibilityTitle;
        [SerializeField] protected EVRONIASelectableGroup m_responsibility;
        [SerializeField] protected Text m_replaceTitle;
        [SerializeField] protected EVRONIASelectableGroup m_replace;

        protected EVRONIADebertzConvention()
        {
        }

        protected override void onAwake()
        {
            base.onAwake();
            m_kharkovTitle.text = localizable("debertz.convention.kharkov", "");
            m_kharkov.getSelectable(0).text = localizable("debertz.convention.kharkov_yes", "");
            m_kharkov.getSelectable(1).text = localizable("debertz.convention.kharkov_no", "");

            m_scoreTitle.text = localizable("debertz.convention.upto", "");
            m_score.getSelectable(0).text = localizable("debertz.convention.upto_301", "");
            m_score.getSelectable(1).text = localizable("debertz.convention.upto_501", "");

            m_multihangTitle.text = localizable("debertz.convention.multi_hang", "");
            m_multihang.getSelectable(0).text = localizable("debertz.convention.multi_hang_yes", "");
            m_multihang.getSelectable(1).text = localizable("debertz.convention.multi_hang_no", "");

            m_responsibilityTitle.text = localizable("debertz.convention.responsibility", "");
            m_responsibility.getSelectable(0).text = localizable("debertz.convention.responsibility_yes", "");
            m_responsibility.getSelectable(1).text = localizable("debertz.convention.responsibility_no", "");

            m_replaceTitle.text = localizable("debertz.convention.replace", "");
            m_replace.getSelectable(0).text = localizable("debertz.convention.replace_yes", "");
            m_replace.getSelectable(1).text = localizable("debertz.convention.replace_no", "");

            m_greedyTitle.text = localizable("debertz.convention.greedy", "");
            m_greedy.getSelectable(0).text = localizable("debertz.convention.greedy_yes", "");
            m_greedy.getSelectable(1).text = localizable("debertz.convention.greedy_no", "");
        }

        protected override void onCreate()
        {
            base.onCreate();

            VELDETODebertzConvention m = new VELDETODebertzConvention(m_adapter.gameHandle());
            // On a failed default load m_model stays as the base left it, and onStart then leaves
            // the choices as they are.
            if (!m.loadDefault())
                return;
            m_model = m;
        }

        protected override void onStart()
        {
            base.onStart();
            VELDETODebertzConvention m = m_model as VELDETODebertzConvention;
            if (m == null)
                return;
            // Any score other than 301 selects the second choice, so a 501 model and an unexpected
            // value look the same in the panel.
            m_score.setSelected(m.m_score == 301 ? 0 : 1);
            m_kharkov.setSelected(m.m_kharkov ? 0 : 1);
            m_greedy.setSelected(m.m_greedy ? 0 : 1);
            m_multihang.setSelected(m.m_multihang ? 0 : 1);
            m_responsibility.setSelected(m.m_responsibility ? 0 : 1);
            m_replace.setSelected(m.m_replace ? 0 : 1);
        }

#pragma warning disable IDE0060
        /// <summary>
        /// The bool argument is unused; each handler reads the group's current selection instead.
        /// The handlers cast m_model without a check, so they need onCreate to have installed a
        /// Debertz convention.
        /// </summary>
        public void onKharkovChange(bool b)
        {
            (m_model as VELDETODebertzConvention).m_kharkov = m_kharkov.selectedIndex() == 0;
        }

        /// <summary>
        /// Unlike the flag handlers, the score comes from the selected entry's value parsed as an
        /// integer, not from its index.
        /// </summary>
        public void onScoreChange(bool b)
        {
            (m_model as VELDETODebertzConvention).m_score = LGCommon.stringToInt(m_score.selectedValue());
        }

        public void onGreedyChange(bool b)
        {
            (m_model as VELDETODebertzConvention).m_greedy = m_greedy.selectedIndex() == 0;
        }

        public void onMultihangChange(bool b)
        {
            (m_model as VELDETODebertzConvention).m_multihang = m_multihang.selectedIndex() == 0;
        }

        public void onResponsibilityChange(bool b)
        {
            (m_model as VELDETODebertzConvention).m_responsibility = m_responsibility.selectedIndex() == 0;
        }

        public void onReplaceChange(bool b)
        {
            (m_model as VELDETODebertzConvention).m_replace = m_replace.selectedIndex() == 0;
        }
#pragma warning restore IDE0060
    }
}
