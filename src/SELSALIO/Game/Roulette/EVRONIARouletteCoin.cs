/*
 * Backs one chip button of the roulette chip selector. onCreate binds it to the model, caches its
 * Toggle and writes its face value. When the toggle is on, one public callback makes this chip the
 * model's current coin and the other sets the model's position-delete flag. Either one then asks
 * the optional toggle group to select this toggle.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Game.Roulette.Content;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARouletteCoin : EVRONIAObject
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        public Text m_txt;
        /// <summary>
        /// Indexes the description's coins; EVRONIARoulette switches on the coin whose m_id is 3 at
        /// entry.
        /// </summary>
        public int m_id;
        /// <summary>
        /// Optional; when set, a selection made here is also passed to the group's selectToggle.
        /// </summary>
        public LGGameToggleGroup m_group = null;

        protected Toggle m_selfToggle = null;
        protected VELDETORoulette m_model = null;
        protected VELDETORouletteDescription m_desc = null;

        // =================================================================================================================
        // =================================================================================================================
        // ================    Methods          ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        // =================================================================================================================
        // =================================================================================================================
        // ================    EVRONIADialog methods    ========================================================================
        // =================================================================================================================

        // =================================================================================================================

        protected sealed override void onCreate()
        {
            base.onCreate();

            // The context must be an VELDETORoulette, or the next line throws.
            m_model = m_context as VELDETORoulette;
            m_desc = m_model.m_desc;

            m_selfToggle = GetComponent<Toggle>();

            if (m_txt != null)
            {
                // The face value is the convention bet times the coin price, divided by 100 in
                // integer arithmetic. A bet of 10 with price 250 shows 25, while a bet of 3 with
                // price 50 gives 150/100 = 1, dropping the remainder.
                int convention = m_model.m_convention.m_bet;
                int coin = m_desc.coin(m_id).m_price;
                m_txt.text = LGCommon.moneyFormattedPokerShort((convention * coin) / 100);
            }
        }

        // =================================================================================================================

        // =================================================================================================================
        // =================================================================================================================
        // ================    Event handlers   ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        public void onChangeCoin()
        {
            if (m_model == null)
            {
                return;
            }

            // Only the switch-on edge acts; turning the toggle off changes nothing in the model.
            if (m_selfToggle.isOn)
            {
                Debug.LogWarning($"onChangeCoin id={m_id.ToString()}");
                m_model.coinIdSet(m_id);

                if (m_group)
                {
                    m_group.selectToggle(m_selfToggle);
                }
            }
        }


        /// <summary>
        /// Like onChangeCoin, callbacks are ignored until onCreate has set the model.
        /// </summary>
        public void onSelectClear()
        {
            if (m_model == null)
            {
                return;
            }

            if (m_selfToggle.isOn)
            {
                Debug.LogWarning($"onSelectClear  id={m_id.ToString()}");

                // Only the flag is set; the model's coin id keeps whatever value it last had.
                m_model.m_isDelPosition = true;

                if (m_group)
                {
                    m_group.selectToggle(m_selfToggle);
                }
            }
        }
    }
}
