using UnityEngine;

namespace FennoDor.Core.Common
{
    /// <summary>
    /// A component of which one instance lives in the game. Instance finds it in the scene or
    /// creates a GameObject named after T to hold it, and keeps that object across scenes.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>
        /// The one instance of T, found or created on first use.
        /// </summary>
        public static T Instance
        {
            get { return GetInstance(); }
        }

        /// <summary>
        /// Gives the one instance of T. A destroyed instance counts as none, so a new one is made.
        /// </summary>
        public static T GetInstance()
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }

        /// <summary>
        /// Lets the instance go when it is destroyed, so the next Instance makes a new one.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
