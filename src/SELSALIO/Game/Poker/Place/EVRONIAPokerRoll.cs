/*
 * Provides a bet-size slider with min, middle, max, minus and plus buttons. adjust must be called
 * first to set the range and step. Every change from a button, the property or the slider goes
 * through positionSet. positionSet clamps the value to the range, snaps it to the step grid, and
 * turns the minus and plus buttons on or off at the edges. It then sends eventRollChange with the
 * new position.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;


namespace SELSALIO.Game.Poker.Place {
    public class EVRONIAPokerRoll : EVRONIAObject, ILGVPokerRoll {
        /// <summary>
        /// Event path sent on every position change, carrying the snapped position.
        /// </summary>
        static public string eventRollChange = "/event/poker/roll/change";

        public EVRONIAPokerRoll() { }
        //Tworzy obiekt na bazie prefabrykatu
        public static EVRONIAPokerRoll createRoll(EVRONIAObject prefab, EVRONIAObject parent) {
            GameObject roll = prefab.instantiate();
            // Passing false keeps the prefab's local layout under the new parent. GetComponent
            // returns null if the prefab lacks this component.
            roll.transform.SetParent(parent.transform, false);
            return roll.GetComponent<EVRONIAPokerRoll>();
        }

        protected override void onStart() {
            base.onStart();
            // Only the buttons that are assigned get listeners.
            if(m_dec != null) {
                m_dec.onClick.AddListener(onDec);
            }
            if(m_inc != null) {
                m_inc.onClick.AddListener(onInc);
            }
            if(m_min != null) {
                m_min.onClick.AddListener(onMin);
            }
            if(m_middle != null) {
                m_middle.onClick.AddListener(onMiddle);
            }
            if(m_max != null) {
                m_max.onClick.AddListener(onMax);
            }
            // Slider moves go through onValue without a redraw, so the slider's own value is not
            // written back from its callback.
            m_slider.onValueChanged.AddListener((float a) => onValue());
            m_slider.wholeNumbers = true;
        }

        /// <summary>
        /// Removes every listener on these controls, including any added elsewhere.
        /// </summary>
        public void destroy() {
            if(m_dec != null) {
                m_dec.onClick.RemoveAllListeners();
            }
            if(m_inc != null) {
                m_inc.onClick.RemoveAllListeners();
            }
            if(m_min != null) {
                m_min.onClick.RemoveAllListeners();
            }
            if(m_middle != null) {
                m_middle.onClick.RemoveAllListeners();
            }
            if(m_max != null) {
                m_max.onClick.RemoveAllListeners();
            }
            if(m_slider != null) {
                m_slider.onValueChanged.RemoveAllListeners();
            }
        }
        //Ustawia zakres przesuwania suwaka
        public void adjust(int begin, int end, int step) {
            // Sets the range and puts the handle at the start; m_pos is set directly, without
            // sending an event. The middle button is hidden when one step spans the whole range.
            Debug.LogWarning("adjust begin=" + begin + " end=" + end + " step=" + step);
            m_begin = begin; m_end = end; m_step = step;
            m_pos = m_begin;
            m_slider.minValue = begin; m_slider.maxValue = end;
            m_slider.normalizedValue = 0;
            if(m_middle != null) {
                if(m_step == end - begin) {
                    m_middle.gameObject.SetActive(false);
                }
                else {
                    m_middle.gameObject.SetActive(true);
                }
            }
        }

        public int position {
            get {
                return m_pos;
            }
            set {
                positionSet(value);
            }
        }
        //Ustawia suwak na wskazaną wartość
        protected void positionSet(int value, bool isRedraw = true) {
            m_pos = value;
            if(value >= m_end) {
                m_pos = m_end;
                m_inc.enabled = false;
                m_inc.interactable = false;
            }
            else {
                m_inc.enabled = true;
                m_inc.interactable = true;
            }

            if(value <= m_begin) {
                m_pos = m_begin;
                m_dec.enabled = false;
                m_dec.interactable = false;
            }
            else {
                m_dec.enabled = true;
                m_dec.interactable = true;
            }
            var diff = m_pos - m_begin;
            diff = Mathf.RoundToInt(diff / m_step) * m_step;
            m_pos = diff + m_begin;
            if(m_pos > m_end) {
                m_pos = m_end;
            }
            // Slider callbacks pass false so the slider is not set again.
            if(isRedraw) {
                m_slider.value = m_pos;
            }
            eventSend(eventRollChange, m_pos);
        }

        public void setActive(bool val) {
            // Logs only on activation and then shows or hides the whole object.
            if(val) {
                Debug.Log("Roll active");
            }
            this.gameObject.SetActive(val);
        }

        //Obsługa przycisku "MIN"
        void onMin() {
            this.position = m_begin;
        }

        //Obsługa przycisku "PŚ"
        void onMiddle() {
            // (begin+end)/2 is already integer division, so with a range of 0 to 100, mid is 50.
            // The candidates add or remove mid's remainder by the step, and positionSet snaps the
            // chosen one again.
            var mid = Mathf.RoundToInt((m_begin + m_end) / 2);
            var b = mid + ((mid) % m_step);
            var c = mid - ((mid) % m_step);
            if((mid - b) > (c - mid)) {
                this.position = c;
            }
            else {
                this.position = b;
            }
        }

        //Obsługa przycisku "MAX"
        void onMax() {
            this.position = m_end;
        }

        //Obsługa przycisku "-"
        void onDec() {
            // Stepping past either end is clamped to m_begin or m_end by positionSet.
            this.position = m_pos - m_step;
        }

        //Obsługa przycisku "+"
        void onInc() {
            this.position = m_pos + m_step;
        }

        //Zdarzenie wywoływane przy przesuwaniu suwaka
        void onValue() {
            // Rounds the slider's float to an int before clamping and snapping.
            positionSet(Mathf.RoundToInt(m_slider.value), false);
        }

        [SerializeField]
        protected Button m_dec = null;

        [SerializeField]
        protected Button m_inc = null;

        [SerializeField]
        protected Button m_min = null;

        [SerializeField]
        protected Button m_middle = null;

        [SerializeField]
        protected Button m_max = null;

        [SerializeField]
        protected Slider m_slider = null;

        /// <summary>
        /// Range and step come from adjust; m_pos holds the last clamped and snapped position.
        /// </summary>
        protected int m_begin;
        protected int m_end;
        protected int m_step;
        protected int m_pos;
    }
}
