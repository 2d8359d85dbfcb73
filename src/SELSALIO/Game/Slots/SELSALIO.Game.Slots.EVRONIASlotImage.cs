/*
 * Cross-fades an Image to a new sprite. gotoSprite() places a transparent clone carrying the new
 * sprite under the same parent and gives it a random name. Update() finds that clone by name and
 * raises its alpha each frame until it is opaque. It then adopts the clone's sprite and destroys
 * the clone.
 */
using UnityEngine;
using System;

using SELSALIO.Common;
using SELSALIO.Models;
using UnityEngine.UI;

using SELSALIO.Game.Slots;

namespace SELSALIO.Game.Slots
{
    public class EVRONIASlotImage : Image
    {
        protected string m_cloneName;
        protected bool m_isGoto;
        protected float m_time;

        public void gotoSprite(Sprite spr, float time)
        {
            // A fade already running is cut short. Its clone is destroyed and replaced by the new
            // one, and this image keeps its old sprite meanwhile.
            if(m_isGoto)
            {
                EVRONIASlotImage lgimage = null;
                var tr = transform.parent.Find(m_cloneName);
                if (tr != null)
                {
                    lgimage = tr.GetComponent<EVRONIASlotImage>();
                }
                if(lgimage != null)
                {
                    Destroy(lgimage.gameObject);
                }
            }
            m_time = time;
            var c = Instantiate(this, transform.position, transform.rotation, transform.parent);
            c.sprite = spr;
            c.color = new Color(1, 1, 1, 0);
            m_cloneName = name + "_" + UnityEngine.Random.Range(1, 100000000).ToString();
            c.name = m_cloneName;
            
            

            m_isGoto = true;
        }

        private void Update()
        {
            if(m_isGoto)
            {
                EVRONIASlotImage lgimage = null;
                var tr = transform.parent.Find(m_cloneName);
                if (tr != null)
                {
                    lgimage = tr.GetComponent<EVRONIASlotImage>();
                }
                if (lgimage != null)
                {
                    // step is the share of the fade that one frame covers. With time 0.5 s and
                    // 0.02 s frames, alpha rises 0.04 per frame, so the fade takes about 25
                    // frames. A time of 0 gives an infinite step, which ends the fade on the first
                    // frame.
                    float step = Time.deltaTime / m_time;
                    float alpha = lgimage.color.a + step;
                    lgimage.color = new Color(1, 1, 1, alpha);
                    if (lgimage.color.a >= 1)
                    {
                        m_isGoto = false;
                        sprite = lgimage.sprite;
                        // Clearing overrideSprite makes the newly assigned sprite the one that
                        // shows.
                        overrideSprite = null;
                        Destroy(lgimage.gameObject);
                        
                    }
                }
            }
        }
    }
}
