using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.Core.LanguageSystem
{
    /// <summary>
    /// UI Text filled with the localized content of its key
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizeText : MonoBehaviour
    {
        [SerializeField]
        private Text _text = null;
        [SerializeField]
        private string _lockey;
        // Use this for initialization
        void Awake()
        {
            // Falls back to the required Text component when none is assigned in the inspector.
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            // Set once in Awake, so later language changes do not update it.
            _text.text = Language.GetContent(_lockey);
        }
    }
}
