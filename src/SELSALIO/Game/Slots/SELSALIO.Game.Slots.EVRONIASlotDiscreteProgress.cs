/*
 * Shows progress as a row of images: the first count are visible, and the first done of those use
 * the done sprite. setProgress() clamps its arguments, shows or hides and re-sprites the elements,
 * and records how many elements became newly done. animPlus() then blinks only those new elements.
 */
using SELSALIO.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    public class EVRONIASlotDiscreteProgress : EVRONIAObject
    {
        [SerializeField]
        protected Sprite m_spriteDone;
        [SerializeField]
        protected Sprite m_spriteEmpty;
        [SerializeField]
        protected Image[] m_elements;
        private int m_done = 0;
        /// <summary>
        /// How many elements the last setProgress() added over the previous done value; 0 when done
        /// stayed the same or fell.
        /// </summary>
        private int m_plus = 0;
        private int m_count = 0;


        protected override void onCreate()
        {
            setProgress(0, 0);
        }

        public void setProgress(int done, int count, bool isAnim = false)
        {
            // count is capped at the number of elements and done at count. For example,
            // setProgress(7, 9) with 5 elements shows 5 of 5.
            if(count > m_elements.Length)
            {
                count = m_elements.Length;
            }
            if(done > count)
            {
                done = count;
            }
            m_plus = 0;
            // Going from 2 done to 4 done gives m_plus = 2, which marks elements 2 and 3 for the
            // blink.
            if (done > m_done)
            {
                m_plus = done - m_done;
            }
            Debug.LogWarning("isAnim="+ isAnim.ToString()+" done="+ done.ToString() + " plus="+ m_plus.ToString());
            m_done = done;
            m_count = count;
            
            
            for (int i = 0; i < count; i++)
            {
                m_elements[i].gameObject.SetActive(true);
            }
            for (int i = count; i < m_elements.Length; i++)
            {
                m_elements[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < done; i++)
            {
                m_elements[i].sprite = m_spriteDone;
            }
            for (int i = done; i < count; i++)
            {
                m_elements[i].sprite = m_spriteEmpty;
            }

            // StartCoroutine needs an active object, so on an inactive one the new elements simply
            // appear without blinking.
            if (isAnim && gameObject.activeInHierarchy)
            {
                StartCoroutine(animPlus());
            }
        }

        protected IEnumerator animPlus()
        {
            int j = 0;
            // Runs six cycles of 0.15 s empty and 0.15 s done, about 1.8 s in all, and ends on the
            // done sprite.
            for (j = 0; j < 6; j++)
            {
                for (int i = m_done - m_plus; i < m_done; i++)
                {
                    m_elements[i].sprite = m_spriteEmpty;
                }
                yield return new WaitForSeconds(0.15f);
                for (int i = m_done - m_plus; i < m_done; i++)
                {
                    m_elements[i].sprite = m_spriteDone;
                }
                yield return new WaitForSeconds(0.15f);
            }
        }
    }
}
