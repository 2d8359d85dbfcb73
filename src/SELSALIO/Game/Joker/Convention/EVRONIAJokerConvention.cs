/*
 * Settings screen for the Joker convention. On awake it fills the title and the two game-type
 * option labels with localized text. On create it builds a VELDETOJokerConvention from the
 * adapter's game handle and uses it as the model only if its defaults load. On start it selects
 * the option matching the model's game type. On change it parses the selected value back into that
 * field.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Joker.Convention
{
    public class EVRONIAJokerConvention : EVRONIAGameConvention
    {
        [SerializeField]
        protected Text m_gameTypeTitle;

        [SerializeField]
        protected EVRONIASelectableGroup m_gameTypeSelectable;

        protected override void onAwake()
        {
            base.onAwake();

            m_gameTypeTitle.text = localizable("joker.convention.gametype", "");
            // Option 0 is labelled full and option 1 mini.
            m_gameTypeSelectable.getSelectable(0).text = localizable("joker.convention.gametype_full", "");
            m_gameTypeSelectable.getSelectable(1).text = localizable("joker.convention.gametype_mini", "");
        }

        protected override void onCreate()
        {
            base.onCreate();

            VELDETOJokerConvention lm = new VELDETOJokerConvention(m_adapter.gameHandle());
            // If the defaults cannot be loaded, m_model keeps whatever the base class left, so
            // later casts to VELDETOJokerConvention may give null.
            if (lm.loadDefault() == false)
                return;
            m_model = lm;
        }

        protected override void onStart()
        {
            base.onStart();

            VELDETOJokerConvention lm = m_model as VELDETOJokerConvention;
            // With a null cast the selection is left as it is.
            if (lm != null)
                m_gameTypeSelectable.setSelected("" + lm.m_gameType);
        }

        public void onGametypeChange(bool b)
        {
            VELDETOJokerConvention lm = m_model as VELDETOJokerConvention;

            string selectedValue = m_gameTypeSelectable.selectedValue();
            // The selected string is parsed into the new game type. For example, "1" becomes 1.
            int value = LGCommon.stringToInt(selectedValue);
            lm.m_gameType = value;
        }
    }
}
