// Stand-in for UnityEngine.EventSystems: the EventSystem, the pointer event data and the handler
// interfaces. No raycasts run; the host program sends each event to the object it names.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private GameObject _selected;

        /// <summary>
        /// Only stores the object, so no select or deselect events reach either object, unlike
        /// Unity's EventSystem, which sends OnDeselect and OnSelect.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => _selected = selected;

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (ReferenceEquals(current, this)) current = null;
        }
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle,
        }

        public PointerEventData(EventSystem eventSystem)
        {
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
