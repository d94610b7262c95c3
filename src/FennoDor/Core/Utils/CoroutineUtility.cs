/*
 * Lets static code start and stop Unity coroutines by running them on the shared Singleton
 * instance, and saves PlayerPrefs when the application quits.
 */
using System.Collections;
using UnityEngine;

using FennoDor.Core.Common;

namespace FennoDor.Core.Utils
{
    public sealed class CoroutineUtility : Singleton<CoroutineUtility>
    {
        public CoroutineUtility() { }

        public static UnityEngine.Coroutine UtilityStartCoroutine(System.Collections.IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Pass a handle returned by UtilityStartCoroutine, since the coroutine is stopped on that
        /// same instance.
        /// </summary>
        public static void UtilityStopCoroutine(UnityEngine.Coroutine routine)
        {
            Instance.StopCoroutine(routine);
        }

        private void OnEnable()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Debug.Log("Clean up Utility statics finished.");
        }

        private void OnApplicationQuit()
        {
            PlayerPrefs.Save();
        }
    }
}
