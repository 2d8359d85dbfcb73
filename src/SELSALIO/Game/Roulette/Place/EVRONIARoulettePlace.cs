/*
 * Shows a coloured table chip with another player's current roulette bet on that player's seat.
 * initPlace creates the chip and signs up for stake, wheel-stop and win-end events. It does this
 * only for an occupied place whose id is above 0 and which is not the local player's. Each of
 * those events refreshes the chip's size and bet text. When the player leaves, the chip is
 * destroyed and the same events are unsigned, and the chip's existence tells clearRoulettePlace
 * that the events are signed.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Roulette.Convention;
using UnityEngine;

namespace SELSALIO.Game.Roulette.Place
{
    public class EVRONIARoulettePlace : EVRONIAGamePlace
    {
        [SerializeField]
        protected GameObject m_chipParent;
        protected GameObject m_chipForDefineColor;

        //
        // Start
        protected override void onStart()
        {
            base.onStart();

            this.initPlace();
        }

        //
        // init place
        private void initPlace()
        {
            // Runs from onStart and again from onPlayerEnter, so a seat taken later still gets its
            // chip; the local player's own place never gets one.
            if(m_model != null && m_model.m_id > 0
                    && m_model.m_user != null && !m_model.isMyPlace()
                    && m_chipParent != null)
            {
                this.createChip();
                eventSign("/event/roulette/stake/add/other", onStakesChange);
                eventSign("/event/roulette/stake/del", onStakesChange);
                eventSign("/event/roulette/stakes/update", onStakesChange);
                eventSign("/event/roulette/wheel/stop", onWheelStop);
                eventSign("/event/roulette/show/win/end", onShowWinEnd);
            }
        }


        //
        // Create table chip
        protected void createChip()
        {
            if (m_chipForDefineColor == null)
            {
                // chipOtherPrefabs is indexed by id minus 1, so place 1 uses entry 0 and the array
                // needs an entry for every id in use.
                m_chipForDefineColor = GameObject.Instantiate(EVRONIARoulettePrefabs.chipOtherPrefabs[m_model.m_id-1]);
                m_chipForDefineColor.transform.SetParent(m_chipParent.transform);
                // Sizing and the first bet text come from updateBetOnChip.
                updateBetOnChip();
            }
        }

        protected void setSizeFromCell()
        {
            RectTransform rt = m_chipForDefineColor.transform as RectTransform;
            // The chip is 90% of a cell's width and 78.3% of its height, so a 60×40 px cell gives
            // 54×31.32.
            float widthNew = EVRONIARoulettePrefabs.widthTableCellInScreenPixels() * 0.9f;
            float heightNew = EVRONIARoulettePrefabs.heightTableCellInScreenPixels();
            heightNew *= 0.783f;

            m_chipForDefineColor.transform.localPosition = new Vector3(0, 0, 0);
            
            setSize(rt, new Vector2(widthNew, heightNew));
        }
        
        /// <summary>
        /// Splits the size change across both edges by pivot. For example, growing width from 40 to
        /// 54 with pivot x 0.5 moves offsetMin.x by −7 and offsetMax.x by +7, keeping the chip
        /// centred on its pivot.
        /// </summary>
        protected void setSize(RectTransform trans, Vector2 newSize)
        {
            Vector2 oldSize = trans.rect.size;
            Vector2 deltaSize = newSize - oldSize;
            trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
            trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
        }
        protected void setWidth(RectTransform trans, float newSize)
        {
            setSize(trans, new Vector2(newSize, trans.rect.size.y));
        }

        protected void onStakesChange(LGEvent e)
        {
            updateBetOnChip();
        }

        protected void onWheelStop(LGEvent e)
        {
            updateBetOnChip();
        }

        protected void onShowWinEnd(LGEvent e)
        {
            updateBetOnChip();
        }

        protected void updateBetOnChip()
        {
            if (m_chipForDefineColor != null)
            {
                setSizeFromCell();
                EVRONIARouletteTableChip comp = m_chipForDefineColor.GetComponent<EVRONIARouletteTableChip>();
                if (comp != null)
                {
                    VELDETORouletteConvention convention = m_model.m_game.m_convention as VELDETORouletteConvention;
                    // A hideBet above 0 blanks the label; if the convention is not a roulette one,
                    // the code falls through to showing the bet.
                    if (convention != null && convention.m_hideBet > 0)
                    {
                        comp.m_text.text = "";
                    }
                    else
                    {
                        int chprice = m_model.m_game.m_convention.m_bet;
                        int bet = (m_model as VELDETORoulettePlace).m_bet;
                        // Shows the convention bet × the place bet / 100 in integer arithmetic, so
                        // 500 × 300 / 100 = 1500, formatted short; a place bet of 0 or less shows
                        // nothing.
                        comp.m_text.text = bet > 0 ? LGCommon.moneyFormattedPokerShort(chprice * bet / 100) : "";
                    }
                }
            }
        }


        //
        // Override Game Place
        protected override void onPlayerEnter()
        {
            this.initPlace();
        }
        /// <summary>
        /// The role hooks are sealed, so subclasses cannot override them; of these, only leaving as
        /// a player does anything.
        /// </summary>
        protected sealed override void onEnterAsCreator()
        {
        }
        protected sealed override void onLeaveAsCreator()
        {
        }

        protected sealed override void onEnterAsWaiter()
        {
        }
        protected sealed override void onLeaveAsWaiter()
        {
        }

        protected sealed override void onEnterAsPlayer()
        {
        }
        protected sealed override void onLeaveAsPlayer()
        {
            this.clearRoulettePlace();
        }

        protected sealed override void onEnterAsWatcher()
        {
        }
        protected sealed override void onLeaveAsWatcher()
        {
        }

        protected override void onPlayerLeave()
        {
            this.clearRoulettePlace();
        }

        protected void clearRoulettePlace()
        {
            // Once the chip is gone, repeated calls do nothing. Unsigning happens only here, which
            // matches initPlace signing the events when it creates the chip.
            if (m_chipForDefineColor != null)
            {
                GameObject.Destroy(m_chipForDefineColor);
                m_chipForDefineColor = null;
                eventUnsign("/event/roulette/stake/add/other", onStakesChange);
                eventUnsign("/event/roulette/stake/del", onStakesChange);
                eventUnsign("/event/roulette/stakes/update", onStakesChange);
                eventUnsign("/event/roulette/wheel/stop", onWheelStop);
                eventUnsign("/event/roulette/show/win/end", onShowWinEnd);
            }
        }
    }

}
