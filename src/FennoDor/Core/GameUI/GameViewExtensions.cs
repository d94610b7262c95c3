using UnityEngine;
using FennoDor.Core.Base;
using FennoDor.Core.Utils;

namespace FennoDor.Core.GameUI
{
    /// <summary>
    /// Looks up named parts under a UI view: Find gets a part's component, Bind also adds it when
    /// the part has none.
    /// </summary>
    public static class GameViewExtensions
    {
        /// <summary>
        /// Gives the T on the child called name, or null when there is no such child or it has
        /// no T. With recursive the child may sit at any depth, otherwise it must be a direct
        /// child (or a path such as "a/b").
        /// </summary>
        public static T Find<T>(this Transform view, string name, bool recursive = false) where T : Component
        {
            GameObject child = FindPart(view, name, recursive);
            return child != null ? child.GetComponent<T>() : null;
        }

        /// <summary>
        /// Gives the T on the child called name under the entity's view, adding a T to the child
        /// when it has none. Null when there is no such child. recursive works as in Find.
        /// </summary>
        public static T Bind<T>(this GameEntity entity, string name, bool recursive = false) where T : Component
        {
            GameObject child = FindPart(entity.GameView, name, recursive);
            return child != null ? child.AddComponentIfNeed<T>() : null;
        }

        private static GameObject FindPart(Transform view, string name, bool recursive)
        {
            if (recursive)
            {
                return UnityUtility.FindChild(view.gameObject, name);
            }

            Transform child = view.Find(name);
            return child != null ? child.gameObject : null;
        }
    }
}
