/*
 * Sets the help text from a localized key built from the game handle of the LGAMatch3 context,
 * then hides itself at creation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;


namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3Rules : EVRONIAObject
    {

        [SerializeField] protected Text m_txt;
        
        protected LGAMatch3 m_lgaMatch3;
        
        protected override void onCreate () {
            base.onCreate();
            
            // m_context must be an LGAMatch3, or the next line throws.
            m_lgaMatch3 = m_context as LGAMatch3;
            
            m_txt.text = localizable("help.text_" + m_lgaMatch3.gameHandle());
            
            hide();
        }
        
        void OnDestroy()
        {
            
        }
        
        
        
        
    }
}
