/*
 * Draws an amount of money as a pile of poker chips and flies it between places on the table. A
 * sum is split into chips greedily from the largest price down, using five base values scaled by
 * the poker convention's chpr. The chips are laid out either as side-by-side columns, one per
 * colour, or as one vertical stack. The static stack and stackPlace factories set sum, mode and
 * poker before create() and then position the object. chipSum changes the amount and redraws,
 * while fly moves the stack, or a copy of it, to a target and retires the moving one shortly after
 * it arrives.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Poker;
using SELSALIO.Game.Poker.Convention;


namespace SELSALIO.Game.Poker
{
    public class EVRONIAPokerChipStack : EVRONIAObject
    {
        [SerializeField]
        protected Text              m_text;

        /// <summary>
        /// Vertical distance between stacked chips; chipBetweenSet changes it for the next redraw.
        /// </summary>
        private const float         CHIP_BETWEEN_DEFAULT = 9;
        private const float         LABEL_X0_DEFAULT = -20.0f;
        private const float         LABEL_Y0_DEFAULT = -15.0f;

        protected      float        m_chipBetween = CHIP_BETWEEN_DEFAULT;

        /// <summary>
        /// Base prices by colour index, in the same order as EVRONIAPokerChip.ChipColors;
        /// colorChipPrice scales them.
        /// </summary>
        protected int[]      m_chips = new int[5] { 1, 5, 10, 50, 100 };

        public const float   FLIGHT_BANK = 0.3f;
        public const float   FLIGHT_PLAYER = 0.5f;

        /// <summary>
        /// True gives one column per colour, false gives one vertical stack.
        /// </summary>
        public bool         m_multi;

        public long         m_sum;

        //

        protected ArrayList m_column;

        /// <summary>
        /// The chip objects currently drawn; redraw and clearChips replace this list.
        /// </summary>
        protected ArrayList m_chipObjects;

        public VELDETOPoker     m_poker;

        //

        public static EVRONIAPokerChipStack stack(
            long sum, VELDETOPoker poker,
            bool multi = false,
            Transform parent = null,
            Transform position = null)
        {
            if (parent == null) {
                parent = EVRONIAPokerChipStorage.current.m_field;
            }

            // instantiate pot or stack

            GameObject inst = null;

            // multi picks PokerChipStackPrefab; otherwise it uses the same prefab as stackPlace.
            if (multi) {
                inst =
                    EVRONIAPokerChipStorage
                    .current
                    .PokerChipStackPrefab
                    .instantiate();
            }
            else
            {
                inst =
                    EVRONIAPokerChipStorage
                    .current
                    .PokerChipStackPlacePrefab
                    .instantiate();
            }

            // create object

            EVRONIAPokerChipStack chip_stack = inst.GetComponent<EVRONIAPokerChipStack>();

            // These are set before create(), so anything it runs sees the sum, mode and poker.
            chip_stack.m_multi = multi;
            chip_stack.m_sum = sum;
            chip_stack.m_poker = poker;
            chip_stack.create();

            //

            inst.transform.SetParent(parent);

            // pot or stack
            if (position == null)
            {
                position = EVRONIAPokerChipStorage.current.m_fieldChips;
            }

            // Only the local position is copied, and it is taken relative to the target's own
            // parent.
            chip_stack.transform.localPosition = position.localPosition;

            chip_stack.transform.localScale = Vector3.one;

            return chip_stack;
        }

        public static EVRONIAPokerChipStack stackPlace(
            EVRONIAObject place,
            VELDETOPoker poker,
            int sum = 0)
        {
            Transform parent =  EVRONIAPokerChipStorage.current.m_field;
            EVRONIAPokerChipStorage store = EVRONIAPokerChipStorage.current;

            // instantiate

            GameObject inst =
                store.PokerChipStackPlacePrefab.instantiate();

            EVRONIAPokerChipStack chip_stack = inst.GetComponent<EVRONIAPokerChipStack>();

            chip_stack.m_multi = false;
            chip_stack.m_sum = sum;
            chip_stack.m_poker = poker;
            chip_stack.create();

            //

            inst.transform.SetParent(parent);

            // pot or stack
            RectTransform  chip_stack_place = place.findInParent<RectTransform>("Chips");
            // Uses the world position of the "Chips" transform found among the parents of place.
            chip_stack.transform.position = chip_stack_place.position;

            chip_stack.transform.localScale = Vector3.one;

            return chip_stack;
        }

        protected override void onCreate()
        {
            // The list must exist before redraw, because clearChips walks it.
            m_chipObjects = new ArrayList();
            redraw();
        }


        public void chipBetweenSet(float between)
        {
            m_chipBetween = between;
        }


        public void chipSum(long sum)
        {
            // Visibility is updated before the equality check, so an unchanged sum still shows or
            // hides the stack.
            if (sum <= 0)
            {
                hide();
            }
            else
            {
                show();
            }

            // 0 to -- hide
            
            // before redrawing
            if (sum == m_sum) return;
            
            // cached value
            m_sum = sum;
            
            redraw();
        }
        
        public void chipSum(long sum, bool multi)
        {
            if (sum <= 0)
            {
                hide();
            }
            else
            {
                show();
            }

            // 0 to -- hide
            
            // before redrawing
            if (sum == m_sum) return;
            
            // cached value
            m_sum = sum;
            
            // The mode applies to this redraw only; m_multi is restored afterwards, so the next
            // redraw uses the stored mode. An unchanged sum returns before this point, and multi
            // is then ignored.
            bool old_multi = m_multi;
            m_multi = multi;
            redraw();
            m_multi = old_multi;
        }


        // flies to action player
        public void fly(Transform placer, float delay = 0.0f,
            float duration = 0.5f, bool useClone = true)
        {
            // An empty stack does not fly.
            if (m_sum <= 0)
            {
                return;
            }

            EVRONIAPokerChipStack chip_stack;

            if (useClone)
            {
                // The copy flies under placer.parent while this stack is emptied below.
                chip_stack = this.instantiate<EVRONIAPokerChipStack>(placer.parent);
            } else {
                chip_stack = this;
                this.transform.SetParent(placer.parent);
            }

            // When the move ends, onFlyEnd retires the stack that flew.
            chip_stack.onMoveEnd = onFlyEnd;
            chip_stack.moveTo(placer.localPosition.x, placer.localPosition.y,
                duration, delay, EVRONIATweenBase.Method.EaseIn);

            // put to pot sound

            LGApplication.app().sounds().playPokerClearBets();

            // hide first stack only if cloned one is flying
            if (useClone)
            {
                // Empties and hides this stack; m_sum becomes 0, so any further fly call on it
                // returns at once.
                chipSum(0);
            }
        }

        // flies to given position
        public void fly(Transform parent, Vector3 localPosition,
            float delay = 0.0f, float duration = 0.5f,
            bool useClone = true, bool useSound = true)
        {
            if (m_sum <= 0)
            {
                return;
            }

            EVRONIAPokerChipStack chip_stack;

            if (useClone)
            {
                chip_stack = this.instantiate<EVRONIAPokerChipStack>(parent);
            }
            else
            {
                chip_stack = this;
                this.transform.SetParent(parent);
            }

            // In Unity UI the last sibling is drawn on top of the parent's other children.
            chip_stack.transform.SetAsLastSibling();

            chip_stack.onMoveEnd = onFlyEnd;
            chip_stack.moveTo(localPosition.x, localPosition.y,
                duration, delay, EVRONIATweenBase.Method.EaseIn);


            // put to pot sound

            if (useSound)
            {
                LGApplication.app().sounds().playPokerClearBets();
            }

            // hide first stack only if cloned one is flying
            if (useClone)
            {
                chipSum(0);
            }
        }

        public void retireWithDelay(float delay = 0.1f)
        {
            // Invoke looks up the method by name, so renaming retireStack would stop the
            // retirement without a compile error.
            this.Invoke("retireStack", delay);
        }

        protected void retireStack ()
        {
            retire (true);
        }

        protected void onFlyEnd(MonoBehaviour oo)
        {
            // Retires the object only if the moved object is a chip stack.
            EVRONIAPokerChipStack chip = oo as EVRONIAPokerChipStack;
            
            if (chip != null)
            {
                chip.retireWithDelay();
            }
        }

        protected void retireStackClone(EVRONIAObject c)
        {
        }

        protected void clearChips()
        {
            // Removes each drawn chip through removeChild, then starts a new list.
            for (int i = 0; i < m_chipObjects.Count; i++)
            {
                EVRONIAObject so_chip = m_chipObjects[i] as EVRONIAObject;
                removeChild(so_chip);
            }
            m_chipObjects = new ArrayList();
        }

        // count stack

        protected void redraw()
        {
            // A sum of zero or less clears all chips and hides the stack.
            if (m_sum <= 0)
            {
                clearChips();
                hide();
                return;
            }
            else
            {
                show();
            }

            if (m_text != null)
            {
                // The label is given the sum multiplied by 100.
                m_text.text =
                    LGCommon.moneyFormatted3(
                        (m_sum)*100
                    );
            }

            int color = 0;
            int stack = 0;
            float stack_sum = m_sum;
            int stack_sum_per_color = 0;
            int chips_colors = 0;

            m_column = new ArrayList();

            clearChips();

            // chip prices 1, 5, 10, 50, 100 are scaled by chpr


            for (color = m_chips.Length - 1; color >= 0; color--)
            {
                // Greedy split from the largest price down. Example with chpr 100: 167 gives one
                // 100, one 50, one 10, one 5 and two 1 chips. Any remainder below the smallest
                // price gets no chip.
                int avg_chip = colorChipPrice(color);

                // how many chips in hand

                stack_sum_per_color =
                    Mathf.FloorToInt(stack_sum / avg_chip);

                if (stack_sum_per_color > 0)
                {
                    //
                    chips_colors++;
                }

                stack_sum -= stack_sum_per_color * avg_chip;

                // Counts are added largest colour first; the Reverse below makes each list index
                // equal its colour.
                m_column.Add(stack_sum_per_color);

            }//iter chip sums

            //

            m_column.Reverse();

            // In the multi layout each colour in use becomes a column, centered by x01 = colours /
            // 2 - 0.5. Example with three colours: the columns sit at +1, 0 and -1 chip widths,
            // with the lowest colour on the right.
            if (m_multi)
            {
                // multi chips

                float x01 = chips_colors / 2.0f-0.5f;
                int x = 0;

                for (color = 0; color < m_column.Count; color++)
                {
                    stack_sum_per_color = (int)m_column[color];

                    if (stack_sum_per_color == 0) continue;

                    // Each chip in a column is labelled with the column's total value.
                    string s_money =
                         LGCommon.moneyFormattedPokerShort(
                             colorChipPrice(color)*stack_sum_per_color
                        );

                    for (stack = 0; stack < stack_sum_per_color; stack++)
                    {
                        EVRONIAPokerChip chip =
                            EVRONIAPokerChip.chip(color, transform, s_money);

                        m_chipObjects.Add (chip);

                        float chip_width = chip.m_image.sprite.rect.width;

                        // The column offset comes from x01 times the sprite width, and the height
                        // grows by m_chipBetween per chip.
                        chip.transform.localPosition = new Vector3(
                            (x01-x)*chip_width, stack*m_chipBetween
                        );
                    }

                    x++;

                }//iter chip types

                // The multi layout ends here; the positioning below applies to the single stack
                // only.
                return;
            }
            else
            {
                // one vertical stack

                // revese: last - zero coloured
                for (color = m_column.Count - 1; color >= 0; color--)
                {
                    // Highest colour first, so the largest chips sit at the bottom of the pile.
                    stack_sum_per_color = (int)m_column[color];

                    if (stack_sum_per_color == 0) continue;

                    for (stack = 0; stack < stack_sum_per_color; stack++)
                    {
                        EVRONIAPokerChip chip =
                            EVRONIAPokerChip.chip(color, transform);

                        m_chipObjects.Add (chip);

                    }//iter colors sum stack

                }//iter chip sums
            }

            for (stack = 0; stack < m_chipObjects.Count; stack++)
            {
                EVRONIAPokerChip chip = m_chipObjects[stack] as EVRONIAPokerChip;
                // Chip i is placed i * m_chipBetween above the first one.
                chip.transform.localPosition = new Vector3(
                    0, stack*m_chipBetween
                );

                // add money amount

                if (stack == m_chipObjects.Count - 1)
                {
                    // Only the top chip shows the amount.
                    chip.setText(countView());
                }

            }//iter chip objects

        }//redraw

        /// <summary>
        /// Example: 25300 gives "25K", 1250000 gives "1M", and 9999 is shown in full. A zero
        /// argument means m_sum.
        /// </summary>
        protected string countView(long num = 0)
        {
            if (num == 0)
            {
                num = m_sum;
            }

            if (num > 1)
            {
                num = (int)num;
            }

            if (num == 0)
            {
                return "";
            }

            if (num < 10000)
            {
                return num.ToString();
            }

            if (num < 1000000)
            {
                return (num/1000).ToString()+"K";
            }

            return (num/1000000).ToString()+"M";
        }

        /// <summary>
        /// m_poker's convention must be an VELDETOPokerConvention. The value is the base price times
        /// chpr over 100, in integer math.
        /// </summary>
        protected int colorChipPrice(int color)
        {
            VELDETOPokerConvention Conv = m_poker.m_convention as VELDETOPokerConvention;

            // Example with chpr 200: colour 1 is worth 5 * 200 / 100 = 10.
            return m_chips[color]*Conv.chpr()/100;
        }

    }
}
