using TMPro;
using UnityEngine;

namespace FennoDor.Core.LanguageSystem
{
    /// <summary>
    /// TextMeshPro text filled with the localized content of its key
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalizeTextMesh : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _text = null;
        [SerializeField]
        private string _lockey;
        // Use this for initialization
        void Awake()
        {
            // Falls back to the required TextMeshProUGUI component when none is assigned in the
            // inspector.
            if (_text == null)
            {
                _text = GetComponent<TextMeshProUGUI>();
            }
            // Set once in Awake. A missing key shows the key text itself.
            _text.text = Language.GetContent(_lockey);
        }
    }
}
