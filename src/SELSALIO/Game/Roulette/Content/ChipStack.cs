/*
 * Draws the pile of chips resting on one roulette bet position and animates it away after a spin.
 * initStack creates three kinds of container under EVRONIARoulettePrefabs.parentTableChips.
 * m_chipsParent holds the resting pile, m_chipsParentFlyMy holds the player's own winnings, and
 * one container per place holds other players' winnings. setValueAll rebuilds the pile from the
 * model's stakes, drawing other players' chips first so the player's own chips stack on top. It
 * reruns on stake events, and on a two-second timer when the table cell size changes. After a
 * spin, flyToCasino tweens a losing pile away, while multiplyAndWinToPlayers schedules a
 * multiplied redraw followed by flyToMy and flyToOther, whose tween callbacks destroy the chips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Roulette.Convention;

namespace SELSALIO.Game.Roulette.Content
{
    public class ChipStack : EVRONIAObject
    {
        /// <summary>
        /// Own stake at this position as returned by m_model.stakesMy, times the last multiplier;
        /// getValueMy exposes it for the bet limit checks in EVRONIARouletteBetSpace.
        /// </summary>
        private int m_valueMy;
        /// <summary>
        /// Set, as each other player's chips are built, to that player's scaled stake; after the
        /// loop it holds the last nonzero one and mostly serves as a nonzero test in redraw and
        /// onStakesDelAll.
        /// </summary>
        private int m_valueOtherUp;

        /// <summary>
        /// World position of m_chipsParent right after it was parented; every container is snapped
        /// back here before and after a fly tween.
        /// </summary>
        private Vector3 m_initialPosition;

        private List<GameObject> m_chipsMy; 
        private List<GameObject> m_chipsOther;
        /// <summary>
        /// Number of other players' chips drawn so far; setValueMy uses it as the base height so
        /// own chips start above them, 9 units per chip.
        /// </summary>
        private int m_chipsOtherCount;
        private Vector3 m_targetPosition;

        private VELDETORoulette m_model;
        private VELDETORouletteDescription m_desc;
        private int m_posId;

        [HideInInspector]
        public EVRONIAObject m_chipsParent;

        /// <summary>
        /// Cell width measured at the last chip build; redraw compares it with the current width to
        /// detect a size change.
        /// </summary>
        private float m_cellWidth = 0;
        private float m_cellHeight = 0;

        //  анимация полета для своих и чужих чипов
        private EVRONIAObject m_chipsParentFlyMy;
        /// <summary>
        /// One container per place, indexed by place id minus 1 and sized by m_placeCount.
        /// </summary>
        private List<EVRONIAObject> m_chipsParentFly; // чужие

        private GameObject m_marker;

        /// <summary>
        /// Order of this stack among the winning stacks of a spin; flyToMy turns it into a landing
        /// offset.
        /// </summary>
        private int m_indexWin;
        /// <summary>
        /// When set from the convention, labels on other players' chips are blanked; own chips keep
        /// their label.
        /// </summary>
        private bool m_hideBet;

        private void Start()
        {
        }

        protected override void onRetire()
        {
            // Stops the repeating redraw and any pending clear, multiplyStakes or fly call so none
            // fires on a retired object.
            CancelInvoke();
            eventUnsign("/event/roulette/stakes/update", onStakesDelAll);
            eventUnsign("/event/roulette/stake/del", onStakesDel);
            base.onRetire();
        }

        /// <summary>
        /// Must run once before any other call: it stores the model and position id, creates every
        /// container and draws the current stakes.
        /// </summary>
        public void initStack(VELDETORoulette model, int posId)
        {
            m_model = model;
            m_desc = m_model.m_desc;
            m_posId = posId;
            VELDETORouletteConvention c = m_model.m_convention as VELDETORouletteConvention;
            m_hideBet = false;
            if( c != null && c.m_hideBet > 0 ) {
                m_hideBet = true;
            }
            m_chipsMy = new List<GameObject>();
            m_chipsOther = new List<GameObject>();
            // создаем контейнер для стопки фишек
            GameObject newGO = new GameObject();
            newGO.transform.SetParent(EVRONIARoulettePrefabs.parentTableChips.transform);
            newGO.AddComponent<EVRONIAObject>();
            m_chipsParent = newGO.GetComponent<EVRONIAObject>();
            m_initialPosition = m_chipsParent.transform.position;            

            // создаем контейнеры для анимации фишек
            GameObject newGOMy = new GameObject();
            newGOMy.transform.SetParent(EVRONIARoulettePrefabs.parentTableChips.transform);
            newGOMy.AddComponent<EVRONIAObject>();
            m_chipsParentFlyMy = newGOMy.GetComponent<EVRONIAObject>();

            m_chipsParentFly = new List<EVRONIAObject>();
            // One fly container per place lets several players' winnings tween at the same time
            // without sharing a transform.
            for (int i = 0; i < m_model.m_convention.m_placeCount; ++i)
            {
                GameObject newGOOther = new GameObject();
                newGOOther.transform.SetParent(EVRONIARoulettePrefabs.parentTableChips.transform);
                newGOOther.AddComponent<EVRONIAObject>();
                EVRONIAObject newObject = newGOOther.GetComponent<EVRONIAObject>();
                m_chipsParentFly.Add(newObject);
            }

            setValueAll();
            eventSign("/event/roulette/stakes/update", onStakesDelAll);
            eventSign("/event/roulette/stake/del", onStakesDel);
            // Cancelling first keeps a second initStack call from adding another repeating redraw;
            // the first redraw runs after 1 s, then every 2 s.
            CancelInvoke();
            InvokeRepeating("redraw", 1, 2);
        }

        /// <summary>
        /// Shows a marker over this stack, 90% of a cell wide, at the stack's screen point;
        /// destroyMarker removes it after 8 s.
        /// </summary>
        public void placeMaker()
        {
            //marker
            m_marker = Instantiate(EVRONIARoulettePrefabs.marker);
            m_marker.transform.SetParent(m_chipsParent.transform);
            float diameter = EVRONIARoulettePrefabs.widthTableCellInScreenPixels() * 0.9f;
            m_marker.transform.position = Camera.main.WorldToScreenPoint(transform.position);
            RectTransform trans = m_marker.transform as RectTransform;
            setWidth(trans, diameter);
            Invoke("destroyMarker", 8);
        }

        protected void destroyMarker()
        {
            if (m_marker != null)
            {
                Destroy(m_marker);
                m_marker = null;
            }
        }
        /// <summary>
        /// Delayed form of clear(), run through Invoke so the CancelInvoke in onRetire also drops
        /// it.
        /// </summary>
        public void clear(float delay)
        {
            Invoke("clear", delay);
        }

        public void clear()
        {
            clearMy();
            clearOther();
        }

        /// <summary>
        /// Destroys own chips through the list, so chips that flyToMy moved into m_chipsParentFlyMy
        /// are destroyed as well.
        /// </summary>
        public void clearMy()
        {
            m_valueMy = 0;
            if (m_chipsMy != null)
            {
                foreach (GameObject go in m_chipsMy)
                    Destroy(go);
            }

            m_chipsMy = new List<GameObject>();
        }

        public void clearOther()
        {
            m_valueOtherUp = 0;
            if (m_chipsOther != null)
            {
                foreach (GameObject go in m_chipsOther)
                    Destroy(go);
            }

            m_chipsOther = new List<GameObject>();
            m_chipsOtherCount = 0;
        }

        public int getValueMy()
        {
            return m_valueMy;
        }

        protected void onStakesDel(LGEvent e)
        {
            // The event payload is the position id whose stake was removed; every other stack
            // ignores it.
            int posId = (int)e.m_data;
            if (posId == m_posId)
            {
                Debug.LogWarning("onStakesDel posId=" + posId);
                setValueAll();
            }
        }
        protected void onStakesDelAll(LGEvent e)
        {
            // Only a stack that currently shows chips rebuilds on a general stakes update.
            if (m_valueMy + m_valueOtherUp > 0)
                setValueAll();
        }

        protected void redraw()
        {
            // Runs every 2 s; when chips are shown and the cell width has moved by more than 0.01
            // px, for example after a window resize, the whole pile is rebuilt at the new size.
            if (m_valueOtherUp +m_valueMy > 0)
            {
                float newCellWidth = EVRONIARoulettePrefabs.widthTableCellInScreenPixels();
                if (Mathf.Abs(m_cellWidth - newCellWidth) > 0.01f)
                {
                    Debug.LogWarning("!!! redraw !!!");
                    setValueAll();
                }
            }
        }

        /// <summary>
        /// Other players' chips must be built first because setValueMy stacks on top of
        /// m_chipsOtherCount; multi scales every stake, for example 36 for a winning single number.
        /// </summary>
        public void setValueAll(int multi = 1)
        {
            setValueOther(multi);
            setValueMy(multi);
        }

        public void setValueMy(int multi = 1)
        {
            clearMy();
            m_valueMy = m_model.stakesMy(m_posId) * multi;
            int value = m_valueMy;
            m_chipsMy = new List<GameObject>();            
            // Greedy split into chips, starting at the highest prefab index, where prefab index i
            // shows coin i+1 of the description. If prices were 1, 5 and 25, a value of 31 takes
            // 25 (6 left), drops past 25, takes 5 (1 left), drops past 5 and takes 1, giving three
            // chips. A value the coins cannot reach drives the index below 0 and throws.
            int index = EVRONIARoulettePrefabs.chipPrefabs.Length - 1;
            while (value > 0)
            {
                int v = index + 1;
                int coinValue = m_desc.coin(v).m_price;
                int remainder = value - coinValue;
                if( remainder < 0 ) {
                    index--;
                    if( index < 0 ) {
                        throw new Exception("Impossible value");
                    }
                }
                else {
                    value = remainder;
                    GameObject prefab = EVRONIARoulettePrefabs.chipPrefabs[index];
                    GameObject newGO = Instantiate(prefab);
                    newGO.transform.SetParent(m_chipsParent.transform);
                    RectTransform t = newGO.transform as RectTransform;

                    m_cellWidth = EVRONIARoulettePrefabs.widthTableCellInScreenPixels();
                    m_cellHeight = EVRONIARoulettePrefabs.heightTableCellInScreenPixels();

                    float width = m_cellWidth;
                    float height = m_cellHeight * 0.87f;

                    // Placed at the stack's screen point, then raised 9 units for every chip
                    // already below it, other players' chips included.
                    newGO.transform.position = Camera.main.WorldToScreenPoint(gameObject.transform.position);
                    m_chipsMy.Add(newGO);
                    newGO.transform.localPosition = new Vector3(newGO.transform.localPosition.x, newGO.transform.localPosition.y + (m_chipsOtherCount + m_chipsMy.Count - 1) * 9, newGO.transform.localPosition.z);
                    // Chips are a full cell wide and 87% of a cell high; the cell is re-measured
                    // on each chip, so m_cellWidth tracks the layout for redraw.
                    setSize(t, new Vector2(width, height));

                    EVRONIARouletteTableChip chipComponent = newGO.GetComponent<EVRONIARouletteTableChip>();
                    if( chipComponent != null ) {
                        int bet = m_model.m_convention.m_bet;
                        // Every own chip shows the whole stake, not its own price: bet × m_valueMy
                        // / 100 in integer arithmetic, so bet 100 and value 31 read as 31.
                        chipComponent.m_text.text = LGCommon.moneyFormattedPokerShort(bet * m_valueMy / 100);
                    }
                }
            }
        }

        public void setValueOther(int multi = 1)
        {
            clearOther();
            VELDETOGamePlace myPlace = m_model.placeMy();
            // Without an own place the id stays 0, the skip test below matches no index, and all
            // places are drawn.
            int myPlaceId = 0;
            if (myPlace != null) {
                myPlaceId = m_model.placeMy().m_id;
            }
            List<int> oth = m_model.stakes(m_posId);

            m_valueOtherUp = 0;

            m_chipsOther = new List<GameObject>();
            m_chipsOtherCount = 0;
            for( int j = 0; j < oth.Count; j++ ) {
                int val = oth[j] * multi;
                // Index j is place id j+1; the player's own place is skipped because setValueMy
                // draws it.
                if (val != 0 && j != myPlaceId - 1)
                {
                    // Each other player gets one chip per multiplier unit, capped: multi 1 gives 1
                    // chip, 5 gives 5, and anything above 8, such as 36, gives 10.
                    int count = multi;
                    if (count > 8)
                        count = 10;
                    for (int i = 0; i < count; ++i)
                    {
                        m_chipsOtherCount++;
                        m_valueOtherUp = val;

                        // chipOtherPrefabs is indexed by place, so all chips from one place use
                        // the same prefab.
                        GameObject prefab = EVRONIARoulettePrefabs.chipOtherPrefabs[j];
                        GameObject newGO = Instantiate(prefab);
                        newGO.transform.SetParent(m_chipsParent.transform);
                        RectTransform t = newGO.transform as RectTransform;

                        m_cellWidth = EVRONIARoulettePrefabs.widthTableCellInScreenPixels();
                        m_cellHeight = EVRONIARoulettePrefabs.heightTableCellInScreenPixels();

                        float width = m_cellWidth;
                        float height = m_cellHeight * 0.87f;

                        newGO.transform.position = Camera.main.WorldToScreenPoint(gameObject.transform.position);
                        m_chipsOther.Add(newGO);
                        newGO.transform.localPosition = new Vector3(newGO.transform.localPosition.x, newGO.transform.localPosition.y + (m_chipsOtherCount - 1) * 9, newGO.transform.localPosition.z);
                        setSize(t, new Vector2(width, height));
                        EVRONIARouletteTableChip chipComponent = newGO.GetComponent<EVRONIARouletteTableChip>();
                        if (chipComponent != null) {
                            if( m_hideBet ) {
                                chipComponent.m_text.text = "";
                            }
                            else {
                                int bet = m_model.m_convention.m_bet;
                                // Shows this player's scaled stake, since m_valueOtherUp was just
                                // set to val.
                                chipComponent.m_text.text = LGCommon.moneyFormattedPokerShort(bet * m_valueOtherUp / 100);
                            }                            
                        }
                    }
                }
            }
        } //  setValueOther

        /// <summary>
        /// Resizes a RectTransform while keeping its pivot point fixed, splitting the size change
        /// between the two offsets by pivot. With pivot 0.5 and a width going from 100 to 80, delta
        /// is -20, so offsetMin.x grows by 10 and offsetMax.x shrinks by 10.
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
            setSize(trans,new Vector2(newSize,trans.rect.size.y));
        }

        int m_multiplier = 1;

        /// <summary>
        /// Sends a losing pile toward the casino chips, jittered by up to ±1.5 on each axis;
        /// without a casino target it aims at world zero.
        /// </summary>
        public void flyToCasino()
        {
            if (m_chipsOther.Count == 0 && m_chipsMy.Count == 0)
            {
                return;
            }

            Vector3 casinoPos = Vector3.zero;
            if (EVRONIARoulettePrefabs.casinoChips != null && EVRONIARoulettePrefabs.casinoChips.transform != null)
            {
                casinoPos = EVRONIARoulettePrefabs.casinoChips.transform.position + new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(-1.5f, 1.5f), 0);
            }

            Vector3 casinoPosScreen = Camera.main.WorldToScreenPoint(casinoPos);
            Vector3 posScreen = Camera.main.WorldToScreenPoint(transform.position);
            // Placing the parent at the screen offset and reading localPosition converts the
            // target into the parent's local space; the parent is then put back so the tween
            // starts from rest.
            m_chipsParent.transform.position = casinoPosScreen - posScreen;

            Vector3 relativePosition = m_chipsParent.transform.localPosition;
            m_chipsParent.transform.position = m_initialPosition;
            m_chipsParent.onMoveEnd = onFlyToCasinoEnd;
            m_chipsParent.moveTo(relativePosition.x, relativePosition.y, 1f, 0.1f, EVRONIATweenBase.Method.EaseInOut);
        }

        /// <summary>
        /// Destroys the pile and returns the container, so the next round's chips appear at this
        /// position again.
        /// </summary>
        protected void onFlyToCasinoEnd(MonoBehaviour ob = null)
        {
            clear();
            m_chipsParent.transform.position = m_initialPosition;
        }

        /// <summary>
        /// Returns own plus other stakes at this position, where 0 means nothing to pay; a nonzero
        /// sum schedules multiplyStakes in 1.5 s, and index decides where own chips land.
        /// </summary>
        public int multiplyAndWinToPlayers(int multiplier, int index = 0)
        {
            m_multiplier = multiplier;
            m_indexWin = index;
            int numMy = m_model.stakesMy(m_posId);
            int numOther = m_model.stakesOther(m_posId);
            int allNum = (numMy + numOther);
            if (allNum > 0)
            {
                Invoke("multiplyStakes", 1.5f);
            }
            return allNum;
        }

        protected void multiplyStakes()
        {
            // Rechecks stakes after the delay; if any remain, the pile is rebuilt at its
            // multiplied size, own chips fly at 0.6 s and other players' chips at 0.8 s.
            int my = m_model.stakesMy(m_posId);
            int other = m_model.stakesOther(m_posId);
            int allNum = (my + other);
            if (allNum > 0)
            {
                setValueAll(m_multiplier);
                AudioManager.getInstance().PlayCollect();
                Invoke("flyToMy", 0.6f);
                Invoke("flyToOther", 0.8f);
            }
        }

        public void flyToMy()
        {
            if (m_chipsMy.Count == 0)
                return;

            Vector3 myPlacePos = Vector3.zero;
            if (EVRONIARoulettePrefabs.placerMy != null && EVRONIARoulettePrefabs.placerMy.transform != null)
            {
                // Spreads the landing points of several winning stacks around the own place: index
                // mod 4 picks a diagonal, and index / 4 + 1, capped at 2, sets the distance in
                // steps of 20. Index 0 gives (-20, -20), index 5 gives (+40, +40), and index 9
                // gives (+40, +40) again.
                int i = m_indexWin % 4;
                int pow = m_indexWin / 4 + 1;
                int dir1 = 0;
                int dir2 = 0;
                if (i == 0)
                {
                    dir1 = -1;
                    dir2 = -1;
                }
                else if (i == 1)
                {
                    dir1 = 1;
                    dir2 = 1;
                }
                else if (i == 2)
                {
                    dir1 = 1;
                    dir2 = -1;
                }
                else if (i == 3)
                {
                    dir1 = -1;
                    dir2 = 1;
                }

                if (pow > 2)
                    pow = 2;

                myPlacePos = EVRONIARoulettePrefabs.placerMy.transform.position + new Vector3(dir1 * pow * 20, dir2 * pow * 20, 0);
            }

            Vector3 posScreen = Camera.main.WorldToScreenPoint(transform.position);
            m_chipsParentFlyMy.transform.position = myPlacePos - posScreen;

            Vector3 relativePosition = m_chipsParentFlyMy.transform.localPosition;
            m_chipsParentFlyMy.transform.position = m_initialPosition;
            // Own chips move into the fly container so m_chipsParent stays at rest; they remain in
            // m_chipsMy, which lets onFlyToMeEnd destroy them through clearMy.
            for (int ii = 0; ii < m_chipsMy.Count; ++ii)
                m_chipsMy[ii].transform.SetParent(m_chipsParentFlyMy.transform);
            m_chipsParentFlyMy.onMoveEnd = onFlyToMeEnd;
            m_chipsParentFlyMy.moveTo(relativePosition.x, relativePosition.y, 1.3f, 0, EVRONIATweenBase.Method.EaseInOut);
        }

        protected void onFlyToMeEnd(MonoBehaviour ob = null)
        {
            clearMy();
            m_chipsParentFlyMy.transform.position = m_initialPosition;
        }


        /// <summary>
        /// Unlike flyToMy, fresh chips are built for each paid player in that place's container;
        /// clearOther then removes the resting pile at once, so only the flying copies remain.
        /// </summary>
        public void flyToOther()
        {
            Vector3 otherPos = Vector3.zero;
            EVRONIARoulette view = m_model.m_view as EVRONIARoulette;
            List<int> oth = m_model.stakes(m_posId);
            foreach (EVRONIAGamePlace p in view.m_players.Values)
            {
                if (!p.isMyPlace())
                {
                    // place indexes both the stake list and m_chipsParentFly; the target is the
                    // player's seat, jittered by ±15 horizontally and ±30 vertically.
                    int place = p.m_model.m_id - 1;
                    int placeId = p.m_model.m_id;
                    int val = oth[place] * m_multiplier;
                    if (val != 0)
                    { 
                        otherPos = p.transform.position + new Vector3(UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(-30f, 30f), 0);

                        Vector3 posScreen = Camera.main.WorldToScreenPoint(transform.position);
                        m_chipsParentFly[place].transform.position = otherPos - posScreen;

                        Vector3 relativePosition = m_chipsParentFly[place].transform.localPosition;
                        m_chipsParentFly[place].transform.position = m_initialPosition;

                        int multi = m_multiplier;
                        if (multi > 8)
                            multi = 10;
                        for (int i = 0; i < multi; ++i)
                        {
                            GameObject prefab = EVRONIARoulettePrefabs.chipOtherPrefabs[place];
                            GameObject newGO = Instantiate(prefab);
                            newGO.transform.SetParent(m_chipsParentFly[place].transform);
                            RectTransform t = newGO.transform as RectTransform;

                            m_cellWidth = EVRONIARoulettePrefabs.widthTableCellInScreenPixels();
                            m_cellHeight = EVRONIARoulettePrefabs.heightTableCellInScreenPixels();

                            float width = m_cellWidth;
                            float height = m_cellHeight * 0.87f;

                            newGO.transform.position = Camera.main.WorldToScreenPoint(gameObject.transform.position);
                            // Copies fan out by place: placeId 1 shifts 20 left, placeId 3 shifts
                            // 20 right, and each copy sits 9 units above the previous one.
                            newGO.transform.localPosition = new Vector3(newGO.transform.localPosition.x + (placeId - 2) * 20, newGO.transform.localPosition.y + i * 9, newGO.transform.localPosition.z);
                            setSize(t, new Vector2(width, height));
                            EVRONIARouletteTableChip chipComponent = newGO.GetComponent<EVRONIARouletteTableChip>();
                            if (chipComponent != null) {
                                if( m_hideBet ) {
                                    chipComponent.m_text.text = "";
                                }
                                else {
                                    int bet = m_model.m_convention.m_bet;
                                    // The label shows the multiplied stake val.
                                    chipComponent.m_text.text = LGCommon.moneyFormattedPokerShort(bet * val / 100);
                                }                                
                            }
                        }

                        m_chipsParentFly[place].onMoveEnd = onFlyToOtherEnd;
                        m_chipsParentFly[place].moveTo(relativePosition.x, relativePosition.y, 1.2f, 0.1f, EVRONIATweenBase.Method.EaseInOut);
                    }
                }
            }
            clearOther();
        }

        /// <summary>
        /// Runs whenever any place's tween ends, and resets every per-place container, destroying
        /// all chips found under them.
        /// </summary>
        protected void onFlyToOtherEnd(MonoBehaviour ob = null)
        {

            for (int ii = 0; ii < m_chipsParentFly.Count; ++ii)
            {
                m_chipsParentFly[ii].transform.position = m_initialPosition;
                EVRONIARouletteTableChip[] chips = m_chipsParentFly[ii].GetComponentsInChildren<EVRONIARouletteTableChip>();
                foreach (EVRONIARouletteTableChip chip in chips)
                    Destroy(chip.gameObject);
            }
        }
    }
}
