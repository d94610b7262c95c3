// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect, a viewport that moves its content.
// The content moves through normalizedPosition, its own position, or the drags handed to the
// ScrollRect (OnBeginDrag, OnDrag, OnEndDrag), which move it by the pointer's delta.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Scrolls a content rectangle inside a viewport.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        private RectTransform _content;
        private Vector3 _checkedPosition;
        private bool _dragging;

        /// <summary>The moving content.</summary>
        public RectTransform content
        {
            get { return _content; }
            set
            {
                _content = value;
                if (value != null)
                {
                    _checkedPosition = value.position;
                }
            }
        }

        /// <summary>The visible area (this object's own rectangle when unset).</summary>
        public RectTransform viewport { get; set; }

        /// <summary>Whether the content scrolls horizontally.</summary>
        public bool horizontal { get; set; } = true;

        /// <summary>Whether the content scrolls vertically.</summary>
        public bool vertical { get; set; } = true;

        /// <summary>Raised with normalizedPosition in the frame's Update after the content moved.</summary>
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// <summary>Scroll position: (0, 1) shows the content's top-left corner, (1, 0) its bottom-right.</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set
            {
                float dx = Offset(0, value.x);
                float dy = Offset(1, value.y);
                _content.position = _content.position + new Vector3(dx, dy, 0f);
            }
        }

        /// <summary>Starts a drag: from now until OnEndDrag the content follows the pointer.</summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragging = true;
        }

        /// <summary>During a drag, moves the content by the pointer's delta along the axes that horizontal and vertical allow.</summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!_dragging)
            {
                return;
            }

            var delta = eventData.delta;
            _content.position = _content.position + new Vector3(horizontal ? delta.x : 0f, vertical ? delta.y : 0f, 0f);
        }

        /// <summary>Ends the drag; the content stays where it was dragged.</summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;
        }

        /// <summary>Raises onValueChanged when the content's position changed since the last check.</summary>
        internal override void EngineUpdate()
        {
            if (_content == null)
            {
                return;
            }

            var position = _content.position;
            if (position != _checkedPosition)
            {
                _checkedPosition = position;
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        private RectTransform View => viewport != null ? viewport : (RectTransform)transform;

        private float GetNormalized(int axis)
        {
            float free = Size(_content, axis) - Size(View, axis);
            return free == 0f ? 0f : (Min(View, axis) - Min(_content, axis)) / free;
        }

        /// <summary>How far the content must move along the axis to sit at that normalized position.</summary>
        private float Offset(int axis, float normalized)
        {
            float free = Size(_content, axis) - Size(View, axis);
            return Min(View, axis) - normalized * free - Min(_content, axis);
        }

        /// <summary>World coordinate of the rectangle's left (axis 0) or bottom (axis 1) edge.</summary>
        private static float Min(RectTransform t, int axis)
        {
            var rect = t.rect;
            return axis == 0 ? t.position.x + rect.xMin * t.lossyScale.x : t.position.y + rect.yMin * t.lossyScale.y;
        }

        /// <summary>World width (axis 0) or height (axis 1) of the rectangle.</summary>
        private static float Size(RectTransform t, int axis)
        {
            var rect = t.rect;
            return axis == 0 ? rect.width * t.lossyScale.x : rect.height * t.lossyScale.y;
        }

        /// <summary>The value-changed event type.</summary>
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }
    }
}
