using UnityEngine;

namespace FennoDor.Core.Base
{
    /// <summary>
    /// A plain object that drives one GameObject, its view. Init hands the object over and
    /// Dispose lets it go.
    /// </summary>
    public class GameEntity
    {
        /// <summary>
        /// The GameObject this entity drives, or null before Init and after Dispose.
        /// </summary>
        public GameObject GameObject { get; private set; }

        /// <summary>
        /// The transform of the entity's GameObject, under which its named parts are looked up.
        /// </summary>
        public Transform GameView { get; private set; }

        /// <summary>
        /// Takes the GameObject to drive. Returns false, keeping nothing, when there is none.
        /// </summary>
        public virtual bool Init(GameObject go)
        {
            if (go == null)
            {
                return false;
            }

            GameObject = go;
            GameView = go.transform;
            return true;
        }

        /// <summary>
        /// Lets the GameObject go, destroying it first when needDestroyObj is true.
        /// </summary>
        public virtual void Dispose(bool needDestroyObj = false)
        {
            if (needDestroyObj && GameObject != null)
            {
                Object.Destroy(GameObject);
            }

            GameObject = null;
            GameView = null;
        }
    }
}
