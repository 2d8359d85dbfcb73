/*
 * Runs the modal that decides who moves first in nardi. Each player has one die, the higher value
 * wins, and equal values lead to another round. Callers report offers, turns and known values
 * through the public methods, which set flags in a queue of per-round bit sets (m_states) and
 * append values to two lists. Dice start and stop events update the first round's flags. A
 * scheduled timer reads only the first round: it animates the die that is due, then announces a
 * retry or a winner, drops a retried round after a wait, and hides the modal some time after a
 * win. Showing and hiding adjust the game's m_animate counter and start or stop the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Modal;

namespace SELSALIO.Game.Nardi
{
    public class EVRONIANardiFirstDice : EVRONIAGameModal
    {
        
        /// <summary>
        /// One prefab serves both dice, which are created in onAwake under the Dice1 and Dice2
        /// children.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject dicePrefab;

        /// <summary>
        /// Holds one flag set per round. Index 0 is the round the timer displays, and the last
        /// entry is the one that incoming reports update. A retry appends a new entry, so later
        /// reports go to the next round.
        /// </summary>
        private List<LGNardiFirstDiceState> m_states;

        [SerializeField]
        protected Text m_title;
        [SerializeField]
        protected Text m_title1;
        [SerializeField]
        protected Text m_title2;

        [SerializeField]
        protected Text m_message;

        private EVRONIABoardDice m_dice1;
        private EVRONIABoardDice m_dice2;
        /// <summary>
        /// Die values per round, in the same order as m_states. The timer reads the first value of
        /// each list, and a finished retry removes it.
        /// </summary>
        private List<int> m_dice1Values;
        private List<int> m_dice2Values;
        /// <summary>
        /// Player places for die 1 (high priority) and die 2 (low priority), used for the nicknames
        /// in the message and titles.
        /// </summary>
        private VELDETOGamePlace m_place1;
        private VELDETOGamePlace m_place2;

        /// <summary>
        /// Timer times at which a retry or a win was announced. The timer waits 2 or 3 units past
        /// these values before acting.
        /// </summary>
        float m_retryTime;
        float m_winTime;
        /// <summary>
        /// This must be set before the modal is shown or hidden, because both change its m_animate
        /// counter.
        /// </summary>
        [System.NonSerialized]
        public VELDETONardi m_nardi;

        /// <summary>
        /// Starts with one empty round, creates both dice hidden, sets the default texts and
        /// subscribes to the dice start and stop events, which onHideModal unsubscribes.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();
            m_states = new List<LGNardiFirstDiceState>();
            m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateNone);

            m_dice1 = EVRONIABoardDice.dice(dicePrefab, find<RectTransform>("Dice1"), this, find<RectTransform>("Dice1"), 1);
            // Die 1 belongs to the high-priority player and die 2 to the low-priority one,
            // matching m_dice1Values/m_place1 and m_dice2Values/m_place2.
            m_dice2 = EVRONIABoardDice.dice(dicePrefab, find<RectTransform>("Dice2"), this, find<RectTransform>("Dice2"), 2);
            m_dice1.Hide();
            m_dice2.Hide();

            bringSubviewToFront(m_dice1);
            bringSubviewToFront(m_dice2);


            m_dice1Values = new List<int>();
            m_dice2Values = new List<int>();

            m_title.text = localizable("nardi.nardi_first_dice_title", "Nardi First Dice");
            m_message.text = localizable("nardi.nardi_first_dice_message_waiting", "Waiting...");
            if(m_title1 != null)
                m_title1.text = "";
            if(m_title2 != null)
                m_title2.text = "";
            

            clean();

            eventSign("LG_EVENT_ROLL_DICE_START", startRollingDice);
            eventSign("LG_EVENT_ROLL_DICE_STOP", stopRollingDice);



        }

          /// <summary>
          /// Undoes onShowModal and more: it lowers m_animate, stops the timer and dice event
          /// handlers, clears all rounds and values, and destroys both dice.
          /// </summary>
          protected override void onHideModal()
        {
            m_nardi.m_animate--;

            eventUnsign("LG_EVENT_ROLL_DICE_START", startRollingDice);
            eventUnsign("LG_EVENT_ROLL_DICE_STOP", stopRollingDice);
            eventUnsign("EVRONIANardiFirstDice"+gameObject.name, onTimer2);
            eventUnschedule("EVRONIANardiFirstDice"+gameObject.name);
            
            m_states.Clear();
            m_dice1.destroy();
            m_dice2.destroy();
            m_dice1Values.Clear();
            m_dice2Values.Clear();

            clean();

        }

        /// <summary>
        /// Raises m_animate while the modal is up and schedules onTimer2 under an event name that
        /// includes this game object's name, so several instances keep separate timers.
        /// </summary>
        protected override void onShowModal()
        {
            m_nardi.m_animate++;

           
                    eventSign("EVRONIANardiFirstDice"+gameObject.name, onTimer2);
                    eventSchedule("EVRONIANardiFirstDice"+gameObject.name, 0, 1000, 1000, this);
            

        }

        /// <summary>
        /// Blanks the message and resets both announcement times. It runs at wake, on hide and when
        /// a retried round is dropped.
        /// </summary>
        private void clean()
        {
            m_message.text = "";
            m_retryTime = 0f;
            m_winTime = 0f;
        }

        /// <summary>
        /// Bit flags, so one round can hold several at once. None is 0, so a round that holds only
        /// None tests as having no flags set.
        /// </summary>
        private enum LGNardiFirstDiceState
        { 
            LGNardiFirstDiceStateNone               = 0x0000,
            LGNardiFirstDiceStateHighPriorityOffer  = 0x0002,
            LGNardiFirstDiceStateLowPriorityOffer   = 0x0004,
            LGNardiFirstDiceStateHighPriorityTurn   = 0x0008,
            LGNardiFirstDiceStateDice1Started       = 0x0010,
            LGNardiFirstDiceStateDice1Stopped       = 0x0020,
            LGNardiFirstDiceStateLowPriorityTurn    = 0x0040,
            LGNardiFirstDiceStateDice2Started       = 0x0080,
            LGNardiFirstDiceStateDice2Stopped       = 0x0100,
            LGNardiFirstDiceStateRetry              = 0x0200,
            LGNardiFirstDiceStateWin              = 0x0400,

        };

        /// <summary>
        /// OR sets the flag on the newest round and leaves it set if it is already there.
        /// </summary>
        private void addToLastState(LGNardiFirstDiceState state)
        { 
            LGNardiFirstDiceState last = m_states.Last();
            last |= state;
            m_states[m_states.Count - 1] = last;
        }

        /// <summary>
        /// XOR toggles the flag, so it clears the flag only if it is set. For example, removing
        /// HighPriorityOffer from 0x0002 gives 0, but from 0x0000 it gives 0x0002.
        /// </summary>
        private void delFromLastState(LGNardiFirstDiceState state)
        {
            LGNardiFirstDiceState last = m_states.Last();
            last ^= state;
            m_states[m_states.Count - 1] = last;
        }

        private void setLastState(LGNardiFirstDiceState state)
        {
            m_states[m_states.Count - 1] = state;
        }

        /// <summary>
        /// Same as the last-round helpers but on index 0, the round the timer displays. The dice
        /// events drive these.
        /// </summary>
        private void addToFirstState(LGNardiFirstDiceState state)
        { 
            LGNardiFirstDiceState first = m_states.First();
            first |= state;
            m_states[0] = first;
        }

        /// <summary>
        /// Also XOR, so the same toggle rule applies to the first round.
        /// </summary>
        private void delFromFirstState(LGNardiFirstDiceState state)
        {
            LGNardiFirstDiceState first = m_states.First();
            first ^= state;
            m_states[0] = first;
        }
        private void setFirstState(LGNardiFirstDiceState state)
        {
            m_states[0] = state;
        }

        /// <summary>
        /// Marks the newest round as an offer to the high-priority player and remembers the place.
        /// turnFirstDice runs only when the place's exact type is VELDETONardiPlaceMy; a subclass
        /// would not match GetType().
        /// </summary>
        public void highPriorityOffer(VELDETOGamePlace place)
        { 
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer);
            m_place1 = place;
            if(place.GetType() == typeof(SELSALIO.Game.Nardi.Place.VELDETONardiPlaceMy))
                (place as SELSALIO.Game.Nardi.Place.VELDETONardiPlaceMy).turnFirstDice();

            if(!isShowModal())
                showModal();

        }

        public void lowPriorityOffer(VELDETOGamePlace place)
        {
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer);
            m_place2 = place;
            if(!isShowModal())
                showModal();
        }

        /// <summary>
        /// Swaps the offer flag for the turn flag on the newest round and records the value. With
        /// retry, a fresh empty round is appended after that, so this value stays with the current
        /// round and later reports go to the next one.
        /// </summary>
        public void highPriorityTurnWithValue(int value, bool retry, VELDETOGamePlace place)
        {
            delFromLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer);
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn);
            if(retry)
                m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateNone); 

            m_dice1Values.Add(value);

        }

        /// <summary>
        /// Mirror of the high-priority version for die 2, using the low-priority offer and turn
        /// flags and m_dice2Values.
        /// </summary>
        public void lowPriorityTurnWithValue(int value, bool retry, VELDETOGamePlace place)
        {
            delFromLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer);
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);
            if(retry)
                m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateNone); 

            m_dice2Values.Add(value);
        }

        /// <summary>
        /// The event's m_data must box an int die number. Die 1 moves the first round from
        /// HighPriorityTurn to Dice1Started and plays a sound, and die 2 moves it from
        /// LowPriorityTurn to Dice2Started. Any other number changes nothing.
        /// </summary>
        private void startRollingDice(LGEvent e)
        {
            int number = (int)e.m_data;
            if(number == 1)            
            {
                LGApplication.app().sounds().playNardiGoFirst(0f, 1f);

                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started);
               

            }
            else if(number == 2)
            { 
                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started);
            
            }

        }

        /// <summary>
        /// Moves the first round from Started to Stopped for the given die and brings that die in
        /// front of the other subviews.
        /// </summary>
        private void stopRollingDice(LGEvent e)
        {
            int number = (int)e.m_data;
            if(number == 1)            
            {
                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped);


                bringSubviewToFront(m_dice1);
            }
            else if(number == 2)
            { 
                delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started);
                addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped);
                bringSubviewToFront(m_dice2);
            }
        }

        /// <summary>
        /// Used when die 1's value is already known. It replaces the newest round's flags with
        /// Dice1Stopped alone, sets the die with rollTo (the timer uses animationRollTo), and opens
        /// the modal if needed.
        /// </summary>
        public void setHighPriorityDiceWithValue(int value, VELDETOGamePlace place)
        { 
            
            setLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped);

            m_place1 = place;
            m_dice1Values.Add(value);

            if(m_dice1 != null)
                m_dice1.rollTo(value);


            if(!isShowModal())
                showModal();
            
        }

        /// <summary>
        /// The die 2 value is only stored here; the die itself is animated later by the timer.
        /// </summary>
        public void setLowPriorityDiceWithValue(int value, VELDETOGamePlace place)
        {
            
            // This shows the low-priority player as due to roll. It adds to the last entry, so
            // calling it after setHighPriorityDiceWithValue keeps the Dice1Stopped flag.
            addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);
            m_place2 = place;
            m_dice2Values.Add(value);

            if(!isShowModal())
                showModal();
        }
       
        /// <summary>
        /// Each tick reads the first round once and takes at most one of three branches:
        /// HighPriorityTurn animates die 1 and asks player 1 to roll, Dice1Stopped with
        /// LowPriorityTurn does the same for die 2 and player 2, and Dice2Stopped compares the
        /// values. Because of this order, a round that still has HighPriorityTurn set never reaches
        /// the comparison.
        /// </summary>
        private void onTimer2(LGEvent e)
        {
            // time counts from m_timeShow, divided by 1000, and the waits of 2 and 3 below are in
            // these units.
            float time = (LGCommon.now() - m_timeShow)/1000f;
           
            LGNardiFirstDiceState first = m_states.First();

            // A missing value reads as 0, so a die with no value yet is animated to 0.
            int value1 = 0;
            if(m_dice1Values.Count > 0)
                value1 = m_dice1Values.First();

            int value2 = 0;
            if(m_dice2Values.Count > 0)
                value2 = m_dice2Values.First();

            if((first & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn) != 0)
            { 
                if(m_dice1 != null)    
                    m_dice1.animationRollTo(value1);
                m_message.text = localizable("nardi.nardi_first_dice_message_roll", "") + m_place1.m_user.m_user.m_nick + "!";

                if(m_title1 != null && m_place1 != null)
                    m_title1.text =  m_place1.m_user.m_user.m_nick;
                if(m_title2 != null && m_place2 != null)
                    m_title2.text =  m_place2.m_user.m_user.m_nick;

            }
            else if((first & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped) != 0 &&
                (first & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn) != 0)
            { 
                if(m_dice2 != null)    
                    m_dice2.animationRollTo(value2);
                m_message.text = localizable("nardi.nardi_first_dice_message_roll", "") + m_place2.m_user.m_user.m_nick + "!";   

                if(m_title1 != null && m_place1 != null)
                    m_title1.text =  m_place1.m_user.m_user.m_nick;
                if(m_title2 != null && m_place2 != null)
                    m_title2.text =  m_place2.m_user.m_user.m_nick;
            }
            else if((first & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped) != 0)
            {   
                // For example, 4 against 4 marks the round Retry, 5 against 3 announces player 1,
                // and 2 against 6 announces player 2. A win wipes every round and value and leaves
                // a single Win entry, which drops any queued rounds.
                if(value1 == value2)
                {
                    m_message.text = localizable("nardi.nardi_first_dice_message_retry", "Retry");
                    m_retryTime = time;
                    setFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateRetry);

                }
                else if(value1 > value2)
                {
                    m_message.text = localizable("nardi.nardi_first_dice_message_win","") + m_place1.m_user.m_user.m_nick + "!";
                    m_winTime = time;
                    m_states.Clear();
                    m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateWin);
                    m_dice1Values.Clear();
                    m_dice2Values.Clear();
                }
                else
                {
                    m_message.text = localizable("nardi.nardi_first_dice_message_win", "") + m_place2.m_user.m_user.m_nick + "!";
                    m_winTime = time;
                    m_states.Clear();
                    m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateWin);
                    m_dice1Values.Clear();
                    m_dice2Values.Clear();
                }

                
            }

          // Tests the flags read at the start of the tick, so a Retry or Win set above takes
          // effect from the next tick. Two units after a retry, the round and its two values are
          // removed, which exposes the next round if a retry report appended one, and both dice
          // are hidden.
          if((first & LGNardiFirstDiceState.LGNardiFirstDiceStateRetry) != 0)
            {
                if(m_retryTime + 2 <= time)
                {
                    clean();
                    m_states.RemoveAt(0);
                    m_dice1Values.RemoveAt(0);
                    m_dice2Values.RemoveAt(0);
                    m_dice1.Hide();
                    m_dice2.Hide();
                    m_message.text = localizable("nardi.nardi_first_dice_message_waiting", "Waiting...");
                }
            }
          else if(first == LGNardiFirstDiceState.LGNardiFirstDiceStateWin && m_winTime + 3 <= time)
            {
                hideModal();
            }
            

        }

        /// <summary>
        /// Lists the rounds from first to last, each as its flag names followed by " | ".
        /// </summary>
        private string print()
        {
            string message = "";
            foreach(LGNardiFirstDiceState state in m_states)
            {
                message += print(state) + " | ";
            }
            return message;
        }

        /// <summary>
        /// Appends the name of each set flag followed by ';', in enum order. A round holding only
        /// None gives an empty string.
        /// </summary>
        private string print(LGNardiFirstDiceState state)
        { 
            string str = "";
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer) != 0)
            { 
                str += "LGNardiFirstDiceStateHighPriorityOffer;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer) != 0)
            { 
                str += "LGNardiFirstDiceStateLowPriorityOffer;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn) != 0)
            { 
                str += "LGNardiFirstDiceStateHighPriorityTurn;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started) != 0)
            { 
                str += "LGNardiFirstDiceStateDice1Started;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped) != 0)
            { 
                str += "LGNardiFirstDiceStateDice1Stopped;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn) != 0)
            { 
                str += "LGNardiFirstDiceStateLowPriorityTurn;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started) != 0)
            { 
                str += "LGNardiFirstDiceStateDice2Started;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped) != 0)
            { 
                str += "LGNardiFirstDiceStateDice2Stopped;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateRetry) != 0)
            { 
                str += "LGNardiFirstDiceStateRetry;";
            }
            if((state & LGNardiFirstDiceState.LGNardiFirstDiceStateWin) != 0)
            { 
                str += "LGNardiFirstDiceStateWin;";
            }
            return str;
        }
    }
}
