/*
 * Shows the match-3 booster stock on the slot screen, with one icon and one count text for each
 * booster id from 1 to 6. boosterSet repaints all six icons on creation, on spin start and on bet
 * change, and gates each booster by the current coin bet. When a spin awards a booster, boosterAdd
 * starts a chain of three scale tweens. Each tween's onScaleEnd callback hands off to the next
 * step. The spin combination rides along in the icon's context, so the last step can write the new
 * count.
 */
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Slot.Match3;
using SELSALIO.Game.Slots;
using UnityEngine.UI;
using UnityEngine;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotBoosters : EVRONIAObject
    {
        [SerializeField]
        protected Image m_cellDel;
        [SerializeField]
        protected Image m_line;
        [SerializeField]
        protected Image m_bomb;
        [SerializeField]
        protected Image m_lightning;
        [SerializeField]
        protected Image m_cellAny;
        [SerializeField]
        protected Image m_steps;

        [SerializeField]
        protected Text m_txtCellDel;
        [SerializeField]
        protected Text m_txtLine;
        [SerializeField]
        protected Text m_txtBomb;
        [SerializeField]
        protected Text m_txtLightning;
        [SerializeField]
        protected Text m_txtCellAny;
        [SerializeField]
        protected Text m_txtSteps;

        /// <summary>
        /// Applied to an icon whose id the bet already reaches but which has no stock.
        /// </summary>
        [SerializeField]
        protected Material m_glow;
        [SerializeField]
        protected LGWSlot m_slot;
        [SerializeField]
        protected LGWMatch3 m_match3;

        /// <summary>
        /// Set only when m_match3 is assigned; boosterSet and the event handlers all read it.
        /// </summary>
        protected VELDETOMatch3Model m_match3Model;

        protected override void onCreate()
        {
            base.onCreate();
            // Without a match-3 board the panel deactivates and subscribes to no events, so none
            // of the handlers below can run.
            if(m_match3 != null)
            {
                m_match3Model = m_match3.model();
            }
            else
            {
                gameObject.SetActive(false);
                return;
            }
            boosterSet();

            eventSign("/event/slot/booster/add/anim", onBoosterAddAnim);
            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/bet/Change", onBetChange);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/booster/add/anim", onBoosterAddAnim);
            eventUnsign("/event/slot/spin/Start", onSpinStart);
            eventUnsign("/event/slot/bet/Change", onBetChange);
            base.onRetire();
        }

        private void onBetChange(LGEvent e)
        {
            boosterSet();
        }

        /// <summary>
        /// Booster n is usable only when the current coin bet is at least n and the model holds at
        /// least one of it. Example: at bet 2 with two bombs (id 3), the bomb shows black with no
        /// text and no glow, because 2 &lt; 3. At bet 3 with two bombs it shows "2" in white at
        /// scale 0.43. At bet 3 with zero bombs it shows black with the glow material.
        /// </summary>
        private void boosterSet()
        {
            int bet = m_slot.m_modelSlot.coinCurrent();

            int count = m_match3Model.boosterCount(1);
            if(count > 0 && bet >= 1)
            {
                m_txtCellDel.text = count.ToString();
                m_cellDel.color = Color.white;
                m_cellDel.material = null;
                // Resets the icon to the resting scale 0.43, the same size the add animation ends
                // at.
                m_cellDel.GetComponent<EVRONIAObject>().scaleTo(0.43f, 0.43f);
            }
            else
            {
                if(bet >= 1)
                {
                    m_cellDel.material = m_glow;
                }
                else
                {
                    m_cellDel.material = null;
                }
                // Clearing the text hides a zero count, so only usable boosters show a number.
                m_txtCellDel.text = "";
                m_cellDel.color = Color.black;
            }

            // The same pattern repeats for ids 2 to 6, and each id is compared with the bet as its
            // own threshold.
            count = m_match3Model.boosterCount(2);
            if(count > 0 && bet >= 2)
            {
                m_txtLine.text = count.ToString();
                m_line.color = Color.white;
                m_line.material = null;
                m_line.GetComponent<EVRONIAObject>().scaleTo(0.43f, 0.43f);
            }
            else
            {
                if(bet >= 2)
                {
                    m_line.material = m_glow;
                }
                else
                {
                    m_line.material = null;
                }
                m_txtLine.text = "";
                m_line.color = Color.black;
            }

            count = m_match3Model.boosterCount(3);
            if(count > 0 && bet >= 3)
            {
                m_txtBomb.text = count.ToString();
                m_bomb.color = Color.white;
                m_bomb.material = null;
                m_bomb.GetComponent<EVRONIAObject>().scaleTo(0.43f, 0.43f);
            }
            else
            {
                if(bet >= 3)
                {
                    m_bomb.material = m_glow;
                }
                else
                {
                    m_bomb.material = null;
                }
                m_txtBomb.text = "";
                m_bomb.color = Color.black;
            }

            count = m_match3Model.boosterCount(4);
            if(count > 0 && bet >= 4)
            {
                m_txtLightning.text = count.ToString();
                m_lightning.color = Color.white;
                m_lightning.material = null;
                m_lightning.GetComponent<EVRONIAObject>().scaleTo(0.43f, 0.43f);
            }
            else
            {
                if(bet >= 4)
                {
                    m_lightning.material = m_glow;
                }
                else
                {
                    m_lightning.material = null;
                }
                m_txtLightning.text = "";
                m_lightning.color = Color.black;
            }

            count = m_match3Model.boosterCount(5);
            if(count > 0 && bet >= 5)
            {
                m_txtCellAny.text = count.ToString();
                m_cellAny.color = Color.white;
                m_cellAny.material = null;
                m_cellAny.GetComponent<EVRONIAObject>().scaleTo(0.43f, 0.43f);
            }
            else
            {
                if(bet >= 5)
                {
                    m_cellAny.material = m_glow;
                }
                else
                {
                    m_cellAny.material = null;
                }
                m_txtCellAny.text = "";
                m_cellAny.color = Color.black;
            }

            count = m_match3Model.boosterCount(6);
            if(count > 0 && bet >= 6)
            {
                m_txtSteps.text = count.ToString();
                m_steps.color = Color.white;
                m_steps.material = null;
                m_steps.GetComponent<EVRONIAObject>().scaleTo(0.43f, 0.43f);
            }
            else
            {
                if(bet >= 6)
                {
                    m_steps.material = m_glow;
                }
                else
                {
                    m_steps.material = null;
                }
                m_txtSteps.text = "";
                m_steps.color = Color.black;
            }
        }

        // event
        protected void onSpinStart(LGEvent e)
        {
            boosterSet();
        }

        protected void onBoosterAddAnim(LGEvent e)
        {
            // The event data is expected to be a spin combination, because boosterAdd reads
            // boosterId from it straight away.
            VELDETOSlotSpinResultComb rcomb = e.m_data as VELDETOSlotSpinResultComb;
            boosterAdd(rcomb);
        }

        protected void boosterAdd(VELDETOSlotSpinResultComb rcomb)
        {
            LGES.Log("boosterAdd id=" + rcomb.boosterId());

            Image image;
            // Maps the model's booster id constants to icons. An unknown id is logged and returns
            // without any animation.
            int id = rcomb.boosterId();
            if(id == VELDETOMatch3Model.BOOSTER_CELL_DEL)
                image = m_cellDel;
            else if(id == VELDETOMatch3Model.BOOSTER_LINE)
                image = m_line;
            else if(id == VELDETOMatch3Model.BOOSTER_BOMB)
                image = m_bomb;
            else if(id == VELDETOMatch3Model.BOOSTER_LIGHTNING)
                image = m_lightning;
            else if(id == VELDETOMatch3Model.BOOSTER_SWAP_FAR)
                image = m_cellAny;
            else if(id == VELDETOMatch3Model.BOOSTER_STEPS)
                image = m_steps;
            else
                return;
            
            // animation
            EVRONIAObject ob = image.GetComponent<EVRONIAObject>();
            // Stores the combination on the icon so that onBoosterNormalEnd can read its id and
            // count after the tweens finish.
            ob.context(rcomb);
            // Step one shrinks the icon toward 0.30 with ease-in-out.
            ob.scaleTo(0.30f, 0.30f, 0.30f, 0.5f, EVRONIATweenBase.Method.EaseInOut);
            // Each step replaces onScaleEnd with the next handler, so at most one continuation
            // waits on an icon at a time.
            ob.onScaleEnd = onBoosterDecreaseEnd;
        }

        /// <summary>
        /// Step two runs when the shrink ends: the icon turns white, loses the glow material and
        /// grows toward 0.80.
        /// </summary>
        protected void onBoosterDecreaseEnd(MonoBehaviour ob)
        {
            EVRONIAObject lgBtn = ob as EVRONIAObject;
            Image image = (ob as EVRONIAObject).GetComponent<Image>();
            image.material = null;
            image.color = Color.white;

            lgBtn.scaleTo(0.80f, 0.80f, 0.30f, 0.00f, EVRONIATweenBase.Method.EaseInOut);
            lgBtn.onScaleEnd = onBoosterIncreaseEnd;
        }

        /// <summary>
        /// Step three returns the icon to the resting scale 0.43 that boosterSet also uses.
        /// </summary>
        protected void onBoosterIncreaseEnd(MonoBehaviour ob)
        {
            (ob as EVRONIAObject).scaleTo(0.43f, 0.43f, 0.30f, 0.00f, EVRONIATweenBase.Method.EaseInOut);
            (ob as EVRONIAObject).onScaleEnd = onBoosterNormalEnd;
        }

        /// <summary>
        /// The final step writes rcomb.boosters() into the text for the same id, so the new count
        /// appears only after the animation. A later boosterSet call replaces it with the model's
        /// count.
        /// </summary>
        protected void onBoosterNormalEnd(MonoBehaviour ob)
        {
            VELDETOSlotSpinResultComb rcomb = (ob as EVRONIAObject).context() as VELDETOSlotSpinResultComb;
            int id = rcomb.boosterId();
            Text text = null;
            if(id == VELDETOMatch3Model.BOOSTER_CELL_DEL)
                text = m_txtCellDel;
            else if(id == VELDETOMatch3Model.BOOSTER_LINE)
                text = m_txtLine;
            else if(id == VELDETOMatch3Model.BOOSTER_BOMB)
                text = m_txtBomb;
            else if(id == VELDETOMatch3Model.BOOSTER_LIGHTNING)
                text = m_txtLightning;
            else if(id == VELDETOMatch3Model.BOOSTER_SWAP_FAR)
                text = m_txtCellAny;
            else if(id == VELDETOMatch3Model.BOOSTER_STEPS)
                text = m_txtSteps;
            else
                return;
            text.text = rcomb.boosters().ToString();
        }
    }
}
