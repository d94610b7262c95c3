// Stand-in for the Unity engine (UnityEngine): the base Object with its null semantics, cloning
// (Instantiate) and destruction, ScriptableObject, and the attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        internal bool _destroyed;

        /// <summary>The object's name.</summary>
        public virtual string name { get; set; }

        /// <summary>Equal when both are null or destroyed, or both are the same live object.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }

            return ReferenceEquals(a, b);
        }

        /// <summary>The negation of ==.</summary>
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>True for a live (not null, not destroyed) object.</summary>
        public static implicit operator bool(Object obj) => !IsNull(obj);

        /// <summary>Same rules as ==.</summary>
        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;

        /// <summary>Identity hash.</summary>
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>"null" once destroyed, else "name (TypeName)".</summary>
        public override string ToString() => _destroyed ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>Clones a GameObject or a component's whole GameObject; returns the matching clone.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        /// <summary>Destroys the object at once (a GameObject with its children and components).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }

            switch (obj)
            {
                case GameObject go:
                    go.DestroyObject();
                    break;
                case Component component:
                    component.gameObject.DestroyComponent(component);
                    break;
                case ScriptableObject asset:
                    Messages.Send(asset, "OnDisable");
                    Messages.Send(asset, "OnDestroy");
                    asset._destroyed = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        /// <summary>Keeps the object across scene loads; there are no scene loads here, so it only stays.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>The first component of type T on an active GameObject, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in GameObject.Live.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }

                foreach (var component in go._components)
                {
                    if (component is T found)
                    {
                        return found;
                    }
                }
            }

            return null;
        }

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;
    }

    /// <summary>A data object that lives outside any GameObject.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>Creates an instance and sends it Awake and OnEnable.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = string.Empty;
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
            return instance;
        }
    }

    /// <summary>Marks a private field as serialized.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>Keeps a serialized field out of the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>Components of the given types are added first whenever this component is added.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;

        /// <summary>Requires the given component types.</summary>
        public RequireComponent(params Type[] requiredComponents) => Types = requiredComponents;
    }

    /// <summary>Adds the method to the inspector's context menu (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>Names the menu item.</summary>
        public ContextMenu(string itemName)
        {
        }
    }

    /// <summary>Copies a GameObject hierarchy with all its components and their fields.</summary>
    internal static class Cloner
    {
        /// <summary>Engine bases whose own fields hold engine state and are never copied.</summary>
        private static readonly HashSet<Type> EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform)
        };

        internal static Object Clone(Object original)
        {
            var source = original is Component component ? component.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }

            if (root.activeSelf)
            {
                root.ActivateTree();
            }

            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            go._activeSelf = source.activeSelf;
            map[source] = go;
            foreach (var component in source._components)
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(copy);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy)._enabled = behaviour.enabled;
                }

                map[component] = copy;
            }

            go._transform._localPosition = source._transform._localPosition;
            go._transform._localScale = source._transform._localScale;
            foreach (var child in source._transform._children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy._transform._parent = go._transform;
                go._transform._children.Add(childCopy._transform);
            }

            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = from.GetType(); type != null && !EngineBases.Contains(type); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    var value = field.GetValue(from);
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) || value is Delegate)
                    {
                        continue;
                    }

                    if (value is Events.UnityEventBase)
                    {
                        field.SetValue(to, Activator.CreateInstance(value.GetType(), true));
                        continue;
                    }

                    field.SetValue(to, MapValue(value, map));
                }
            }
        }

        private static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var clone) ? clone : obj;
            }

            var type = value?.GetType();
            if (value is Array array && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                }

                return copy;
            }

            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(MapValue(item, map));
                }

                return copy;
            }

            return value;
        }
    }
}
