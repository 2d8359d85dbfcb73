/*
 * Unity view for the Devatka convention settings, linking a deck-size selectable group to a
 * VELDETODevatkaConvention model. On create it builds the model from the adapter's game handle and
 * adopts it only if loadDefault succeeds. On start it selects the option whose value matches the
 * model's deck code. onMaxscoreChange parses the selected value as an int and writes it back into
 * m_deck.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Game.Common.Convention;
using SELSALIO.Common;

namespace SELSALIO.Game.Devatka.Convention {
    public class EVRONIADevatkaConvention : EVRONIAGameConvention {
        [SerializeField] protected Text m_deckTitle;
        [SerializeField] protected EVRONIASelectableGroup m_deckSelectable;

        protected override void onAwake() {
            base.onAwake();
            this.m_deckTitle.text = this.localizable("devatka.convention.deck", "");
            // Labels go by position: index 1 gets the 36-card text, index 0 the 40-card text and
            // index 2 the 52-card text.
            this.m_deckSelectable.getSelectable(1).text = this.localizable("devatka.convention.deck_36", "");
            this.m_deckSelectable.getSelectable(0).text = this.localizable("devatka.convention.deck_40", "");
            this.m_deckSelectable.getSelectable(2).text = this.localizable("devatka.convention.deck_52", "");
        }

        protected override void onCreate() {
            base.onCreate();
            VELDETODevatkaConvention c = new VELDETODevatkaConvention(m_adapter.gameHandle());
            // If the defaults fail to load, m_model keeps its earlier value, and onStart's cast
            // then decides whether anything gets selected.
            if (!c.loadDefault())
                return;
            m_model = c;
        }

        protected override void onStart() {
            base.onStart();
            VELDETODevatkaConvention c = m_model as VELDETODevatkaConvention;
            if (c == null)
                return;
            m_deckSelectable.setSelected(c.m_deck.ToString());
        }

        public void onMaxscoreChange(bool b) {
            VELDETODevatkaConvention c = m_model as VELDETODevatkaConvention;
            c.m_deck = LGCommon.stringToInt(m_deckSelectable.selectedValue());
        }
    }
}
