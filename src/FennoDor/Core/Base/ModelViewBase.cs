using UnityEngine;

namespace FennoDor.Core.Base
{
    /// <summary>
    /// Base component for objects that show a model in the scene. Subclasses extend Awake and
    /// OnDestroy and call the base versions.
    /// </summary>
    public class ModelViewBase : MonoBehaviour
    {
        /// <summary>
        /// Called by the engine when the component wakes. Does nothing by default.
        /// </summary>
        protected virtual void Awake()
        {
        }

        /// <summary>
        /// Called by the engine when the component is destroyed. Does nothing by default.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }
    }
}
