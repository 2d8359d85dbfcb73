/*
 * Fills a pirates-themed pay table's text fields from fixed localization keys and from the model's
 * symbol pays. It then switches the reels and other slot visuals off while the pay table is shown,
 * and back on when it is hidden. Symbol rows follow one rule: the symbol key is the index into the
 * count and pay arrays, and pays are listed from the highest count down. onPageNext and onPagePrev
 * cycle through three page objects, choosing the step from whichever page is currently active.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotPayTablePirates : EVRONIAObject
    {
        protected VELDETOSlotModel m_model;
        protected int m_freegame = 10;
        [SerializeField]
        protected UnityEngine.UI.Text[] m_txtCounts;
        [SerializeField]
        protected UnityEngine.UI.Text[] m_txtPays;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtWild;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtScatterFreegame;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtVariants;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtMiddle;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtPaytableBottom1;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtPaytableBottom2;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtPaytableBottom3;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtLinesLeft;
        [SerializeField]
        protected UnityEngine.UI.Text m_txtLinesRight;
        /// <summary>
        /// Objects hidden while the pay table is open and restored when it closes; each may be left
        /// unassigned, since every use is null-checked.
        /// </summary>
        [SerializeField]
        protected GameObject m_anims;
        [SerializeField]
        protected GameObject m_reels;
        /// <summary>
        /// Page objects switched by onPageNext and onPagePrev; all three must be assigned, because
        /// the paging methods read them without a check.
        /// </summary>
        [SerializeField]
        protected GameObject m_page1;
        [SerializeField]
        protected GameObject m_page2;
        [SerializeField]
        protected GameObject m_page3;

        protected Dictionary<int, VELDETOSlotSymbol> m_symbols;

        //////////////////////////////////////////////////////////////////////
        protected override void onCreate()
        {
            base.onCreate();
            Debug.LogWarning("onCreatePAYTABLEPirates");
            

            // The context has to be a VELDETOSlotModel; any other type makes the cast yield null,
            // and the next line then throws.
            m_model = m_context as VELDETOSlotModel;
            m_symbols = m_model.symbols();
            
            if (m_txtWild != null)
            {
                m_txtWild.text = localizable("slots.slots_pirates.paytable_wild");
            }

            if (m_txtScatterFreegame != null)
            {
                m_txtScatterFreegame.text = localizable("slots.slots_pirates.paytable_scatter_freegame");
            }

            // All three bottom texts show the text of the same localization key.
            if (m_txtPaytableBottom1 != null)
            {
                m_txtPaytableBottom1.text = localizable("slots.slots_pirates.paytable_bottom");
            }
            
            if (m_txtPaytableBottom2 != null)
            {
                m_txtPaytableBottom2.text = localizable("slots.slots_pirates.paytable_bottom");
            }
            
            if (m_txtPaytableBottom3 != null)
            {
                m_txtPaytableBottom3.text = localizable("slots.slots_pirates.paytable_bottom");
            }
            
            if (m_txtVariants != null)
            {
                m_txtVariants.text = localizable("slots.slots_pirates.paytable_variants");
            }
            
            if (m_txtMiddle != null)
            {
                m_txtMiddle.text = localizable("slots.slots_pirates.paytable_middle");
            }
            
            var keys = m_symbols.Keys;
            foreach (int key in keys)
            {
                VELDETOSlotSymbol s = m_symbols[key];

                UnityEngine.UI.Text textCount = null;
                UnityEngine.UI.Text textPay = null;
                
                // A key outside an array's length gets no text in that column.
                if (m_txtCounts.Length > key)
                {
                    textCount = m_txtCounts[key];
                }

                if (m_txtPays.Length > key)
                {
                    textPay = m_txtPays[key];
                }
                
                if (textCount != null)
                {
                    textCount.text = "";
                }
                
                if (textPay != null)
                {
                    textPay.text = "";
                }
                
                // A symbol row is filled only when both its count and pay fields exist; any field
                // that does exist is emptied first either way.
                if (textCount == null || textPay == null)  continue;
                
                string count = "";
                string pay = "";
                // For example, a symbol paying 50 for 5, 10 for 4 and 0 for 3 gives the counts
                // "5-", "4-" and the pays "50", "10".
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

            // Signed once, whatever the symbols; onRetire unsigns each once.
            eventSign("/event/slot/paytable/show", onPayTableShow);
            eventSign("/event/slot/paytable/hide", onPayTableHide);
        }

        //////////////////////////////////////////////////////////////////////
        protected override void onRetire()
        {
            // Removes the two subscriptions made at the end of onCreate.
            eventUnsign("/event/slot/paytable/show", onPayTableShow);
            eventUnsign("/event/slot/paytable/hide", onPayTableHide);
        }

        //////////////////////////////////////////////////////////////////////
        protected void onPayTableShow(LGEvent e)
        {
            // A show request during a spin, or while the reels are stopping, is ignored, so the
            // reels and line texts stay visible.
            if (EVRONIASlotState.state().isSpinOrStopping())
            {
                return;
            }
            
            if (m_anims != null) m_anims.SetActive(false); 
            if (m_reels != null) m_reels.SetActive(false); 
            if (m_txtLinesLeft != null) m_txtLinesLeft.gameObject.SetActive(false); 
            if (m_txtLinesRight != null) m_txtLinesRight.gameObject.SetActive(false); 
        }

        //////////////////////////////////////////////////////////////////////
        protected void onPayTableHide(LGEvent e)
        {
            // Turns back on the four objects onPayTableShow turns off. It runs even when the show
            // was ignored, and then leaves the already active objects as they are.
            if (m_anims != null) m_anims.SetActive(true); 
            if (m_reels != null) m_reels.SetActive(true); 
            if (m_txtLinesLeft != null) m_txtLinesLeft.gameObject.SetActive(true); 
            if (m_txtLinesRight != null) m_txtLinesRight.gameObject.SetActive(true); 
        }

        //////////////////////////////////////////////////////////////////////
        public void onPageNext()
        {
            // Moves forward one page, in the order 1, 2, 3 and back to 1. The first active page
            // found decides the step, so two active pages end up as one, and with no page active
            // nothing changes.
            if (m_page1.activeSelf)
            {
                m_page1.SetActive(false);
                m_page2.SetActive(true);    
                m_page3.SetActive(false);
            }
            else if (m_page2.activeSelf)
            {
                m_page1.SetActive(false);
                m_page2.SetActive(false);    
                m_page3.SetActive(true);
            
            } else if (m_page3.activeSelf)
            {
                m_page1.SetActive(true);
                m_page2.SetActive(false);    
                m_page3.SetActive(false);
            }
        }

        //////////////////////////////////////////////////////////////////////
        public void onPagePrev()
        {
            // Moves back one page: 1 goes to 3, 3 to 2 and 2 to 1, using the same
            // first-active-page rule as onPageNext.
            if (m_page1.activeSelf)
            {
                m_page1.SetActive(false);
                m_page2.SetActive(false);    
                m_page3.SetActive(true);
            }
            else if (m_page2.activeSelf)
            {
                m_page1.SetActive(true);
                m_page2.SetActive(false);    
                m_page3.SetActive(false);
            
            } else if (m_page3.activeSelf)
            {
                m_page1.SetActive(false);
                m_page2.SetActive(true);    
                m_page3.SetActive(false);
            }
        }
    }
}
