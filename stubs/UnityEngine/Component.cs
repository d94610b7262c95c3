// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour, the script
// base classes that receive the lifecycle messages.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;

        /// <summary>The GameObject this component is attached to.</summary>
        public GameObject gameObject => _gameObject;

        /// <summary>The Transform of this component's GameObject.</summary>
        public Transform transform => _gameObject._transform;

        /// <summary>The GameObject's name.</summary>
        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        /// <summary>The first component of type T on the same GameObject, or null.</summary>
        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        /// <summary>The first T on the GameObject or its descendants.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);

        /// <summary>Every T on the GameObject and its descendants, self first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>The first T on the GameObject or its ancestors.</summary>
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        /// <summary>The object became active in hierarchy: first Awake, then OnEnable if enabled.</summary>
        internal void Activate()
        {
            if (!_awoken)
            {
                _awoken = true;
                Messages.Send(this, "Awake");
            }

            if (this is Behaviour behaviour && !_destroyed && _gameObject.activeInHierarchy)
            {
                behaviour.Enable();
            }
        }

        /// <summary>The object stops being active in hierarchy: OnDisable and its coroutines end.</summary>
        internal void Deactivate()
        {
            if (this is Behaviour behaviour)
            {
                behaviour.Disable();
            }

            CoroutineScheduler.StopAll(this);
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        /// <summary>True between OnEnable and OnDisable: the behaviour takes part in the frame loop.</summary>
        internal bool _live;

        /// <summary>Enabled behaviours on active objects get OnEnable, Start and Update.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                if (!value)
                {
                    Disable();
                }
                else if (_awoken && _gameObject.activeInHierarchy)
                {
                    Enable();
                }
            }
        }

        internal void Enable()
        {
            if (_enabled && !_live && !_destroyed)
            {
                _live = true;
                Messages.Send(this, "OnEnable");
            }
        }

        internal void Disable()
        {
            if (_live)
            {
                _live = false;
                Messages.Send(this, "OnDisable");
            }
        }

        /// <summary>Per-frame work of the engine's own behaviours, run in the Update phase.</summary>
        internal virtual void EngineUpdate()
        {
        }
    }

    /// <summary>Base class of scripts: gets the lifecycle messages and runs coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        /// <summary>Runs the routine up to its first yield now, then resumes it each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => CoroutineScheduler.Start(this, routine);

        /// <summary>Stops a coroutine started by StartCoroutine.</summary>
        public void StopCoroutine(Coroutine routine) => CoroutineScheduler.Stop(routine);
    }
}
