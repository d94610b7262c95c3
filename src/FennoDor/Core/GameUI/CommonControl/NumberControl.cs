/*
 * Joins an input field to plus and minus buttons for editing an integer, and reports user edits
 * through OnValueChanged. Text set from code goes through SetValue, which flags the change so the
 * field's own change event for it is skipped. Typed text, button presses and the Value getter all
 * re-read the field's text, using _txtValue as scratch storage.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

namespace FennoDor.Core.GameUI.CommonControl
{
    public class NumberControl : MonoBehaviour
    {
        public InputField InputField;
        public Button AddButton;
        public Button MinusButton;

        public int MaxValue = int.MaxValue;
        public int MiniValue = 1;

        public int Value
        {
            get
            {
                // Text that is not an integer, such as an empty field, reads as 0.
                return int.TryParse(InputField.text, out _txtValue) ? _txtValue : 0;
            }
        }

        protected void Awake()
        {
            // Without all three references nothing is wired, and the field keeps its initial text.
            if (InputField == null || AddButton == null || MinusButton == null)
            {
                Debug.LogError("InputField,AddButton,MinusButton must be set");
                return;
            }
            InputField.onValueChanged.AddListener(OnValueChangedInternal);
            AddButton.onClick.AddListener(OnAdd);
            MinusButton.onClick.AddListener(OnMinus);
            _txtValue = MiniValue;
            SetValue(_txtValue);
        }

        private void OnValueChangedInternal(string content)
        {
            if (_codeChange)
            {
                _codeChange = false;
                return;
            }
            // Unparsable input such as "abc" is replaced by MiniValue. That nested SetValue flags
            // its own change, so the event it raises is skipped, and listeners then receive
            // MiniValue.
            if (!int.TryParse(InputField.text, out _txtValue))
            {
                SetValue(MiniValue);
            }
            OnValueChanged.SafeInvoke(Value);
        }

        public void OnAdd()
        {
            int.TryParse(InputField.text, out _txtValue);
            // Stops at MaxValue. If the text does not parse, the count starts from 0: with
            // MiniValue 1 and text "x", one press shows 1.
            if (_txtValue < MaxValue)
            {
                SetValue(++_txtValue);
                OnValueChanged.SafeInvoke(Value);
            }
        }

        public void OnMinus()
        {
            // If the text does not parse, the count starts from 0, which is not above MiniValue 1,
            // so nothing changes.
            int.TryParse(InputField.text, out _txtValue);
            if (_txtValue > MiniValue)
            {
                SetValue(--_txtValue);
                OnValueChanged.SafeInvoke(Value);
            }
        }

        /// <summary>
        /// Sets the flag only when the text changes, since only then is a change event raised;
        /// that event is then skipped.
        /// </summary>
        public void SetValue(int value)
        {
            _codeChange = InputField.text != value.ToString();
            InputField.text = value.ToString();
        }

        /// <summary>
        /// Called after typed edits and button steps, but not after SetValue calls made from code.
        /// </summary>
        public System.Action<int> OnValueChanged;
        private int _txtValue = 0;
        private bool _codeChange;
    }
}
