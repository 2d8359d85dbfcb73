/*
 * Drives the booster bar of the match-3 window: six toggles, each paired with an icon image, one
 * per booster kind. Start reads the model found on the parent LGWMatch3 and the slot's current
 * coins. It unlocks a toggle only when that booster's stock is positive and the coins reach its
 * threshold, which runs 1 through 6 in panel order. toggleOn reports which booster is armed,
 * onToggleChanged reacts to a toggle flip while the game waits for input, and boosterUse spends
 * one booster in the model and redraws that booster's toggle. Start must run before boosterUse,
 * since Start sets m_match3Model.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;


namespace SELSALIO.Slot.Match3
{
    public class EVRONIAMatch3Boosters : MonoBehaviour
    {
        /// <summary>
        /// Icon images are white when their booster can be used and black when it can't.
        /// </summary>
        [SerializeField]
        protected Image m_cellDell;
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

        /// <summary>
        /// Toggles come in the same order as the images; their text shows the remaining stock and
        /// is blank when locked.
        /// </summary>
        [SerializeField]
        protected LGGameToggle m_toggleCellDell;
        [SerializeField]
        protected LGGameToggle m_toggleLine;
        [SerializeField]
        protected LGGameToggle m_toggleBomb;
        [SerializeField]
        protected LGGameToggle m_toggleLightning;
        [SerializeField]
        protected LGGameToggle m_toggleCellAny;
        [SerializeField]
        protected LGGameToggle m_toggleSteps;
 
        /// <summary>
        /// The field view and slot are set in the Inspector; the slot's model supplies the coin
        /// count read in Start.
        /// </summary>
        [SerializeField]
        protected ILGVMatch3Field m_field;
        [SerializeField]
        protected LGWSlot m_slot;
 
        /// <summary>
        /// Found in Start from the nearest LGWMatch3 up the hierarchy, and null until then.
        /// </summary>
        protected LGWMatch3 m_match3;
        protected VELDETOMatch3Model m_match3Model;

        /// <summary>
        /// Each of the six blocks follows one rule. Unlocked means count text, a white icon and an
        /// enabled toggle; locked means empty text, a disabled toggle and a black icon. For
        /// example, with 3 coins and 2 lines in stock, the line toggle (threshold 2) shows "2";
        /// with 1 coin it stays locked whatever the stock.
        /// </summary>
        void Start() 
        {
            m_match3 = GetComponentInParent<LGWMatch3>();
            m_match3Model = m_match3.model();

            // Read once; the panel is not refreshed here if coins change later.
            int coinCurrent = m_slot.m_modelSlot.coinCurrent();

            int boosterCellDelCount = m_match3Model.boosterCellDelCount();
            // Threshold 1 applies to this booster; each following booster needs one coin more.
            if (boosterCellDelCount > 0 && coinCurrent>=1)
            {
                m_toggleCellDell.text = boosterCellDelCount.ToString();
                m_cellDell.color = Color.white;

                m_toggleCellDell.enable(true);
            }
            else
            {
                m_toggleCellDell.text = "";

                m_toggleCellDell.enable(false);
                m_cellDell.color = Color.black;
            }

            int boosterLineCount = m_match3Model.boosterLineCount();
            if (boosterLineCount > 0 && coinCurrent>=2)
            {
                m_toggleLine.text = boosterLineCount.ToString();
                m_line.color = Color.white;

                m_toggleLine.enable(true);
            }
            else
            {
                m_toggleLine.text = "";

                m_toggleLine.enable(false);
                m_line.color = Color.black;
            }

            // The bomb toggle reads its own stock through boosterCount with its number 3; the
            // local variable is reused to hold it.
            boosterLineCount = m_match3Model.boosterCount(VELDETOMatch3Model.BOOSTER_BOMB);
            if (boosterLineCount > 0 && coinCurrent>=3)
            {
                m_toggleBomb.text = boosterLineCount.ToString();
                m_bomb.color = Color.white;

                m_toggleBomb.enable(true);
            }
            else
            {
                m_toggleBomb.text = "";

                m_toggleBomb.enable(false);
                m_bomb.color = Color.black;
            }

            int boosterLightningCount = m_match3Model.boosterLightningCount();
            if (boosterLightningCount > 0 && coinCurrent>=4)
            {
                m_lightning.color = Color.white;
                m_toggleLightning.text = boosterLightningCount.ToString();

                m_toggleLightning.enable(true);
            }
            else
            {
                m_toggleLightning.text = "";

                m_toggleLightning.enable(false);
                m_lightning.color = Color.black;
            }

            int boosterSwapFarCount = m_match3Model.boosterSwapFarCount();
            if (boosterSwapFarCount > 0 && coinCurrent>=5)
            {
                m_toggleCellAny.text = boosterSwapFarCount.ToString();
                m_cellAny.color = Color.white;

                m_toggleCellAny.enable(true);
            }
            else
            {
                m_toggleCellAny.text = "";

                m_toggleCellAny.enable(false);
                m_cellAny.color = Color.black;
            }

            int boosterStepsCount = m_match3Model.boosterStepsCount();
            // Last threshold: steps need at least 6 coins.
            if (boosterStepsCount > 0 && coinCurrent>=6)
            {
                m_toggleSteps.text = boosterStepsCount.ToString();
                m_steps.color = Color.white;

                m_toggleSteps.enable(true);
            }
            else
            {
                m_toggleSteps.text = "";

                m_toggleSteps.enable(false);
                m_steps.color = Color.black;
            }
        }

        /// <summary>
        /// Scans the toggles in panel order and returns the id of the first one that is on, so if
        /// several are on the earlier one wins. Returns 0 when the panel's object is inactive or no
        /// toggle is on.
        /// </summary>
        public int toggleOn()
        {
            if (!gameObject.activeSelf)
            {
                return 0;
            }

            if (m_toggleCellDell.isOn)
            {
                return VELDETOMatch3Model.BOOSTER_CELL_DEL;
            }
            else if (m_toggleLine.isOn)
            {
                return VELDETOMatch3Model.BOOSTER_LINE;
            }
            else if (m_toggleBomb.isOn)
            {
                return VELDETOMatch3Model.BOOSTER_BOMB;
            }
            else if (m_toggleLightning.isOn)
            {
                return VELDETOMatch3Model.BOOSTER_LIGHTNING;
            }
            else if (m_toggleCellAny.isOn)
            {
                return VELDETOMatch3Model.BOOSTER_SWAP_FAR;
            }
            else if (m_toggleSteps.isOn)
            {
                return VELDETOMatch3Model.BOOSTER_STEPS;
            }

            return 0;
        }

        /// <summary>
        /// Ignored unless MState is in its wait state; newValue is not read, and the current toggle
        /// states decide what happens.
        /// </summary>
        public void onToggleChanged(bool newValue)
        {
            if (!MState.isWait())
            {
                return;
            }

            if (toggleOn()>0)
            {
                // Any armed booster resets the field view to normal before a target is picked.
                m_field.normal();
                // Steps need no target cell: one move is added to the model and the booster is
                // spent at once, which also switches every toggle off.
                if (m_toggleSteps.isOn)
                {
                    m_match3Model.stepPlus(1);
                    boosterUse(VELDETOMatch3Model.BOOSTER_STEPS);
                }
            }
        }

        /// <summary>
        /// Spends one booster of kind id in the model, switches all toggles off, then redraws only
        /// that kind's toggle from the new count. Does nothing when the panel is inactive.
        /// </summary>
        public void boosterUse(int id)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            // The debug logs around the model call show the stock before and after.
            Debug.Log(id.ToString()+"::before boostercount="+m_match3Model.boosterCount(id).ToString());

            m_match3Model.boosterUse(id);

            Debug.Log(id.ToString()+"::after boostercount="+m_match3Model.boosterCount(id).ToString());

            // Clearing all six leaves no booster armed after any use.
            m_toggleCellDell.isOn = false;
            m_toggleLine.isOn = false;
            m_toggleBomb.isOn = false;
            m_toggleLightning.isOn = false;
            m_toggleCellAny.isOn = false;
            m_toggleSteps.isOn = false;


            // An id that matches none of the six constants refreshes no toggle.
            int boosterCount = m_match3Model.boosterCount(id);
            // When the stock is used up, the toggle gets the same locked look as in Start.
            if (boosterCount == 0)
            {
                if (id == VELDETOMatch3Model.BOOSTER_CELL_DEL)
                {
                    m_toggleCellDell.text = "";
                    m_cellDell.color = Color.black;
                    m_toggleCellDell.enable(false);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_LINE)
                {
                    m_toggleLine.text = "";
                    m_line.color = Color.black;
                    m_toggleLine.enable(false);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_BOMB)
                {
                    m_toggleBomb.text = "";
                    m_bomb.color = Color.black;
                    m_toggleBomb.enable(false);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_LIGHTNING)
                {
                    m_toggleLightning.text = "";
                    m_lightning.color = Color.black;
                    m_toggleLightning.enable(false);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_SWAP_FAR)
                {
                    m_toggleCellAny.text = "";
                    m_cellAny.color = Color.black;
                    m_toggleCellAny.enable(false);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_STEPS)
                {
                    m_toggleSteps.text = "";
                    m_steps.color = Color.black;
                    m_toggleSteps.enable(false);
                }
            }
            else
            {
                // When stock remains, only the count is redrawn and the toggle re-enabled; the
                // coin threshold from Start plays no part here, and the icon color is left as it
                // was.
                if (id == VELDETOMatch3Model.BOOSTER_CELL_DEL)
                {
                    m_toggleCellDell.text = boosterCount.ToString();
                    m_toggleCellDell.enable(true);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_LINE)
                {
                    m_toggleLine.text = boosterCount.ToString();
                    m_toggleLine.enable(true);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_BOMB)
                {
                    m_toggleBomb.text = boosterCount.ToString();
                    m_toggleBomb.enable(true);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_LIGHTNING)
                {
                    m_toggleLightning.text = boosterCount.ToString();
                    m_toggleLightning.enable(true);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_SWAP_FAR)
                {
                    m_toggleCellAny.text = boosterCount.ToString();
                    m_toggleCellAny.enable(true);
                }
                else if (id == VELDETOMatch3Model.BOOSTER_STEPS)
                {
                    m_toggleSteps.text = boosterCount.ToString();
                    m_toggleSteps.enable(true);
                }
            }
        }
    }
}
