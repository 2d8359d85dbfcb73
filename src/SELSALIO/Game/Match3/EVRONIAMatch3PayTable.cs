/*
 * Fills each text with a score from VELDETOMatch3Combination.SCORES times price; text i reads
 * SCORES[i+2], so the first text shows SCORES[2].
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Match3
{
    public class EVRONIAMatch3PayTable : EVRONIAObject
    {
        public Text[] m_combs;
        
        public void initScores(float price)
        {
            for (int i=0; i< m_combs.Length; i++)
            {
                m_combs[i].text = (VELDETOMatch3Combination.SCORES[i+2]*price).ToString();
            }
        }
        
    }
}
