/*
 * Carries one matched combination: its id, position id, the 1-based window cells it covers, bet,
 * win, free spins, bonus flag, win rounds and multiplier. It also holds a booster id and count
 * that callers set later. The cells list passed in is stored as the same reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Slot.Slots 
{
    public class VELDETOSlotSpinResultComb
    {
        private int m_id;
        private int m_position;

        private int m_freespin;
        private bool m_isBonus;

        private List<int> m_cells;

        private int m_bet;
        private int m_win;
        private int m_winRound;
        private int m_mult;
        private int m_boosterId;
        private int m_boosterCount;

        /// <summary>
        /// The optional parameters default to 0 or false, so combinationCalculation's call leaves
        /// mult at 0, while parseData's call passes every field.
        /// </summary>
        public VELDETOSlotSpinResultComb(int id, int position, List<int> cells, int bet, int win, int freespin = 0, bool bonus = false, int winRound = 0,int mult = 0) {
            m_id = id;
            m_position = position;
            m_isBonus = bonus;

            m_cells = cells;

            m_bet = bet;
            m_win = win;

            m_freespin = freespin;
            m_winRound = winRound;
            m_mult = mult;

            // Both booster fields start at 0; VELDETOSlotSpinResult.boosterCalc sets the id only
            // when the model's coin count allows it.
            m_boosterId = 0;
            m_boosterCount = 0;
        }

        //---------------------------------------------------

        public int id() {
            return m_id;
        }

        public int position() {
            return m_position;
        }

        public int cellCount() {
            return m_cells.Count;
        }
        public int cell(int i) {
            return m_cells[i];
        }
        public List<int> cells() { 
            return m_cells;
        }

        public bool isCell(int coord) {
            // A linear search over the covered cells.
            return m_cells.Contains(coord);
        }

        //---------------------------------------------------
        public int bet() {
            return m_bet;
        }

        public int win() {
            return m_win;
        }

        public int winRound() {
            return m_winRound;
        }

        public int mult() {
            return m_mult;
        }
        //---------------------------------------------------

        public bool isBonus() { 
            return m_isBonus; 
        }

        public int freespin() {
            return m_freespin;
        }

        public void boosterIdSet(int id) {
            m_boosterId = id;
        }
        public void boosterCountSet(int count) {
            m_boosterCount = count;
        }

        public int boosters() {
            return m_boosterCount;
        }
        public int boosterId() {
            return m_boosterId;
        }

        //---------------------------------------------------

        public string toString() {
            // Named toString, so it does not override object.ToString and string conversion won't
            // use it.
            return "result combination id:" + m_id.ToString() + " isBonus:"+m_isBonus.ToString();
        }
    }
}
