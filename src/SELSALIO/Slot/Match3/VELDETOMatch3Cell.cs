/*
 * Models one board square as an int colour and an int feature, plus an artifact id. Colour 0 with
 * feature 0 is an empty cell, and NOT_CELL in both fields marks a place off the board, as the
 * board returns for out-of-range reads. Feature ints follow the FEATURE enum order, None 0 up to
 * Freezing 6, and the setFeature helpers write those values.
 */
namespace SELSALIO.Slot.Match3 {
  public class VELDETOMatch3Cell {
    public enum FEATURE {
      None,
      HorLine,
      VertLine,
      Bomb,
      Lightning,
      Chest,
      Freezing
    }

    public static int NOT_CELL = 1073741824;
    public static int EMPTY_CELL = 0;
    /// <summary>
    /// Indexed by colour value, so colour 1 is red and 7 is grey.
    /// </summary>
    public static string[] COLORS = new string[] { 
      "empty", "red", "green", "blue", "violet", "yellow", "orange", "grey"
    };
    
    public static string[] COLORS_BIN = new string[] {
      "0x000000", "0xDD0B00", "0x22CE02", "0x002BF4", "0x9E1DFE", "0xE09E05", "0xF07800"
    };

    private int m_color = 0;
    private int m_feature = 0;
    private int m_artifact;

    public static VELDETOMatch3Cell NEW_EMPTY_CELL() {
      return new VELDETOMatch3Cell( EMPTY_CELL, EMPTY_CELL );
    }

    public static VELDETOMatch3Cell NEW_NOT_CELL() {
      return new VELDETOMatch3Cell( NOT_CELL, NOT_CELL );
    }

    public VELDETOMatch3Cell( int color, int feature ) {
      m_color = color;
      m_feature = feature;
      m_artifact = 0;
    }

    public void setColor( int color ) {
      m_color = color;
    }

    public void setFeature( int feature ) {
      m_feature = feature;
    }

    /// <summary>
    /// Copies only colour and feature; the copy's artifact id starts at 0.
    /// </summary>
    public VELDETOMatch3Cell clone() {
      return new VELDETOMatch3Cell( m_color, m_feature );
    }

    public int color() {
      return m_color;
    }

    public int feature() {
      return m_feature;
    }

    public void clear() {
      m_color = EMPTY_CELL;
      m_feature = EMPTY_CELL;
    }

    /// <summary>
    /// Both fields must be zero: a colourless cell still carrying a feature does not count as
    /// empty.
    /// </summary>
    public bool isEmpty() {
      return m_color == EMPTY_CELL && m_feature == EMPTY_CELL;
    }

    public bool isNotCell() {
      return m_color == NOT_CELL && m_color == NOT_CELL;
    }

    /// <summary>
    /// Compares colour and feature only, ignoring the artifact.
    /// </summary>
    public bool equal( VELDETOMatch3Cell cell ) {
      return color() == cell.color() && feature() == cell.feature();
    }

    public void setFeatureHorLine() {
      m_feature = (int)FEATURE.HorLine;
    }

    public void setFeatureVertLine() {
      m_feature = (int)FEATURE.VertLine;
    }

    public void setFeatureBomb() {
      m_feature = (int)FEATURE.Bomb;
    }

    /// <summary>
    /// Lightning and chest also force colour 7, grey in COLORS, so the cell's former colour is
    /// lost.
    /// </summary>
    public void setFeatureLightning() {
      m_feature = (int)FEATURE.Lightning;
      m_color = 7;
    }

    public void setFeatureChest() {
      m_feature = (int)FEATURE.Chest;
      m_color = 7;
    }

    public void setFeatureFreezing() {
      m_feature = (int)FEATURE.Freezing;
    }

    public void delFeatures() {
      m_feature = (int)FEATURE.None;
    }

    public bool isFeature() {
      return m_feature != (int)FEATURE.None;
    }

    public bool isFeatureHorLine() {
      return m_feature == (int)FEATURE.HorLine;
    }

    public bool isFeatureVertLine() {
      return m_feature == (int)FEATURE.VertLine;
    }

    public bool isFeatureBomb() {
      return m_feature == (int)FEATURE.Bomb;
    }

    public bool isFeatureLightning() {
      return m_feature == (int)FEATURE.Lightning;
    }

    public bool isFeatureChest() {
      return m_feature == (int)FEATURE.Chest;
    }

    public bool isFeatureFreezing() {
      return m_feature == ( int )FEATURE.Freezing;
    }

    /// <summary>
    /// Keeps a single id; a second call replaces the first.
    /// </summary>
    public void artifactAdd( int id ) {
      m_artifact = id;
    }

    public int artifact() {
      return m_artifact;
    }

    public string toString() {
      return "cell color:" + m_color.ToString() + " feature:" + m_feature.ToString();
    }
  }
}
