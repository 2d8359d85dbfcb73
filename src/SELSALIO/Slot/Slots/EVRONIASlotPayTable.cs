/*
 * Fills a slot pay table's text fields once, when the object is created, from the slot model
 * passed in as context. Fixed labels come from localization keys; several are first looked up
 * under the game's handle, with the text of a generic key passed as the second argument. The
 * free-game count is written into the scatter text. Match3 bonus settings become a column of
 * symbol counts and a column of moves. Each symbol's payouts fill the count and pay fields at the
 * array index equal to the symbol's key.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotPayTable : EVRONIAObject
    {
        protected VELDETOSlotModel m_model;
        /// <summary>
        /// Number of free games shown in the scatter text: 10, or 15 when the model's handle is
        /// "slots_mroute".
        /// </summary>
        protected int m_freegame = 10;
        [SerializeField] protected UnityEngine.UI.Text[] m_txtCounts;
        [SerializeField] protected UnityEngine.UI.Text[] m_txtPays;
        [SerializeField] protected UnityEngine.UI.Text m_txtWild;
        [SerializeField] protected UnityEngine.UI.Text m_txtWild1;
        [SerializeField] protected UnityEngine.UI.Text m_txtWildShort;
        [SerializeField] protected UnityEngine.UI.Text m_txtScatter;
        [SerializeField] protected UnityEngine.UI.Text m_txtBonus;
        [SerializeField] protected UnityEngine.UI.Text m_txtBonus1;
        [SerializeField] protected UnityEngine.UI.Text m_txtBonus2;
        [SerializeField] protected UnityEngine.UI.Text m_txtBonusMoves;
        [SerializeField] protected UnityEngine.UI.Text m_txtBonusCount;
        [SerializeField] protected UnityEngine.UI.Text m_txtPaytableBottom;
        [SerializeField] protected UnityEngine.UI.Text m_txtBonusLine;
        [SerializeField] protected UnityEngine.UI.Text m_txtScatterFreegame;
        [SerializeField] protected UnityEngine.UI.Text m_txtDoublewin;
        [SerializeField] protected UnityEngine.UI.Text m_txtDoublewin1;

        protected Dictionary<int, VELDETOSlotSymbol> m_symbols;

        //////////////////////////////////////////////////////////////////////
        protected override void onCreate()
        {
            base.onCreate();
            Debug.LogWarning("onCreatePAYTABLE");
            
            // The context has to be a VELDETOSlotModel; any other type makes the cast yield null,
            // and the next line then throws.
            m_model = m_context as VELDETOSlotModel;
            m_symbols = m_model.symbols();
            m_model.handle();



            if (m_model.handle() == "slots_mroute")    m_freegame = 15;

            if (m_txtWild != null)
            {
                // The game-specific key is looked up first, with the text of the generic key given
                // as the second argument.
                m_txtWild.text = localizable("slots."+m_model.handle()+".wild", localizable("slots.wild"));
            }
           
            if (m_txtWild1 != null)
            {
                m_txtWild1.text = localizable("slots." + m_model.handle() + ".wild");
            }

            if (m_txtWildShort != null)
            {
                m_txtWildShort.text = localizable("slots.wild_short");
            }
            
            if (m_txtScatter != null)
            {
                m_txtScatter.text = localizable("slots.scatter");
            }
            
            if (m_txtBonus != null)
            {
                m_txtBonus.text = localizable("slots."+m_model.handle()+".bonus", localizable("slots.bonus"));
            }

            if (m_txtBonusLine != null)
            {
                m_txtBonusLine.text = localizable("slots.bonus_line");
            }

            if (m_txtScatterFreegame != null)
            {
                string str = localizable("slots."+m_model.handle()+".scatter_freegame", localizable("slots.scatter_freegame"));
                // The #freegame# marker is replaced by m_freegame, formatted through
                // VELDETOSlotUtil.points.
                str = str.Replace("#freegame#", VELDETOSlotUtil.points(m_freegame, true));
                m_txtScatterFreegame.text = str;
            }
            
            if (m_txtDoublewin != null)
            {
                m_txtDoublewin.text = localizable("slots.doublewin");
            }
            
            if (m_txtDoublewin1 != null)
            {
                m_txtDoublewin1.text = localizable("slots.doublewin1");
            }

            if (m_txtPaytableBottom != null)
            {
                m_txtPaytableBottom.text = localizable("slots." + m_model.handle() + ".paytable_bottom", localizable("slots.paytable_bottom"));
            }
            

            if (m_txtBonus1 != null)
            {
                m_txtBonus1.text = localizable("slots." + m_model.handle() + ".bonus1");
            }
            
            if (m_txtBonus2 != null)
            {
                m_txtBonus2.text = localizable("slots." + m_model.handle() + ".bonus2");
            }
            

            // Both fields are needed. Only match3 bonus params add rows, and each one needs at
            // least one combination id, since only the first is read.
            if (m_txtBonusMoves != null && m_txtBonusCount != null)
            {
                m_txtBonusMoves.text = "";
                m_txtBonusCount.text = "";
                string comb = "";
                string moves = "";
                foreach (VELDETOSlotBonusParam param in m_model.bonusParams())
                {
                    if (param.id() == VELDETOSlotModel.BONUS_TYPE_MATCH3)
                    {
                        int combId = param.combs()[0];
                        VELDETOSlotCombination c = m_model.comb(combId);
                        if (c != null)
                        {
                            // For example, a first combination of 3 symbols with 5 steps adds "3-"
                            // to the count column, and "5" plus the localized moves word to the
                            // moves column, one row each.
                            int count = c.symbolCount();
                            int steps = param.steps();
                            comb += count.ToString() + "-\n";
                            moves += steps.ToString() + " " + localizable("slots.bonus_moves") + "\n";
                        }   
                    }
                }

                m_txtBonusMoves.text = moves;
                m_txtBonusCount.text = comb;
            }
            
            // The symbol key is used as the index into both text arrays; a key beyond an array's
            // length gets no text in that column.
            var keys = m_symbols.Keys;
            foreach (int key in keys)
            {
                VELDETOSlotSymbol s = m_symbols[key];

                UnityEngine.UI.Text textCount = null;
                UnityEngine.UI.Text textPay = null;
                
                if (m_txtCounts.Length > key)
                {
                    textCount = m_txtCounts[key];
                }

                if (m_txtPays.Length > key)
                {
                    textPay = m_txtPays[key];
                }
                
                // A field is emptied even when the symbol's other field is missing, so no stale
                // text remains.
                if (textCount != null)
                {
                    textCount.text = "";
                }
                
                if (textPay != null)
                {
                    textPay.text = "";
                }
                
                if (textCount == null || textPay == null)  continue;
                
                string count = "";
                string pay = "";
                // Pays are listed from the highest symbol count down to 1, skipping counts that
                // pay 0. For example, pays of 100, 20, 5 and 0 for counts 5, 4, 3 and 2 give the
                // counts "5-", "4-", "3-" and the pays "100", "20", "5", one per line.
                for (int i = s.payCount(); i>=1; --i)
                {
                    int p = s.pay(i);
                    if (p>0)
                    {
                        count += i.ToString()+"-\n";
                        pay += p.ToString()+"\n";
                    }
                }

                textPay.text = pay;
                textCount.text = count;
            }
        }
    }
}
