/*
 * Cross-fades this Image to a new sprite over a given number of seconds. gotoSprite places a
 * transparent copy carrying the new sprite beside it under the same parent, and Update raises that
 * copy's alpha each frame. When the copy is fully opaque, this image takes over its sprite and the
 * copy is destroyed.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette.Common
{
    public class EVRONIARouletteImage : Image
    {
        protected string m_cloneName;
        protected bool m_isGoto;
        protected float m_time;
    
        /// <summary>
        /// If a fade is already running, its clone is looked up by name under the parent and
        /// destroyed, so only one clone exists. The new clone starts white with alpha 0.
        /// </summary>
        public void gotoSprite(Sprite spr, float time)
        {
            if (m_isGoto)
            {
                EVRONIARouletteImage clone = null;
                Transform t = transform.parent.Find(m_cloneName);
                if (t != null)
                {
                    clone = t.GetComponent<EVRONIARouletteImage>();
                }

                if (clone != null)
                {
                    UnityEngine.GameObject.Destroy(clone.gameObject);
                }
            }
            m_time = time;
            EVRONIARouletteImage clone2 = Instantiate<EVRONIARouletteImage>(this, transform.position, transform.rotation, transform.parent);
            clone2.sprite = spr;
            clone2.color = new Color(1, 1, 1, 0);

            // Random.Range with ints excludes the maximum, so the suffix lies in 1..99,999,999.
            // Update relies on this name to Find the clone.
            m_cloneName = this.name + "_" + UnityEngine.Random.Range(1, 100000000);
            clone2.name = m_cloneName;
            m_isGoto = true;
        }

        private void Update()
        {
            if (m_isGoto)
            {
                EVRONIARouletteImage clone = null;
                Transform t = transform.parent.Find(m_cloneName);
                if (t != null)
                {
                    clone = t.GetComponent<EVRONIARouletteImage>();
                }

                if (clone != null)
                {
                    // Alpha gained per frame. With time 0.5 and a deltaTime of 0.02, alpha rises
                    // by 0.04 per frame and is full after 25 frames.
                    float n = UnityEngine.Time.deltaTime / m_time;
                    float a = clone.color.a + n;
                    clone.color = new Color(1, 1, 1, a);
                    if (clone.color.a >= 1)
                    {
                        m_isGoto = false;
                        // Adopts the clone's sprite and clears overrideSprite so the new sprite is
                        // the one drawn.
                        sprite = clone.sprite;
                        overrideSprite = null;
                        UnityEngine.GameObject.Destroy(clone.gameObject);
                    }
                }
            }
        }
    }
}
