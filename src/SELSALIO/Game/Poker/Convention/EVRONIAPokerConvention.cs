/*
 * Runs the poker table-creation screen and keeps it in step with a VELDETOPokerConvention model.
 * onCreate builds the model and loads its defaults. onStart then fills the labels, preselects the
 * bet type and seat count, and builds the blind dropdown from the model's bet list. If loading
 * failed, m_model stays unset and onStart returns early. After that, UI callbacks write the user's
 * choices back into the model, and the create button is enabled only while the session balance
 * covers the bet.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Common;

namespace SELSALIO.Game.Poker.Convention {
    public class EVRONIAPokerConvention : EVRONIAGameConvention {

        protected override void onCreate() {
            base.onCreate();

            // The adapter's game handle is passed as the convention name.
            VELDETOPokerConvention model = new VELDETOPokerConvention(m_adapter.gameHandle());
            // If defaults fail to load, m_model stays unset and onStart leaves the screen unfilled.
            if(!model.loadDefault()) {
                return;
            }
            m_model = model;
        }

        protected override void onStart() {
            base.onStart();
            // The cast gives null when onCreate stopped early, so the screen is then left
            // unfilled.
            VELDETOPokerConvention model = m_model as VELDETOPokerConvention;
            if(model == null) {
                return;
            }

            m_typeBetTitle.text = localizable("poker.poker_type");
            m_betTitle.text = localizable("poker.poker_blind");

            m_buyin.text = m_model.m_bet.ToString();

            // "3" matches the no-limit bet type value; "6" matches the model's default seat count.
            m_typeBetSelectable.setSelected("3");
            m_placeCountSelectable.setSelected("6");

            m_buyin.text = LGCommon.moneyFormatted2(model.m_bet);

            List<string> list = new List<string>();
            int val = 0;
            for(int i = 0; i < m_betsList.Count; i++) {
                // The label is the small blind, using integer division; with a chip count of 50,
                // the entry 10000 gives 10000/50/100 = 2, shown as "2/4".
                val = m_model.m_betsList[i] / m_model.m_chipCount / 100;
                list.Add(val.ToString() + "/" + (val * 2).ToString());
            }

            m_betDropdown.ClearOptions();
            m_betDropdown.AddOptions(list);
            m_betDropdown.value = m_model.m_betsList.IndexOf(m_model.m_bet);
            m_betDropdown.RefreshShownValue();

            if(m_timeTitle != null) {
                m_timeTitle.text = localizable("poker.poker_conv_time");
            }
        }

        //Zmiana stawek
        public void onBetChangePoker(int num) {
            // Divides the selected list entry by the chip count to get a chip price; with a count
            // of 50, 25000 gives 500, and setBets multiplies it back to a bet of 25000.
            int val = m_model.m_betsList[num] / m_model.m_chipCount;
            var m = (m_model as VELDETOPokerConvention);
            m.setBets(val);

            m_buyin.text = LGCommon.moneyFormatted2(m.m_bet);

            // The table can only be created when the bet is no more than the player's session
            // balance.
            m_createButton.interactable = (m_model.m_bet <= LGApplication.app().session().balance());
        }

        // ------------- TYPE BET  -------------
        public void onTypeBetChange(bool b) {
            (m_model as VELDETOPokerConvention).m_typeBet = LGCommon.stringToInt(m_typeBetSelectable.selectedValue());
        }


        /// <summary>
        /// Label and selectable group for the bet type; onTypeBetChange reads the group's selected
        /// value as an integer.
        /// </summary>
        [SerializeField]
        protected Text m_typeBetTitle = null;
        [SerializeField]
        protected EVRONIASelectableGroup m_typeBetSelectable = null;

        /// <summary>
        /// Shows the buy-in, which is the model's bet formatted as money.
        /// </summary>
        [SerializeField]
        protected Text m_buyin = null;
    }
}
