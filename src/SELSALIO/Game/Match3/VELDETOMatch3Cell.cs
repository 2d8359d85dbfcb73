/*
 * Holds one board cell as integers: a colour, a feature (a FEATURE value) and an artifact id. A
 * cell is empty when both colour and feature are 0. NOT_CELL, placed in both fields, marks a
 * position outside the board. Lightning and Chest also force a fixed colour, and clone, equal and
 * clear all ignore the artifact.
 */
namespace SELSALIO.Game.Match3
{
    public class VELDETOMatch3Cell
    {
        /// <summary>
        /// Values run 0 to 6 in declaration order and are stored as plain ints in m_feature.
        /// </summary>
        public enum FEATURE {
            None,
            HorLine,
            VertLine,
            Bomb,
            Lightning,
            Chest,
            Freezing
            };

        /// <summary>
        /// Sentinel that the board returns for out-of-range reads. It is public static rather than
        /// const, so it can be reassigned.
        /// </summary>
        public static int    NOT_CELL = 1073741824;
        public static int    EMPTY_CELL = 0;


        /// <summary>
        /// Indexed by colour number: ten names for colours 0 to 9.
        /// </summary>
        public static string[]  COLORS = new string[] { "empty", "green", "violet", "red", "orange", "blue", "dark", "yel", "black", "brown" };

        public static string[]  COLORS_BIN = new string[] {  "0x000000", // Black
                                                             "0x22CE02", // Green
                                                             "0x9E1DFE", // Violet
                                                             "0xDD0B00", // Red
                                                             "0xF07800", // Orange
                                                             "0xE09E05",
                                                             "0xF07800"};


        /// <summary>
        /// Each call returns a new instance, so callers never share a sentinel or an empty cell.
        /// </summary>
        public static VELDETOMatch3Cell     NEW_EMPTY_CELL() { return new VELDETOMatch3Cell(0, 0); }
        public static VELDETOMatch3Cell     NEW_NOT_CELL() { return new VELDETOMatch3Cell(NOT_CELL, NOT_CELL); }

        public VELDETOMatch3Cell(int color, int feature)
        {
            m_color = color;
            m_feature = feature;
            m_artifact = 0;
        }

        private int m_color     = 0;
        private int m_feature   = 0;
        private int m_artifact  = 0;

        public void setColor(int color)
        {
            m_color = color;
        }
        public void setFeature(int feature)
        {
            m_feature = feature;
        }

        /// <summary>
        /// The artifact is not copied; the clone starts with 0.
        /// </summary>
        public VELDETOMatch3Cell clone()
        {
            return (new VELDETOMatch3Cell(m_color, m_feature));
        }

        public int color()
        {
            return m_color;
        }
        public int feature()
        {
            return m_feature;
        }

        /// <summary>
        /// Resets colour and feature only; the artifact stays.
        /// </summary>
        public void clear()
        {
            m_color = 0;
            m_feature = 0;
        }
        /// <summary>
        /// A cell with colour 0 but a non-zero feature is not empty.
        /// </summary>
        public bool isEmpty()
        {
            return ((m_color == 0) && (m_feature == 0));
        }
        /// <summary>
        /// True when the colour equals NOT_CELL; the feature is not examined.
        /// </summary>
        public bool isNotCell()
        {
            return ((m_color == NOT_CELL) && (m_color == NOT_CELL));
        }

        /// <summary>
        /// Compares colour and feature only; cell must not be null.
        /// </summary>
        public bool equal(VELDETOMatch3Cell cell)
        {
            return ((color() == cell.color()) && (feature() == cell.feature()));
        }

        public void setFeatureHorLine()
        {
            m_feature = (int)FEATURE.HorLine;
        }
        public void setFeatureVertLine()
        {
            m_feature = (int)FEATURE.VertLine;
        }
        public void setFeatureBomb()
        {
            m_feature = (int)FEATURE.Bomb;
        }
        /// <summary>
        /// Lightning also forces colour 9, whatever the colour was before.
        /// </summary>
        public void setFeatureLightning()
        {
            m_feature = (int)FEATURE.Lightning;
            m_color   = 9;
        }
        public void setFeatureChest()
        {
            m_feature = (int)FEATURE.Chest;
            m_color   = 7;
        }
        public void setFeatureFreezing()
        {
            m_feature = (int)FEATURE.Freezing;
        }

        public void delFeatures()
        {
            m_feature = (int)FEATURE.None;
        }
        public bool isFeature()
        {
            return (m_feature != (int)FEATURE.None);
        }

        public bool isFeatureHorLine()
        {
            return (m_feature == (int)FEATURE.HorLine);
        }
        public bool isFeatureVertLine()
        {
            return (m_feature == (int)FEATURE.VertLine);
        }
        public bool isFeatureBomb()
        {
            return (m_feature == (int)FEATURE.Bomb);
        }
        public bool isFeatureLightning()
        {
            return (m_feature == (int)FEATURE.Lightning);
        }
        public bool isFeatureChest()
        {
            return (m_feature == (int)FEATURE.Chest);
        }
        public bool isFeatureFreezing()
        {
            return (m_feature == (int)FEATURE.Freezing);
        }

        /// <summary>
        /// Replaces any earlier id rather than adding to it.
        /// </summary>
        public void artifactAdd(int id)
        {
            m_artifact = id;
        }
        public int artifact()
        {
            return m_artifact;
        }

        public string toString()
        {
            return ("cell color:" + m_color.ToString() + " feature:" + m_feature.ToString());
        }
    }
}
