/*
 * Fills each paytable text with a combination score multiplied by the bet price.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Slot.Match3
{
    //--------------------------------------------------------------
    // View for Paytable
    //--------------------------------------------------------------
    public class EVRONIAMatch3PayTable : EVRONIAObject
    {
		public Text[] m_combs;

		public void initScores(long price)
		{
			for (var i = 0; i < m_combs.Length; i++)
				m_combs[i].text = (VELDETOMatch3Combination.SCORES[i+1]*(int)price).ToString();
		}

    }
}
