// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system settings, pointer
// event data and the handler interfaces. There is no input: the host calls the handlers.
namespace UnityEngine.EventSystems
{
    /// <summary>The UI event system and its settings.</summary>
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem _current;

        /// <summary>The current event system; one is created on first use if none is set.</summary>
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }

                return _current;
            }
            set { _current = value; }
        }

        /// <summary>Pixels a pointer must move before a drag starts.</summary>
        public int pixelDragThreshold { get; set; } = 10;
    }

    /// <summary>Data of a UI event.</summary>
    public class BaseEventData
    {
        /// <summary>Event data for that event system.</summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }

        /// <summary>The selected object when the event happened.</summary>
        public GameObject selectedObject { get; set; }

        /// <summary>Marks the event as consumed; no other handler here looks at it.</summary>
        public void Use()
        {
        }
    }

    /// <summary>Data of a pointer (mouse or touch) event.</summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>Pointer event data for that event system.</summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }

        /// <summary>Pointer movement since the last event.</summary>
        public Vector2 delta { get; set; }

        /// <summary>Whether a drag is in progress.</summary>
        public bool dragging { get; set; }

        /// <summary>The object under the pointer.</summary>
        public GameObject pointerEnter { get; set; }

        /// <summary>The camera of the press.</summary>
        public Camera pressEventCamera { get; set; }
    }

    /// <summary>Marks a UI event handler.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>Receives clicks.</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        /// <summary>Called on a click.</summary>
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>Receives the start of a drag.</summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        /// <summary>Called when a drag starts.</summary>
        void OnBeginDrag(PointerEventData eventData);
    }

    /// <summary>Receives drag moves.</summary>
    public interface IDragHandler : IEventSystemHandler
    {
        /// <summary>Called while dragging.</summary>
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>Receives the end of a drag.</summary>
    public interface IEndDragHandler : IEventSystemHandler
    {
        /// <summary>Called when a drag ends.</summary>
        void OnEndDrag(PointerEventData eventData);
    }
}
