/*
 * Drives the board game settings screen. Labels and option texts are filled in onAwake, the
 * VELDETOShashkiConvention model is built from the adapter's game handle in onCreate, and the
 * model's values are pushed into the toggle groups and time dropdowns in onStart. After that, the
 * change handlers write each choice straight back into the model, so m_model must hold a
 * VELDETOShashkiConvention before any handler fires. The layout and limitation groups and the time
 * dropdowns are optional in the scene and are only touched when their guarding reference is
 * assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Shashki.Convention
{
    public class EVRONIAShashkiConvention : EVRONIAGameConvention
    {
        // Convention
        [SerializeField]protected Text             m_vyborCvetaTitle;
        /// <summary>
        /// Each Text title pairs with the selectable group declared after it; groups are filled by
        /// index in onAwake and read back by value string in the change handlers.
        /// </summary>
        [SerializeField]protected EVRONIASelectableGroup m_vyborCvetaSelectable;
        [SerializeField]protected Text             m_changeColorTitle;
        [SerializeField]protected EVRONIASelectableGroup m_changeColorSelectable;
        [SerializeField]protected Text             m_layoutTitle;
        [SerializeField]protected EVRONIASelectableGroup m_layoutSelectable;
        [SerializeField]protected Text             m_limitationTitle;
        [SerializeField]protected EVRONIASelectableGroup m_limitationSelectable;

        /// <summary>
        /// Labels show the chosen game and turn time as minutes:seconds, next to dropdowns whose
        /// option index picks the same entry in the model's parallel time lists.
        /// </summary>
        [SerializeField]protected Text             m_timeGameShashki;
        [SerializeField]protected Dropdown         m_timeGameDropdownShashki;
        [SerializeField]protected Text             m_timeTurnShashki;
        [SerializeField]protected Dropdown         m_timeTurnDropdownShashki;

        protected EVRONIAShashkiConvention() 
        {
        }

        override protected void onAwake()
        {
            base.onAwake();
            m_vyborCvetaTitle.text = localizable("shashki.convention.cvet");           //  VIEW
            m_vyborCvetaSelectable.getSelectable(0).text = localizable("shashki.convention.white");      //  VIEW
            m_vyborCvetaSelectable.getSelectable(1).text = localizable("shashki.convention.black");      //  VIEW

            m_changeColorTitle.text = localizable("shashki.convention.change_color");  //  VIEW
            m_changeColorSelectable.getSelectable(0).text = localizable("shashki.convention.change_color_on");   //  VIEW
            m_changeColorSelectable.getSelectable(1).text = localizable("shashki.convention.change_color_off");  //  VIEW
            // Only m_layoutTitle is checked, so the layout and limitation title and group
            // references must all be assigned or all be left empty.
            if (m_layoutTitle != null) // Прячем раскладку и запрет домика для 'шашки'
            {
                m_layoutTitle.text = localizable("shashki.convention.layout");           //  VIEW
                m_layoutSelectable.getSelectable(0).text = localizable("shashki.convention.layout_9");  //  VIEW
                m_layoutSelectable.getSelectable(1).text = localizable("shashki.convention.layout_12"); //  VIEW
                m_layoutSelectable.getSelectable(2).text = localizable("shashki.convention.layout_10"); //  VIEW

                m_limitationTitle.text = localizable("shashki.convention.limitation");     //  VIEW
                m_limitationSelectable.getSelectable(0).text = localizable("shashki.convention.limitation_off"); //  VIEW
                m_limitationSelectable.getSelectable(1).text = localizable("shashki.convention.limitation_on");  //  VIEW
            }
        }

        override protected void onCreate()
        {
            base.onCreate();
            // The model is named after the adapter's game handle, which decides its time presets
            // and filters; if loadDefault fails, the method returns early and m_model is left
            // unchanged.
            var m = new Shashki.Convention.VELDETOShashkiConvention(m_adapter.gameHandle());
            if (!m.loadDefault())
            {
                return;
            }
            m_model = m;
        }

        override protected void onStart()
        {
            base.onStart();
            // A model of any other type makes the cast yield null, and the method returns before
            // any control is set.
            var m = m_model as Shashki.Convention.VELDETOShashkiConvention;
            if (m == null)
            {
                return;
            }
            
            if (m_timeTurnDropdownShashki != null && m_timeGameDropdownShashki != null)
            {
                // Minutes are unpadded here while seconds get two digits, e.g. 600 seconds shows
                // "10:00" and 180 shows "3:00"; onTimeChangeShashki pads both parts.
                m_timeGameShashki.text = (m_model.m_timeGame / 60).ToString() + ":" + (m_model.m_timeGame % 60).ToString("00");
                m_timeTurnShashki.text = (m_model.m_timeTurn / 60).ToString() + ":" + (m_model.m_timeTurn % 60).ToString("00");

                m_timeTitle.text = localizable("game.game_convention_time");

                m_timeGameDropdownShashki.ClearOptions();
                // The dropdown options must line up entry for entry with the model's time lists,
                // because the selected index is the position of the current game time in
                // m_timeGameList.
                m_timeGameDropdownShashki.AddOptions(m_timesList);
                m_timeGameDropdownShashki.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);

                m_timeTurnDropdownShashki.ClearOptions();
                m_timeTurnDropdownShashki.AddOptions(m_timesList);
                m_timeTurnDropdownShashki.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);
            }

            // Toggle values are "1" or "2": color uses the model's number as is, and swap maps
            // true to "1" and false to "2", matching onChangeColorChange, which treats only "1" as
            // on.
            m_vyborCvetaSelectable.setSelected(m.m_color.ToString());               // VIEW
            m_changeColorSelectable.setSelected(m.m_colorChange ? "1" : "2");       // VIEW
            // These lines run only when the dropdowns are assigned.
            if (m_timeTurnDropdownShashki != null && m_timeGameDropdownShashki != null)
            {
                m_timeGameDropdownShashki.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);        // VIEW
                m_timeTurnDropdownShashki.value = m_model.m_timeGameList.IndexOf(m_model.m_timeGame);        // VIEW
            }

            if (m_layoutTitle != null)
            {
                m_layoutSelectable.setSelected(m.m_layout.ToString());              // VIEW
                m_limitationSelectable.setSelected(m.m_limitation.ToString());      // VIEW
            }
        }

        public void onTimeChangeShashki(int num)
        {
            // num is a dropdown index applied to both parallel lists, so it must be valid in each;
            // with the "shashki" presets, num 1 gives turn 5 and game 600, shown as "00:05" and
            // "10:00".
            m_model.m_timeTurn = m_model.m_timeTurnList[num];
            m_model.m_timeGame = m_model.m_timeGameList[num];
            
            m_timeTurnShashki.text = (m_model.m_timeTurn / 60).ToString("00") + ":" + (m_model.m_timeTurn % 60).ToString("00"); ;     // VIEW
            m_timeGameShashki.text = (m_model.m_timeGame / 60).ToString("00") + ":" + (m_model.m_timeGame % 60).ToString("00"); ;     // VIEW
        }

        /// <summary>
        /// The flag argument is ignored; the value is re-read from the group's current selection,
        /// parsed with LGCommon.stringToInt and written to the model.
        /// </summary>
        public void onVyborCvetaChange(Boolean b)
        {
            (m_model as VELDETOShashkiConvention).m_color = LGCommon.stringToInt(m_vyborCvetaSelectable.selectedValue());
        }

        /// <summary>
        /// Only a selected value of "1" turns side swapping on; any other value turns it off.
        /// </summary>
        public void onChangeColorChange(Boolean b)
        {
            (m_model as VELDETOShashkiConvention).m_colorChange = (LGCommon.stringToInt(m_changeColorSelectable.selectedValue()) == 1);
        }

        /// <summary>
        /// Layout and limitation take the parsed selection number as is, with no range check here.
        /// </summary>
        public void onLayoutChange(Boolean b)
        {
            (m_model as VELDETOShashkiConvention).m_layout = LGCommon.stringToInt(m_layoutSelectable.selectedValue());
        }

        public void onLimitationChange(Boolean b)
        {
            (m_model as VELDETOShashkiConvention).m_limitation = LGCommon.stringToInt(m_limitationSelectable.selectedValue());
        }
    }
}
