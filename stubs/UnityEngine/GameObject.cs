// Stand-in for the Unity engine (UnityEngine): GameObject, its components, active state and the
// lifecycle messages that follow from it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An object in the scene: a Transform plus a list of components.</summary>
    public sealed class GameObject : Object
    {
        /// <summary>Every GameObject not yet destroyed, in creation order.</summary>
        internal static readonly List<GameObject> Live = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;

        /// <summary>Creates an active root object with that name.</summary>
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform)
            {
                Attach(new Transform());
            }

            Live.Add(this);
        }

        /// <summary>The object's Transform (a RectTransform once one was added).</summary>
        public Transform transform => _transform;

        /// <summary>The object's own active flag.</summary>
        public bool activeSelf => _activeSelf;

        /// <summary>Active itself and all its ancestors are active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                var parent = _transform._parent;
                return _activeSelf && (parent == null || parent._gameObject.activeInHierarchy);
            }
        }

        /// <summary>Sets the active flag, sending OnEnable/OnDisable (and a first Awake) down the hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }

            bool was = activeInHierarchy;
            _activeSelf = value;
            UpdateActivation(was);
        }

        /// <summary>Adds a component of type T (and the components it requires).</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component of that type (and the components it requires); Awake/OnEnable run if active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in require.Types)
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }

            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return componentType == typeof(RectTransform) && !(_transform is RectTransform)
                    ? ReplaceTransform()
                    : _transform;
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (activeInHierarchy)
            {
                component.Activate();
            }

            return component;
        }

        /// <summary>The first component of type T on this object, or null.</summary>
        public T GetComponent<T>()
        {
            foreach (var component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }

            return default(T);
        }

        /// <summary>The first component of that type on this object, or null.</summary>
        public Component GetComponent(Type type)
        {
            foreach (var component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>The first T on this object or its descendants (depth-first), skipping inactive ones unless asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        /// <summary>Every T on this object and its descendants, self first, depth-first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        /// <summary>The first T on this object or its ancestors, nearest first.</summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                var found = t._gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default(T);
        }

        /// <summary>Calls the method of that name (zero or one parameter) on every component of this active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }

            foreach (var component in _components.ToArray())
            {
                Messages.SendWithValue(component, methodName, value);
            }
        }

        /// <summary>SendMessage on this object and then on each ancestor.</summary>
        public void SendMessageUpwards(string methodName, object value = null)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                t._gameObject.SendMessage(methodName, value);
            }
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            if (component is Transform transform)
            {
                _transform = transform;
            }
        }

        /// <summary>Sends the messages for a change of activeInHierarchy from its earlier value.</summary>
        internal void UpdateActivation(bool wasActive)
        {
            bool now = activeInHierarchy;
            if (!wasActive && now)
            {
                ActivateTree();
            }
            else if (wasActive && !now)
            {
                DeactivateTree();
            }
        }

        internal void ActivateTree()
        {
            foreach (var component in _components.ToArray())
            {
                component.Activate();
                if (!activeInHierarchy)
                {
                    return;
                }
            }

            foreach (var child in _transform._children.ToArray())
            {
                if (child._gameObject._activeSelf)
                {
                    child._gameObject.ActivateTree();
                }
            }
        }

        internal void DeactivateTree()
        {
            foreach (var component in _components.ToArray())
            {
                component.Deactivate();
            }

            foreach (var child in _transform._children.ToArray())
            {
                if (child._gameObject._activeSelf)
                {
                    child._gameObject.DeactivateTree();
                }
            }
        }

        internal void DestroyObject()
        {
            if (activeInHierarchy)
            {
                DeactivateTree();
            }

            DestroyTree();
            var parent = _transform._parent;
            if (parent != null)
            {
                parent._children.Remove(_transform);
                _transform._parent = null;
            }
        }

        internal void DestroyComponent(Component component)
        {
            if (component is Transform)
            {
                return;
            }

            component.Deactivate();
            if (component._awoken)
            {
                Messages.Send(component, "OnDestroy");
            }

            _components.Remove(component);
            component._destroyed = true;
        }

        private void DestroyTree()
        {
            foreach (var component in _components.ToArray())
            {
                if (component._awoken)
                {
                    Messages.Send(component, "OnDestroy");
                }

                CoroutineScheduler.StopAll(component);
                component._destroyed = true;
            }

            foreach (var child in _transform._children.ToArray())
            {
                child._gameObject.DestroyTree();
            }

            _destroyed = true;
            Live.Remove(this);
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }

            foreach (var component in _components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }

            foreach (var child in _transform._children)
            {
                child._gameObject.CollectInChildren(result, includeInactive);
            }
        }

        /// <summary>Swaps the plain Transform for a RectTransform that keeps parent, children and local values.</summary>
        private RectTransform ReplaceTransform()
        {
            var old = _transform;
            var rect = new RectTransform
            {
                _gameObject = this,
                _parent = old._parent,
                _children = old._children,
                _localPosition = old._localPosition,
                _localScale = old._localScale
            };
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = rect;
            }

            foreach (var child in rect._children)
            {
                child._parent = rect;
            }

            _components[_components.IndexOf(old)] = rect;
            _transform = rect;
            old._destroyed = true;
            return rect;
        }
    }
}
