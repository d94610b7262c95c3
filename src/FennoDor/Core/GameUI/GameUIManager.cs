using UnityEngine;

namespace FennoDor.Core.GameUI
{
    /// <summary>
    /// The UI manager component. The last one to wake becomes Instance.
    /// </summary>
    public class GameUIManager : MonoBehaviour
    {
        /// <summary>
        /// The UI manager that woke last, or null while none has.
        /// </summary>
        public static GameUIManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
