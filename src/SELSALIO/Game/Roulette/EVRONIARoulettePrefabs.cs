/*
 * Scene-wide registry for the roulette table. Awake stores this component in a static field and
 * indexes every child bet space by id. Static properties then hand out its prefabs, table objects
 * and history texts to code that holds no reference to the scene. The class also measures a table
 * cell in screen pixels by projecting reference number transforms through the main camera, which
 * seat chips use to size themselves. The static accessors read through the last awakened instance,
 * so they fail before the first Awake and return null for fields that onRetire has cleared.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Roulette.Content;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARoulettePrefabs : EVRONIAObject
    {
        protected static EVRONIARoulettePrefabs m_this;
        /// <summary>
        /// Keyed by each space's m_id and filled in Awake.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, EVRONIARouletteBetSpace> m_spaces;
        public GameObject m_resultchecker;
        public GameObject m_chipStack;
        public GameObject m_parentTableChips;
        public GameObject m_chipsCasino;
        public GameObject m_placerMy;
        public GameObject m_marker;
        /// <summary>
        /// The width measure uses the x gap between m_number3 and m_number6; the height measure
        /// uses the y gap between m_number5 and m_number6.
        /// </summary>
        public Transform m_number3;
        public Transform m_number5;
        public Transform m_number6;
        public GameObject[] m_chipPrefabs;
        public GameObject[] m_chipOtherPrefabs;
        public EVRONIAObject m_modalMinMaxTip;
        public Text m_resultText;
        public Text m_redHistoryText;
        public Text m_blackHistoryText;
        public Text m_zeroHistoryText;

        /// <summary>
        /// Missing transforms fall back to the points (0,0,0) and (50,0,0), so with both missing
        /// the width is 50 px. With only one missing, the result mixes a real screen point with a
        /// fallback point.
        /// </summary>
        public float wTableCellInScreenPixels()
        {
            Vector3 a = Vector3.zero;
            Vector3 b = new Vector3(50, 0, 0);
            if (m_number3 != null)
            {
                a = Camera.main.WorldToScreenPoint(m_number3.position);
            }

            if (m_number6 != null)
            {
                b = Camera.main.WorldToScreenPoint(m_number6.position);
            }
            return (float)(b.x - a.x);
        }
        /// <summary>
        /// Uses the same fallback points as the width, but those differ only in x, so with both
        /// transforms missing the height is 0.
        /// </summary>
        public float hTableCellInScreenPixels()
        {
            Vector3 a = Vector3.zero;
            Vector3 b = new Vector3(50, 0, 0);
            if (m_number5 != null)
            {
                a = Camera.main.WorldToScreenPoint(m_number5.position);
            }

            if (m_number6 != null)
            {
                b = Camera.main.WorldToScreenPoint(m_number6.position);
            }
            return (float)(b.y - a.y);
        }

        /// <summary>
        /// Static shortcuts that seat chips use to size themselves; they go through m_this.
        /// </summary>
        public static float widthTableCellInScreenPixels()
        {
            return m_this.wTableCellInScreenPixels();
        }
        public static float heightTableCellInScreenPixels()
        {
            return m_this.hTableCellInScreenPixels();
        }

        public static EVRONIARoulettePrefabs self { get { return m_this; } }
        public static System.Collections.Generic.Dictionary<int, EVRONIARouletteBetSpace> spaces { get { return m_this.m_spaces; } }
        public static GameObject resultchecker { get { return m_this.m_resultchecker; } }
        public static GameObject[] chipPrefabs { get { return m_this.m_chipPrefabs; } }
        public static GameObject[] chipOtherPrefabs { get { return m_this.m_chipOtherPrefabs; } }
        public static GameObject chipStack { get { return m_this.m_chipStack; } }
        public static GameObject parentTableChips { get { return m_this.m_parentTableChips; } }
        public static GameObject casinoChips { get { return m_this.m_chipsCasino; } }
        public static GameObject marker { get { return m_this.m_marker; } }
        public static GameObject placerMy { get { return m_this.m_placerMy; } }
        public static EVRONIAObject modalMinMaxTip { get { return m_this.m_modalMinMaxTip; } }
        public static Text resultText { get { return m_this.m_resultText; } }
        public static Text blackHistoryText { get { return m_this.m_blackHistoryText; } }
        public static Text redHistoryText { get { return m_this.m_redHistoryText; } }
        public static Text zeroHistoryText { get { return m_this.m_zeroHistoryText; } }

        void Awake()
        {
            m_this = this;

            var spaceList = GetComponentsInChildren<EVRONIARouletteBetSpace>();
            m_spaces = new System.Collections.Generic.Dictionary<int, EVRONIARouletteBetSpace>();
            for (int i = 0; i < spaceList.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, so every bet space under this object
                // needs a distinct m_id.
                m_spaces.Add(spaceList[i].m_id, spaceList[i]);
            }

        }
        void Start()
        {
        }
        /// <summary>
        /// Drops references to scene objects before base retirement. m_this still points here, so
        /// the static accessors return null for these fields afterwards.
        /// </summary>
        protected override void onRetire()
        {
            m_spaces = null;
            m_resultchecker = null;
            m_chipStack = null;
            m_parentTableChips = null;
            m_number3 = null;
            m_number6 = null;
            m_chipPrefabs = null;
            m_chipOtherPrefabs = null;
            m_modalMinMaxTip = null;
            m_resultText = null;

            m_redHistoryText = null;
            m_blackHistoryText = null;
            m_zeroHistoryText = null;
            m_placerMy = null;
            base.onRetire();
        }
    }

}
