// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (position and scale in a
// parent hierarchy, no rotation) and RectTransformUtility.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, scale and parent/children of a GameObject. World position = parent position + parent scale * local.</summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        /// <summary>The parent, or null for a root.</summary>
        public Transform parent => _parent;

        /// <summary>Number of direct children.</summary>
        public int childCount => _children.Count;

        /// <summary>Position relative to the parent.</summary>
        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        /// <summary>Scale relative to the parent.</summary>
        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        /// <summary>World position.</summary>
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        /// <summary>World scale: the product of the local scales up to the root.</summary>
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        /// <summary>Moves this transform under a new parent (null for root), keeping its world position and scale if asked.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool wasActive = _gameObject.activeInHierarchy;
            var worldPosition = position;
            var worldScale = lossyScale;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }

            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                _localScale = parent == null ? worldScale : Vector3.Divide(worldScale, parent.lossyScale);
            }

            _gameObject.UpdateActivation(wasActive);
        }

        /// <summary>The child at that index.</summary>
        public Transform GetChild(int index) => _children[index];

        /// <summary>The direct child of that name, or a descendant by a "a/b" path; null if none.</summary>
        public Transform Find(string name)
        {
            var current = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }

                if (next == null)
                {
                    return null;
                }

                current = next;
            }

            return current;
        }

        /// <summary>True if this is the given transform or one of its descendants.</summary>
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t._parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Converts a point from this transform's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(lossyScale, point);

        /// <summary>Converts a point from world space to this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 point) => Vector3.Divide(point - position, lossyScale);
    }

    /// <summary>A Transform with a rectangle: size, anchors and pivot for UI layout.</summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>The x and y of the local position.</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(_localPosition.x, _localPosition.y); }
            set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
        }

        /// <summary>Width and height of the rectangle.</summary>
        public Vector2 sizeDelta { get; set; }

        /// <summary>Lower-left anchor in the parent's rectangle (normalized).</summary>
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>Upper-right anchor in the parent's rectangle (normalized).</summary>
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>Normalized point of the rectangle that sits at the position.</summary>
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>The rectangle in local space, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                var size = sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    /// <summary>Helpers for rectangle transforms.</summary>
    public static class RectTransformUtility
    {
        /// <summary>Screen space is world space here (an overlay canvas): (x, y, rect's z); always true.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
