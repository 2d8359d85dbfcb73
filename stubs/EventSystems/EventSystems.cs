// Stand-in for UnityEngine.EventSystems (UGUI): event data, handler interfaces, the EventSystem's selection and EventTrigger's virtual hooks. Not the real package.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub; Unity's BaseEventData keeps it for
        /// the data's current input module and selected object.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        GameObject m_Selected;

        // The scene always has one: a missing EventSystem is made on first use.
        public static EventSystem current
        {
            get
            {
                // Unlike Unity, where current is null while no EventSystem is enabled, reading it
                // here creates one on a new GameObject.
                if (s_current == null) s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_current;
            }
            set { s_current = value; }
        }

        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject => m_Selected;

        protected override void OnEnable() { base.OnEnable(); if (s_current == null) s_current = this; }
        protected override void OnDisable() { if (s_current == this) s_current = null; base.OnDisable(); }

        // Deselects the old object, then selects the new one, as the Selectables on them see it.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_Selected) return;
            var data = new BaseEventData(this);
            GameObject old = m_Selected;
            m_Selected = selected;
            // Only Selectable components hear of the change in this stub, while Unity sends select
            // and deselect events to every handler on the object.
            if (old != null) foreach (var s in old.GetComponents<Selectable>()) s.OnDeselect(data);
            if (selected != null) foreach (var s in selected.GetComponents<Selectable>()) s.OnSelect(data);
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// These hooks do nothing here, whereas Unity's EventTrigger runs the entries registered
        /// for each event type.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnDrop(PointerEventData eventData) { }
    }
}
