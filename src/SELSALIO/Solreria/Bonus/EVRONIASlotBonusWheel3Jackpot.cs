/*
 * Runs a three-wheel jackpot bonus round on top of a slot. A bonus-init event carrying this bonus
 * id starts a "start" request; the reply supplies the sector values of the three wheels and the
 * bet, and fillWheels labels the sectors, places jackpot markers and parks the wheels. The spin
 * button sends a "spin" request, and its reply gives the sector each wheel must stop on. spinStart
 * then sets up a constant-speed phase and a braking phase per wheel, and Update animates them
 * frame by frame. When the last wheel stops, animWin shows the result and schedules bonusExit,
 * which resets the wheels and reports the win and level through events.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Solreria.Slots;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Solreria.Bonus
{
    /// <summary>
    /// Unity component that owns the bonus wheels' visuals, lamps, pointer and server exchange; it
    /// is created and retired through the onCreate/onRetire overrides of its base object.
    /// </summary>
    public class EVRONIASlotBonusWheel3Jackpot : EVRONIAObject, ILGVSlotBonus
    {
        /// <summary>
        /// Slot that provides the model (m_modelSlot) and the sound player used throughout the
        /// round.
        /// </summary>
        [SerializeField]
        protected LGWSlot m_slot = null;
        [SerializeField]
        protected Image m_bgBonus = null;
        [SerializeField]
        protected Sprite m_spriteBgBonus = null;
        /// <summary>
        /// Context of this object cast to the slot template; it is only used to read the game
        /// handle.
        /// </summary>
        protected LGASlotTemplate m_lgaSlot = null;
        protected VELDETOSlotModel m_model = null;
        protected LGData m_bonus = null;
        protected string m_handle;
        protected int m_id;
        protected string m_actions;
        protected long m_win;
        protected int m_step;

        protected int m_steps = 1; // количество спинов в бонусе

        /// <summary>
        /// Clones of the jackpot marker keyed by (wheel index, sector index). fillWheels fills it,
        /// animWin plays the entry of each landed sector, and bonusExit destroys the clones and
        /// empties it.
        /// </summary>
        protected Dictionary<(int wheel, int index), Animator> m_animatorsJackpot = null;

        [SerializeField]
        protected Sprite m_lampNormal = null;
        [SerializeField]
        protected Sprite m_lampFlash = null;
        [SerializeField]
        protected Image[] m_lampsImage = null;

        [SerializeField]
        protected Animator m_winAnimator = null;
        [SerializeField]
        protected GameObject m_winObject = null;
        [SerializeField]
        protected Text m_txtWin = null; // поле, куда выводится общий выигрыш бонуса
        [SerializeField]
        protected LGGameButton m_btnSpin = null;
        [SerializeField]
        protected List<Text> m_textIn = null; // тексты выигрышей, которые записаны на первом колесе
        protected Color m_textInColor;
        [SerializeField]
        protected List<Text> m_textMiddle = null; // тексты выигрышей, которые записаны на втором колесе
        protected Color m_textMiddleColor;
        [SerializeField]
        protected List<Text> m_textOut = null; // тексты выигрышей, которые записаны на третьем колесе
        protected Color m_textOutColor;
        /// <summary>
        /// Built-in default sector values. onScriptStart replaces all three lists with the server's
        /// data before the wheels are filled. A value of 10 marks a jackpot sector everywhere in
        /// this class.
        /// </summary>
        protected List<int> m_pointsOut = new List<int>() { 10, 2, 3, 4, 5, 2, 3, 4, 5, 2, 3, 4, 5, 2, 3, 4, 5, 2, 3, 4, 5, 2, 3, 4, 5, 2, 3, 4, 5, 2, 3, 4, 5, 2, 3, 4 };  // множитель третьего колеса, Jackpot будет отвечать за суммируемое второе колесо
        protected List<int> m_pointsMiddle = new List<int>() { 10, 2, 3, 4, 2, 3, 4, 2, 3, 4, 2, 3, 4, 2, 3, 4, 2, 3, 4, 2, 3, 4, 2, 3 };  // множитель второго колеса, Jackpot будет отвечать за третье колесо
        protected List<int> m_pointsIn = new List<int>() { 10, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1 };  // значение первого колеса, Jackpot будет отвечать за второе колесо
        [SerializeField]
        protected Transform[] m_wheel = null; // массив крутящихся колес
        [SerializeField]
        protected Transform[] m_jackpots = null; // массив анимаций выигрыша, которые размещаются непосредственно на колесах
        [SerializeField]
        protected Transform m_pointer = null; // поинтер, который отпружинивает на стопе последнего колеса
        [SerializeField, Header("максимальный угол отклонения поинтера")]
        protected int m_pointerAngleMax = -14;
        /// <summary>
        /// Per-wheel run state, indexed 0 = inner, 1 = middle, 2 = outer. Elements start as Wait
        /// because Wait is 0. Update only moves wheels in Spin, and flashLamps picks its pattern
        /// from these states.
        /// </summary>
        public StateWheel[] m_stateWheel = new StateWheel[3]; // массив состояний колес
        public enum StateWheel
        {
            Wait = 0,
            Spin = 1
        }
        // отладочные поля
        [SerializeField, Header("тестовые индексы колес на спин")]
        protected InputField[] m_inputIndex = null;

        // изменяемые по ходу кода
        protected int m_bet;
        protected LGData m_infoData;
        protected LGData m_levelData;
        // переменные колес
        protected float[] timeCurrent = new float[3];
        protected float[] timeBraking = new float[3];
        /// <summary>
        /// Cruise speed of each wheel in degrees per millisecond; it is held for the whole first
        /// phase.
        /// </summary>
        protected float[] v0 = new float[3];
        /// <summary>
        /// Current speed of each wheel. It equals v0 while cruising and is reduced frame by frame
        /// while braking.
        /// </summary>
        protected float[] v = new float[3];
        /// <summary>
        /// Computed together with v0 in spinStart; the braking in Update derives its own
        /// deceleration from the remaining distance instead.
        /// </summary>
        protected float[] a = new float[3];
        /// <summary>
        /// Angle at which a wheel stops cruising and starts braking.
        /// </summary>
        protected float[] s1 = new float[3];
        /// <summary>
        /// Angle at which a wheel is considered stopped; it always lies 720 degrees past s1.
        /// </summary>
        protected float[] s2 = new float[3];
        protected float[] t3 = new float[3];
        /// <summary>
        /// Current rotation of each wheel in degrees. At rest it equals m_lastIndex times the
        /// sector angle, and spinStart relies on this to land exactly on the target sector.
        /// </summary>
        protected float[] angleWheel = new float[3];
        /// <summary>
        /// Target sector of each wheel, taken from the server's spin reply (or forced in test
        /// mode).
        /// </summary>
        protected int[] m_reelIndex = new int[3];
        /// <summary>
        /// Sector each wheel currently rests on. fillWheels sets it to i + 3, Update sets it when a
        /// wheel stops, and bonusExit sets it to 0.
        /// </summary>
        protected int[] m_lastIndex = new int[3];
        /// <summary>
        /// Number of sectors per wheel; fillWheels overwrites it with the sizes of the point lists.
        /// </summary>
        protected int[] m_sectorCount = new int[3] { 16, 24, 36 };
        protected bool m_isFlashNow = false; // для таймера, который инвертит спрайты ламп
        protected bool m_isFlashOdden;
        /// <summary>
        /// Tick counter for the idle lamp cycle. It wraps to 0 after 100000 so the modulo pattern
        /// keeps cycling.
        /// </summary>
        protected int countFlash;
        protected static int j = 100;

        [SerializeField]
        protected EVRONIASlotCoinJumpManager m_coins = null;
        // поинтер
        protected float anglePointer;

        /// <summary>
        /// Binds to the slot and model, blanks every sector label, starts with a fresh marker
        /// dictionary and subscribes to the bonus-init event. Nothing is shown until a matching
        /// init event arrives.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();
            m_lgaSlot = m_context as LGASlotTemplate;
            m_model = m_slot.m_modelSlot;
            m_handle = m_lgaSlot.gameHandle();
            m_id = VELDETOSlotModel.BONUS_TYPE_JACKPOT_WHEEL_THREE;
            m_step = 0;
            foreach (Text text in m_textIn)
            {
                if (text != null)
                    text.text = "";
            }
            foreach (Text text in m_textMiddle)
            {
                if (text != null)
                    text.text = "";
            }
            foreach (Text text in m_textOut)
            {
                if (text != null)
                    text.text = "";
            }
            m_animatorsJackpot = new Dictionary<(int wheel, int index), Animator>();
            if (m_winObject != null)
                m_winObject.SetActive(false);
            // Fallback bet until onScriptStart reads the server's value.
            m_bet = 2000;

            //event
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
            // Lamp animation ticks every 0.5 s, starting 0.5 s after creation; flashLamps itself
            // does nothing while the bonus is hidden.
            InvokeRepeating("flashLamps", 0f + 0.5f, 0.5f);
            return;
        }

        /// <summary>
        /// Unsubscribes from the init event before the base retire, so a late event cannot restart
        /// a retired bonus.
        /// </summary>
        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            // Cancels every pending Invoke on this component: the lamp timer, delayed wheel starts
            // and a scheduled bonusExit.
            CancelInvoke();
            base.onRetire();
        }

        /// <summary>
        /// The same init event serves several bonus types; only a payload equal to this bonus id
        /// (the three-wheel jackpot type) starts this round.
        /// </summary>
        protected void onBonusInit(LGEvent e)
        {
            if (m_id == (int)e.m_data)
            {
                bonusStart();
            }
        }

        /// <summary>
        /// Sends the "start" step with user id, bonus id, session key, model handle and log id to
        /// the model's script URL. The reply arrives in onScriptStart.
        /// </summary>
        protected void bonusStart()
        {
            LGData data = new LGData("data");
            data.nodeAdd("user");
            data.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            data.attrAdd("user.act", "bonus");
            data.attrAdd("user.bonus_id", m_id);
            data.attrAdd("user.step", "start");
            data.attrAdd("user.key", LGApplication.app().session().key());
            data.attrAdd("user.handle", m_model.handle());
            data.attrAdd("user.log_id", m_model.logId());
            LGApplication.app().session().httpSend(m_model.scriptUrl(), data, onScriptStart);
        }

        /// <summary>
        /// Handles the start reply: it enables the spin button, loads the three wheels' sector
        /// values and the bet, then builds the wheels.
        /// </summary>
        protected void onScriptStart(LGEvent e)
        {
            var dataHttp = e.m_data as LGHttpData;
            var responseData = dataHttp.responseData();
            Debug.LogWarning("jackpot game onScriptStart data=" + responseData.toPrettyString());
            m_btnSpin.setActive(true);
            m_btnSpin.m_btn.interactable = true;
            var infoData = responseData.node("info");

            // Each wheel arrives as a comma-separated list where "j" marks a jackpot sector;
            // replacing it with "10" turns the marker into the value 10 that the rest of the class
            // tests for. For example, "1,j,2" becomes [1, 10, 2].
            var arrIndex1 = infoData.attrStr("wheel1").Replace("j", "10").Split(",");
            var arrIndex2 = infoData.attrStr("wheel2").Replace("j", "10").Split(",");
            var arrIndex3 = infoData.attrStr("wheel3").Replace("j", "10").Split(",");
            m_pointsIn = LGCommon.arrayToListInt(arrIndex1);
            m_pointsMiddle = LGCommon.arrayToListInt(arrIndex2);
            m_pointsOut = LGCommon.arrayToListInt(arrIndex3);
            // Integer division, so the server's bet is scaled down by 100 and any remainder is
            // dropped; for example, 2050 becomes 20.
            m_bet = infoData.attrInt("bet") / 100;

            // Must run after the point lists and bet are set, because labels and marker positions
            // are derived from them.
            fillWheels();
        }

        /// <summary>
        /// Shows the bonus, labels every sector, clones a jackpot marker onto each jackpot sector
        /// and parks the wheels at staggered start angles. Each label list must not be longer than
        /// its point list, because labels are indexed into the points.
        /// </summary>
        protected void fillWheels()
        {

            if (m_bgBonus != null)
            {
                m_bgBonus.gameObject.SetActive(true);
                if (m_spriteBgBonus != null)
                {
                    m_bgBonus.sprite = m_spriteBgBonus;
                }
            }

            // бонус привязали к слоту, поэтому нужно его глобально показать
            show();

            // проверяем на наличие инпутов с id колес и заполняем их значением -1
            if (m_inputIndex.Length == 3)
            {
                // Resetting the debug inputs to -1 makes spin send no forced indices unless
                // someone types non-negative values.
                m_inputIndex[0].text = "-1";
                m_inputIndex[1].text = "-1";
                m_inputIndex[2].text = "-1";
            }

            // записываем кол-во секторов на каждом колесе
            m_sectorCount[0] = m_pointsIn.Count;
            // Sector counts follow the server's lists, so wheels of any size work as long as the
            // art matches.
            m_sectorCount[1] = m_pointsMiddle.Count;
            m_sectorCount[2] = m_pointsOut.Count;

            // записываем количество выигрышей на каждом колесе
            for (int i = 0; i < m_textIn.Count; i++)
            {
                if (m_textIn[i] == null)
                    continue;
                // Inner sectors show money (value × bet, shortened), while middle and outer show
                // multipliers. With bet 20, an inner value of 2 displays as the short form of 40.
                // Jackpot sectors are blanked because the marker clone stands in for them.
                m_textIn[i].text = VELDETOSlotUtil.moneyShort(m_pointsIn[i] * m_bet);
                if (m_pointsIn[i] == 10)
                {
                    m_textIn[i].text = "";
                }
            }
            for (int i = 0; i < m_textMiddle.Count; i++)
            {
                if (m_textMiddle[i] == null)
                    continue;
                m_textMiddle[i].text = m_pointsMiddle[i].ToString() + "x";
                if (m_pointsMiddle[i] == 10)
                {
                    m_textMiddle[i].text = "";
                }
            }
            for (int i = 0; i < m_textOut.Count; i++)
            {
                if (m_textOut[i] == null)
                    continue;
                m_textOut[i].text = m_pointsOut[i].ToString() + "x";
                if (m_pointsOut[i] == 10)
                {
                    m_textOut[i].text = "";
                }
            }

            // записаваем креты на колеса
            m_animatorsJackpot = new Dictionary<(int, int), Animator>();

            // Each wheel has its own marker template at the same index in m_jackpots.
            for (int i = 0; i < m_wheel.Length; i++)
            {
                Transform wheel = m_wheel[i];
                Transform jackPot = m_jackpots[i];
                float angle = 360 / 10;
                List<int> wheelPoints = m_pointsIn;


                if (i == 0)
                {
                    // Float division gives the exact sector angle; for example, 24 sectors gives
                    // 15 degrees.
                    angle = (float)(360 / (float)m_pointsIn.Count);
                    wheelPoints = m_pointsIn;
                }

                if (i == 1)
                {
                    angle = (float)(360 / (float)m_pointsMiddle.Count);
                    wheelPoints = m_pointsMiddle;
                }

                if (i == 2)
                {
                    angle = (float)(360 / (float)m_pointsOut.Count);
                    wheelPoints = m_pointsOut;
                }

                for (int j = 0; j < wheelPoints.Count; j++)
                {
                    if (wheelPoints[j] == 10)
                    {
                        // Turning the wheel to sector j before cloning places the clone where
                        // sector j sits under the template's position.
                        wheel.localEulerAngles = new Vector3(0, 0, j * angle);
                        // Passing true keeps the clone's world pose while parenting it to the
                        // rotated wheel, so it stays attached to sector j as the wheel turns.
                        Component obj = Instantiate(jackPot, wheel, true);
                        obj.gameObject.SetActive(true);

                        Animator animator = obj.GetComponent<Animator>();
                        // Key is (wheel, sector), so animWin can look up the marker of the landed
                        // sector directly.
                        m_animatorsJackpot.Add((i, j), animator);
                    }
                }
                // The template is hidden after cloning; the clones are activated individually
                // above.
                jackPot.gameObject.SetActive(false);
            }

            // Parks each wheel at sector i + 3. With 16 inner sectors, this gives 3 / 16 × 360 =
            // 67.5 degrees, which keeps angleWheel consistent with m_lastIndex for spinStart.
            for (int i = 0; i < m_wheel.Length; i++)
            {
                Transform wheel = m_wheel[i];
                float visiblePicture = 10;

                if (i == 0)
                {
                    visiblePicture = m_pointsIn.Count;
                }

                if (i == 1)
                {
                    visiblePicture = m_pointsMiddle.Count;
                }

                if (i == 2)
                {
                    visiblePicture = m_pointsOut.Count;
                }

                m_lastIndex[i] = (i + 3);
                // visiblePicture is a float, so the division is not truncated.
                angleWheel[i] = m_lastIndex[i] / visiblePicture * 360;
                wheel.localEulerAngles = new Vector3(0, 0, angleWheel[i]);
            }

        }


        #region Lamps

        /// <summary>
        /// Timer callback for the decorative lamps. The pattern depends on which wheels are
        /// spinning, and nothing happens while hidden or when any lamp sprite or the image array is
        /// missing.
        /// </summary>
        protected void flashLamps()
        {
            if (!isShow())
                return;
            if (m_lampNormal == null)
                return;
            if (m_lampFlash == null)
                return;
            if (m_lampsImage == null)
                return;

            // This toggle is overridden by the five-step cycle below, which sets every lamp on
            // each idle tick.
            m_isFlashNow = !m_isFlashNow;
            countFlash++;
            if (countFlash > 100 * 1000)
            {
                countFlash = 0;
            }

            // Idle cycle over five ticks: even lamps lit, odd lamps lit, all off, all on, all off.
            // Because the idle branch is checked first, it also runs during the 0.6 s before the
            // outer wheel starts.
            if (m_stateWheel[2] == StateWheel.Wait) // если третий барабан не вертится, то работает мигание от момента завершения работы третьего барабана
            {
                int cnt = 0;
                foreach (Image image in m_lampsImage)
                {
                    image.sprite = m_isFlashNow ? m_lampFlash : m_lampNormal;

                    if (countFlash % 5 == 0)
                    {
                        image.sprite = cnt % 2 == 0 ? m_lampFlash : m_lampNormal;
                    }
                    else if (countFlash % 5 == 1)
                    {
                        image.sprite = cnt % 2 == 1 ? m_lampFlash : m_lampNormal;
                    }
                    else if (countFlash % 5 == 2)
                    {
                        image.sprite = m_lampNormal;
                    }
                    else if (countFlash % 5 == 3)
                    {
                        image.sprite = m_lampFlash;
                    }
                    else if (countFlash % 5 == 4)
                    {
                        image.sprite = m_lampNormal;
                    }
                    cnt++;
                }
            }
            else if (m_stateWheel[0] == StateWheel.Spin) // если первый барабан вертится, то основные лампы должны мигать, чтобы передать напряжение крутящихся барабанов
            {
                // While the inner wheel turns, three random picks are lit; duplicates can leave
                // only one or two lamps lit.
                int i = Random.Range(0, m_lampsImage.Length);
                int j = Random.Range(0, m_lampsImage.Length);
                int k = Random.Range(0, m_lampsImage.Length);
                for (int cnt = 0; cnt < m_lampsImage.Length; cnt++)
                {
                    m_lampsImage[cnt].sprite = (cnt == i || cnt == j || cnt == k) ? m_lampFlash : m_lampNormal;
                }
            }
            else if (m_stateWheel[2] == StateWheel.Spin) // если третий барабан все еще вертится, то боковые лампы загораются также, но после момента остановки первых двух барабанов
            {
                // Reached only once the inner wheel has stopped and the outer wheel still spins;
                // two random picks are lit.
                int i = Random.Range(0, m_lampsImage.Length);
                int j = Random.Range(0, m_lampsImage.Length);
                for (int cnt = 0; cnt < m_lampsImage.Length; cnt++)
                {
                    m_lampsImage[cnt].sprite = (cnt == i || cnt == j) ? m_lampFlash : m_lampNormal;
                }
            }
        }

        #endregion

        // метод запуска колес (клик по кнопке)
        public void spin()
        {
            // Disabled for the whole round; only onScriptStart turns it back on.
            m_btnSpin.m_btn.interactable = false;

            LGData data = new LGData("data");
            data.nodeAdd("user");
            data.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            data.attrAdd("user.act", "bonus");
            data.attrAdd("user.bonus_id", m_id);
            data.attrAdd("user.step", "spin");

            // если проставлены test id полей, то отправляем на сервер, чтобы он вернул указанные во входных данных id
            if (m_inputIndex.Length == 3)
            {
                // Debug fields must hold integers; int.Parse throws on anything else.
                int index1 = int.Parse(m_inputIndex[0].text);
                int index2 = int.Parse(m_inputIndex[1].text);
                int index3 = int.Parse(m_inputIndex[2].text);

                // Forced indices are sent only when all three are non-negative, so the default -1
                // leaves the result to the server.
                if ((index1 >= 0) && (index2 >= 0) && (index3 >= 0))
                {
                    data.attrAdd("user.index1", index1.ToString());
                    data.attrAdd("user.index2", index2.ToString());
                    data.attrAdd("user.index3", index3.ToString());
                }
            }

            data.attrAdd("user.key", LGApplication.app().session().key());
            data.attrAdd("user.handle", m_model.handle());
            data.attrAdd("user.log_id", m_model.logId());
            Debug.LogWarning("spin send bonus_id=" + m_id);
            // The reply is handled by onScriptSpin.
            LGApplication.app().session().httpSend(m_model.scriptUrl(), data, onScriptSpin);
        }

        // после того, как сервер вернул данные по спину открываем колеса и готовим их к вращению
        protected void onScriptSpin(LGEvent e)
        {
            // Handles the spin reply: it stores the info and level nodes, the target sectors and
            // the win, then starts the wheels.
            var dataHttp = e.m_data as LGHttpData;
            var responseData = dataHttp.responseData();
            m_infoData = responseData.node("info");
            m_levelData = responseData.node("lvl");
            Debug.LogWarning("onScriptSpin infoData=" + m_infoData.toPrettyString());
            // The "index" list holds one sector index per wheel, in the order inner, middle,
            // outer.
            var arrIndex = m_infoData.attrStr("index").Split(",");

            m_reelIndex = LGCommon.arrayToListInt(arrIndex).ToArray();

            // The raw win goes to the model now; bonusExit later reports the same value divided by
            // 100.
            m_win = m_infoData.attrLong("win");
            m_model.bonusWinSet(m_win);

            if (m_infoData != null)
            {
                // A "spin" state makes the model send its follow-up turn after the game.
                if (m_infoData.attrStr("state") == "spin")
                {
                    m_model.sendTurnMakeAfterGame();
                }
            }

            // Wheels start only after m_reelIndex is filled, because their stopping angles depend
            // on it.
            spinStart();
        }

        // запускаем первое колесо
        public void spinStart(bool test = false)
        {
            // Test mode forces sectors 0, 0, 1 and rebuilds the wheels, which adds another set of
            // marker clones.
            if (test)
            {
                m_reelIndex[0] = 0;
                m_reelIndex[1] = 0;
                m_reelIndex[2] = 1;

                fillWheels();
            }

            // Pauses the jackpot ticker while the wheels spin; animWin sends the matching
            // "continue" event.
            eventSend("/event/slot/jackpot/change/stop", null, 0);
            for (int i = 0; i < 3; i++)
            { // время запуска анимации
                // Adds the sectors that bring the wheel from its resting sector back to sector 0,
                // so the target angle ends on a multiple of 360 plus the target sector.
                int addOffset = m_lastIndex[i] == 0 ? 0 : (m_sectorCount[i] - m_lastIndex[i]);
                // Cruise durations in ms are staggered (2200 inner, 3300 middle, 4500 outer), so
                // the wheels stop in that order.
                float timeStart = 3000; // скорость первого вращения
                if (i == 0)
                {
                    timeStart = 2200;
                }
                else if (i == 1)
                {
                    timeStart = 3300;
                }
                else if (i == 2)
                {
                    timeStart = 4500;
                }

                // угол на выбранном секторе
                s1[i] = 360f + 360f / m_sectorCount[i] * (m_reelIndex[i] + addOffset) + angleWheel[i];
                // The braking phase spans two more full turns. Example: 16 sectors, resting at 3
                // (67.5°), target 5, offset 13. Then s1 = 360 + 22.5 × 18 + 67.5 = 832.5 and s2 =
                // 1552.5, and 1552.5 − 4 × 360 = 112.5 = 5 × 22.5, so the final snap is seamless.
                s2[i] = 1080f + 360f / m_sectorCount[i] * (m_reelIndex[i] + addOffset) + angleWheel[i];

                // скорость, которая должна быть на конечной скорости первого круга
                v0[i] = s1[i] / timeStart;
                // For the example above, v0 = 832.5 / 2200 ≈ 0.378 degrees per ms, so the cruise
                // phase lasts about the chosen time.
                a[i] = v0[i] * v0[i] / 720;

                // t2 is only written to the log.
                float t2 = v0[i] / a[i];
                Debug.LogWarning("t2=" + t2);
                timeBraking[i] = 0;
            }

            // The pointer starts straight; Update kicks and relaxes it while the outer wheel
            // turns.
            anglePointer = 0;

            m_slot.m_sounds.playWheelLoop(0.8f);
            // Only the inner wheel starts now; the middle and outer follow 0.3 s and 0.6 s later
            // through Invoke.
            m_stateWheel[0] = StateWheel.Spin;

            Invoke("spinMiddle", 0.3f);
            Invoke("spinOut", 0.6f);
        }

        // запускаем второе колесо
        protected void spinMiddle()
        {
            // Invoked 0.3 s after spinStart; Update starts moving the middle wheel from the next
            // frame.
            m_stateWheel[1] = StateWheel.Spin;
        }

        // запускаем третье колесо
        protected void spinOut()
        {
            m_stateWheel[2] = StateWheel.Spin;
        }

        /// <summary>
        /// True only when the landed sector on every wheel has the value 10.
        /// </summary>
        protected bool isJackpot()
        {
            return m_pointsIn[m_reelIndex[0]] == 10 && m_pointsMiddle[m_reelIndex[1]] == 10 && m_pointsOut[m_reelIndex[2]] == 10; // jackpot на всех трех колесах
        }

        // вывод анимации победы - анимированный текст креты + побитие барабана
        protected void animWin()
        {
            // возобновление джекпота
            eventSend("/event/slot/jackpot/change/continue", null, 0);
            // Shows the win presentation. A full jackpot plays every landed marker and a large
            // coin burst; otherwise it highlights the landed labels and scales the coins to the
            // result.
            if (m_winObject != null)
                m_winObject.SetActive(true);

            // Full jackpot: landed markers animate, the jackpot win animation plays and a fixed
            // 140 coins fly at force 1.
            if (isJackpot())
            {
                for (int i = 0; i < 3; i++)
                {
                    if (m_animatorsJackpot.ContainsKey((i, m_reelIndex[i])))
                    {
                        m_animatorsJackpot[(i, m_reelIndex[i])].enabled = true;
                        m_animatorsJackpot[(i, m_reelIndex[i])].Play("win");
                    }
                }

                if (m_winAnimator != null)
                    m_winAnimator.Play("win_jackpot");

                if (m_coins != null)
                {
                    m_coins.m_count = 140;
                    m_coins.startFly(1f);
                }
            }
            else
            {
                if (m_winAnimator != null)
                    m_winAnimator.Play("win");

                // Saves each landed label's colour before whitening it, so bonusExit can put it
                // back.
                if (m_textIn[m_reelIndex[0]] != null)
                {
                    m_textInColor = m_textIn[m_reelIndex[0]].color;
                    m_textIn[m_reelIndex[0]].color = Color.white;
                    m_textIn[m_reelIndex[0]].transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
                }

                if (m_textMiddle[m_reelIndex[1]] != null)
                {
                    m_textMiddleColor = m_textMiddle[m_reelIndex[1]].color;
                    m_textMiddle[m_reelIndex[1]].color = Color.white;
                    m_textMiddle[m_reelIndex[1]].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                }

                if (m_textOut[m_reelIndex[2]] != null)
                {
                    m_textOutColor = m_textOut[m_reelIndex[2]].color;
                    m_textOut[m_reelIndex[2]].color = Color.white;
                    m_textOut[m_reelIndex[2]].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                }
                if (m_coins != null)
                {
                    // Maximum multipliers include jackpot sectors (value 10); the search starts at
                    // 1 so an all-zero list cannot produce zero.
                    int maxMiddle = 1;
                    for (int i = 0; i < m_pointsMiddle.Count; i++)
                    {
                        if (m_pointsMiddle[i] > maxMiddle)
                        {
                            maxMiddle = m_pointsMiddle[i];
                        }
                    }
                    int maxOut = 1;
                    for (int i = 0; i < m_pointsOut.Count; i++)
                    {
                        if (m_pointsOut[i] > maxOut)
                        {
                            maxOut = m_pointsOut[i];
                        }
                    }
                    // получаем выигрыш в полном сравнении с максимально возможным
                    int mMiddle = m_pointsMiddle[m_reelIndex[1]];
                    int mOut = m_pointsOut[m_reelIndex[2]];
                    // The ratio of the landed product to the best possible product. Example:
                    // middle 3 and outer 4 against maxima of 10 and 10 gives 12 / 100 = 0.12, and
                    // its square root is about 0.346.
                    float finalIndex = mMiddle * mOut / (float)(maxMiddle * maxOut);
                    finalIndex = Mathf.Sqrt(finalIndex);

                    // About 120 coins at the best result, truncated and never fewer than 20; the
                    // example gives (int)41.6 = 41.
                    int count = (int)(finalIndex * 100 * 1.2f);
                    if (count < 20)
                        count = 20;
                    m_coins.m_count = Mathf.FloorToInt(count);

                    // Force varies only slightly with the result; the example gives 0.346^0.15 ≈
                    // 0.85.
                    float force = Mathf.Pow(finalIndex, 0.15f);
                    Debug.LogWarning("coins count=" + count + " force=" + force + " ratio=" + finalIndex);
                    m_coins.startFly(force);
                }
            }

            if (m_txtWin != null)
            {
                long jw = 0L;
                // A full jackpot shows the model's mega jackpot amount instead of a product.
                if (isJackpot())
                {
                    jw = m_model.jackpotMega();
                }
                else
                {
                    // A jackpot sector on the inner wheel counts as factor 1 in the product.
                    int pi = m_pointsIn[m_reelIndex[0]] == 10 ? 1 : m_pointsIn[m_reelIndex[0]];
                    int pM = m_pointsMiddle[m_reelIndex[1]];
                    int pO = m_pointsOut[m_reelIndex[2]];

                    // An inner jackpot sector fixes the base at 1000, matching the "1K" label set
                    // below. This value stays in m_bet until onScriptStart reads the bet again.
                    if (m_pointsIn[m_reelIndex[0]] == 10)
                    {
                        m_bet = 1000;
                    }

                    // Example: bet 20, inner 2, middle 3, outer 4 gives 480; with an inner jackpot
                    // sector, 1000 × 1 × 3 × 4 = 12000.
                    jw = m_bet * pi * pM * pO;
                }

                m_txtWin.text = VELDETOSlotUtil.points(jw, false);
            }

            // On a partial jackpot, the markers of the wheels that did land on a jackpot sector
            // still animate, and those sectors get labels.
            if (!isJackpot())
            {
                for (int i = 0; i < 3; i++)
                {
                    if (m_animatorsJackpot.ContainsKey((i, m_reelIndex[i])))
                    {
                        m_animatorsJackpot[(i, m_reelIndex[i])].enabled = true;
                        m_animatorsJackpot[(i, m_reelIndex[i])].Play("win");
                    }
                }

                // The inner jackpot label reads "1K" in white, is enlarged, is moved to the front
                // of its siblings and gets an outline.
                if (m_pointsIn[m_reelIndex[0]] == 10)
                {
                    m_textIn[m_reelIndex[0]].color = Color.white;
                    m_textIn[m_reelIndex[0]].transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                    m_textIn[m_reelIndex[0]].transform.SetAsLastSibling();
                    m_textIn[m_reelIndex[0]].text = "1K";
                    if (m_textIn[m_reelIndex[0]].GetComponent<Outline>() != null)
                    {
                        m_textIn[m_reelIndex[0]].GetComponent<Outline>().enabled = true;
                    }
                }

                if (m_pointsMiddle[m_reelIndex[1]] == 10)
                {
                    m_textMiddle[m_reelIndex[1]].transform.SetAsLastSibling();
                    m_textMiddle[m_reelIndex[1]].text = "10x";
                    if (m_textMiddle[m_reelIndex[1]].GetComponent<Outline>() != null)
                    {
                        m_textMiddle[m_reelIndex[1]].GetComponent<Outline>().enabled = true;
                    }
                }

                if (m_pointsOut[m_reelIndex[2]] == 10)
                {
                    m_textOut[m_reelIndex[2]].transform.SetAsLastSibling();
                    m_textOut[m_reelIndex[2]].text = "10x";
                    if (m_textOut[m_reelIndex[2]].GetComponent<Outline>() != null)
                    {
                        m_textOut[m_reelIndex[2]].GetComponent<Outline>().enabled = true;
                    }
                }
            }

            // The sound and the delay before bonusExit both depend on a full jackpot.
            if (isJackpot())
            {
                m_slot.m_sounds.playBonusJackpot();
            }
            else
            {
                m_slot.m_sounds.playSpecial("bonus_win_27", 1f);
            }

            // после анимации выхода из бонуса
            if (isJackpot())
            {
                // The jackpot presentation gets 11 s before the round is closed; other results get
                // 6 s.
                Invoke("bonusExit", 11f);
            }
            else
            {
                Invoke("bonusExit", 6f);
            }
        }



        /// <summary>
        /// Moves every wheel in Spin each frame. Each wheel cruises at v0 up to s1, then brakes
        /// until s2, then snaps to its target sector. While the outer wheel turns, it also drives
        /// the pointer.
        /// </summary>
        private void Update()
        {
            // Frame time in milliseconds, matching v0's units of degrees per ms.
            float tMS = Time.deltaTime * 1000;

            for (int i = 0; i < 3; i++)
            {

                if (m_stateWheel[i] == StateWheel.Spin)
                {
                    // Cruise phase; v is kept equal to v0 so braking starts from the cruise speed.
                    if (angleWheel[i] < s1[i])
                    {
                        angleWheel[i] += tMS * v0[i];  // пройденное расстояние до момента равномерного движения
                        m_wheel[i].localEulerAngles = new Vector3(0, 0, angleWheel[i]);
                        v[i] = v0[i];
                    }
                    else if (angleWheel[i] < s2[i])
                    {
                        // Braking phase, using the distance left to s2.
                        float s = s2[i] - angleWheel[i];  // # s(x) = s1 + s2(x)
                        // The deceleration that would stop the wheel exactly in the remaining
                        // distance at the current speed. It is recomputed every frame, so the
                        // wheel tracks s2 despite uneven frame times.
                        float aa = (v[i] * v[i]) / (2 * s); // a(x) = v(x)*v(x)/(2*s2(x))
                        v[i] = v[i] - (aa * tMS); // v(x) = v - a(x)*x
                        // Speed is floored at 1% of cruise so the wheel keeps creeping until it
                        // passes s2 instead of stalling short of it.
                        if (v[i] <= v0[i] / 100)
                        {
                            v[i] = v0[i] / 100;
                        }
                        angleWheel[i] += tMS * (v[i]);  // x(t) = v(x(t))*t

                        m_wheel[i].localEulerAngles = new Vector3(0, 0, angleWheel[i]);

                    }
                    else
                    {
                        // Snaps to the target sector's angle within 0–360, which restores the
                        // resting rule angleWheel = m_lastIndex × sector angle.
                        angleWheel[i] = 360f / m_sectorCount[i] * m_reelIndex[i];
                        m_wheel[i].localEulerAngles = new Vector3(0, 0, angleWheel[i]);
                        m_stateWheel[i] = StateWheel.Wait;

                        // The next spinStart computes its offset from this resting sector.
                        m_lastIndex[i] = m_reelIndex[i];

                        // Checked only in a frame where a wheel stops, and only the last wheel to
                        // stop finds all three waiting, so animWin runs once per spin.
                        if (m_stateWheel[0] == StateWheel.Wait &&
                            m_stateWheel[1] == StateWheel.Wait &&
                            m_stateWheel[2] == StateWheel.Wait)
                        {
                            m_slot.m_sounds.stopWheelLoop();
                            animWin();
                        }
                    }

                    // Pointer logic follows only the outer wheel.
                    if (i == 2)
                    {
                        // Integer division: 36 sectors give 10 and 5, while 24 give 15 and 7.
                        float angle = 360 / m_sectorCount[i];
                        float offsetNeedAngle = 360 / m_sectorCount[i] / 2;

                        // Fractional position within a sector, shifted by half a sector, for the
                        // previous frame; it is rebuilt from this frame's step.
                        float prevSegmentRatio = (angleWheel[i] - tMS * v[i] + offsetNeedAngle) / angle;
                        prevSegmentRatio -= Mathf.Floor(prevSegmentRatio);

                        if (m_pointer != null)
                        {
                            float nextSegmentRatio = (angleWheel[i] + offsetNeedAngle) / angle;
                            nextSegmentRatio -= Mathf.Floor(nextSegmentRatio);

                            // A fraction that wrapped downward means the wheel passed a sector
                            // mark this frame, so the pointer is kicked to its maximum angle and
                            // the hit sound plays.
                            if (nextSegmentRatio < prevSegmentRatio)
                            {
                                anglePointer = m_pointerAngleMax;
                                m_pointer.localEulerAngles = new Vector3(0, 0, anglePointer);
                                m_slot.m_sounds.playHit();
                            }
                            else
                            {
                                // Otherwise the pointer relaxes toward 0 by 15% per frame.
                                anglePointer = anglePointer * 0.85f;
                                m_pointer.localEulerAngles = new Vector3(0, 0, anglePointer);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the win presentation. It removes the marker clones, returns the wheels to
        /// angle 0, hides the win visuals, restores the landed labels and hides the bonus, then
        /// reports the results through events.
        /// </summary>
        protected void bonusExit()
        {
            // Destroys each marker clone; fillWheels creates new ones for the next round.
            foreach (var animatorItem in m_animatorsJackpot)
            {
                Destroy(animatorItem.Value.gameObject);
            }

            m_animatorsJackpot = new Dictionary<(int, int), Animator>();

            // Angle and resting sector both go to 0, so the next spinStart uses no offset.
            for (int i = 0; i < m_wheel.Length; i++)
            {
                Transform wheel = m_wheel[i];

                m_lastIndex[i] = 0;
                angleWheel[i] = 0;
                wheel.localEulerAngles = new Vector3(0, 0, angleWheel[i]);
            }

            if (m_winAnimator != null)
                m_winAnimator.StopPlayback();
            if (m_winObject != null)
                m_winObject.SetActive(false);

            // Puts back the colour held in m_textInColor, the normal scale and the first-sibling
            // order, and turns the outline off. The "1K"/"10x" texts stay until fillWheels
            // rewrites them.
            if (m_textIn[m_reelIndex[0]] != null)
            {
                m_textIn[m_reelIndex[0]].color = m_textInColor;
                m_textIn[m_reelIndex[0]].transform.localScale = new Vector3(1f, 1f, 1f);
                m_textIn[m_reelIndex[0]].transform.SetAsFirstSibling();
                if (m_textIn[m_reelIndex[0]].GetComponent<Outline>() != null)
                {
                    m_textIn[m_reelIndex[0]].GetComponent<Outline>().enabled = false;
                }
            }

            if (m_textMiddle[m_reelIndex[1]] != null)
            {
                m_textMiddle[m_reelIndex[1]].color = m_textMiddleColor;
                m_textMiddle[m_reelIndex[1]].transform.localScale = new Vector3(1f, 1f, 1f);
                m_textMiddle[m_reelIndex[1]].transform.SetAsFirstSibling();
                if (m_textMiddle[m_reelIndex[1]].GetComponent<Outline>() != null)
                {
                    m_textMiddle[m_reelIndex[1]].GetComponent<Outline>().enabled = false;
                }
            }

            if (m_textOut[m_reelIndex[2]] != null)
            {
                m_textOut[m_reelIndex[2]].color = m_textOutColor;
                m_textOut[m_reelIndex[2]].transform.localScale = new Vector3(1f, 1f, 1f);
                m_textOut[m_reelIndex[2]].transform.SetAsFirstSibling();
                if (m_textOut[m_reelIndex[2]].GetComponent<Outline>() != null)
                {
                    m_textOut[m_reelIndex[2]].GetComponent<Outline>().enabled = false;
                }
            }


            if (m_bgBonus != null)
            {
                m_bgBonus.gameObject.SetActive(false);
            }

            hide();

            // The win is reported divided by 100, the same scaling applied to the bet.
            VELDETOSlotBonusOrGambleResult eBonus = new VELDETOSlotBonusOrGambleResult(m_id, m_win / 100);
            eventSend("/event/slot/bonus/end", eBonus);

            // The level result uses the win from the spin reply, also divided by 100.
            long win = m_infoData.attrLong("win") / 100;

            // The level number comes from the "lvl" node stored in onScriptSpin, so bonusExit must
            // follow a spin reply.
            int levelNum = m_levelData.attrInt("num");
            eventSend("/event/slot/level/set", levelNum);

            VELDETOSlotLevelResult levelResult = new VELDETOSlotLevelResult(win, levelNum);
            eventSend("/event/slot/level/result", levelResult);
        }
    }
}
