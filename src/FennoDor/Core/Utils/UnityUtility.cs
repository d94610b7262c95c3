using System;
using UnityEngine;

namespace FennoDor.Core.Utils
{
    /// <summary>
    /// Helpers for GameObjects, components and transforms.
    /// </summary>
    public static class UnityUtility
    {
        /// <summary>
        /// Gives the first descendant of parent called name, searching depth first, or null when
        /// there is none. The parent itself is not considered.
        /// </summary>
        public static GameObject FindChild(GameObject parent, string name)
        {
            Transform found = FindChild(parent.transform, name);
            return found != null ? found.gameObject : null;
        }

        private static Transform FindChild(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }

                Transform found = FindChild(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the component of the given type on go, adding one when it has none.
        /// </summary>
        public static Component AddComponentIfNeed(GameObject go, Type type)
        {
            Component component = go.GetComponent(type);
            if (component == null)
            {
                component = go.AddComponent(type);
            }

            return component;
        }

        /// <summary>
        /// Gives the T on go, adding one when it has none.
        /// </summary>
        public static T AddComponentIfNeed<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }

            return component;
        }

        /// <summary>
        /// Puts child under parent, keeping the child's local position, rotation and scale.
        /// </summary>
        public static void AddChild(this Transform parent, Transform child)
        {
            child.SetParent(parent, false);
        }

        /// <summary>
        /// Gives the first T on go or on one of its parents, nearest first, or null when none
        /// has one.
        /// </summary>
        public static T FindInParents<T>(this GameObject go) where T : Component
        {
            Transform current = go.transform;
            while (current != null)
            {
                T component = current.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }

                current = current.parent;
            }

            return null;
        }

        /// <summary>
        /// Gives the position of the content's top-left corner relative to the viewport's
        /// top-left corner, in the viewport's space: zero while the corners meet, y growing as a
        /// vertical list scrolls down and x falling as a horizontal list scrolls right.
        /// </summary>
        public static Vector3 GetRelatedPosition(this RectTransform content, RectTransform viewport)
        {
            Rect contentRect = content.rect;
            Rect viewportRect = viewport.rect;
            Vector3 contentTopLeft = content.TransformPoint(new Vector3(contentRect.xMin, contentRect.yMax, 0f));
            Vector3 contentInViewport = viewport.InverseTransformPoint(contentTopLeft);
            return contentInViewport - new Vector3(viewportRect.xMin, viewportRect.yMax, 0f);
        }
    }
}
