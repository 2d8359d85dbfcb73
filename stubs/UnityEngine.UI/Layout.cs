// Stand-in for Unity UI (UnityEngine.UI) layout components: they hold their settings; children are not arranged. Not the real package.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class HorizontalLayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        [SerializeField] float m_Spacing;
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        [SerializeField] float m_Spacing;
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] int m_ConstraintCount = 2;
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredHeight = -1;
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1;
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
    }

    [DisallowMultipleComponent, RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] float m_MatchWidthOrHeight;
        [SerializeField] float m_ScaleFactor = 1;
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
    }
}
