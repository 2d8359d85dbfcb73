/*
 * An Image that cross-fades to a new sprite. gotoSprite places a transparent copy carrying the new
 * sprite beside this image under the same parent. Update raises the copy's alpha each frame until
 * it is opaque, then takes over its sprite and destroys it. The copy is found again by its name,
 * so only one fade runs at a time, and a new gotoSprite first removes a copy left by an unfinished
 * fade.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack.Common
{
    public class EVRONIABlackjackImage : Image
    {
        protected string m_cloneName;
        protected bool m_isGoto;
        protected float m_time;

        //---------------------------------------------------------------
        public void gotoSprite(Sprite spr, float time)
        {
            //------------------------------------------------------------
            if (m_isGoto == true)
            {
                EVRONIABlackjackImage img = null;
                Transform t = transform.parent.Find(m_cloneName);
                if (t != null)
                {
                    img = t.GetComponent<EVRONIABlackjackImage>();
                }
                if (img != null)
                {
                    Destroy(img.gameObject);
                }
            }

            //------------------------------------------------------------
            m_time = time;
            EVRONIABlackjackImage img1 = Instantiate(this, transform.position, transform.rotation, transform.parent);
            img1.sprite = spr;
            img1.color = new Color(1f, 1f, 1f, 0f);
            // Random.Range with ints excludes the upper bound, so the suffix is between 1 and
            // 99,999,999. It gives the copy a name different from this image's own.
            m_cloneName = name + "_" + UnityEngine.Random.Range(1, 100000000);
            img1.name = m_cloneName;
            m_isGoto = true;
        }

        //---------------------------------------------------------------
        private void Update()
        {
            if (m_isGoto == true)
            {
                EVRONIABlackjackImage img = null;
                Transform t = transform.parent.Find(m_cloneName);
                if (t != null)
                {
                    img = t.GetComponent<EVRONIABlackjackImage>();
                }
                if (img != null)
                {
                    // The alpha step is deltaTime divided by the fade time. Example: a time of 0.5
                    // at 60 fps adds about 0.033 per frame, so the fade finishes in about 30
                    // frames. A time of 0 gives an infinite step, and the fade finishes on the
                    // first frame.
                    float r = Time.deltaTime / m_time;
                    float v = img.color.a + r;
                    img.color = new Color(1f, 1f, 1f, v);
                    if (img.color.a >= 1f)
                    {
                        m_isGoto = false;
                        sprite = img.sprite;
                        // Clearing overrideSprite lets the sprite just taken from the copy show.
                        overrideSprite = null;
                        Destroy(img.gameObject);
                    }
                }
            }
        }
    }
}
