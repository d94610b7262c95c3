// Stand-in for the Unity engine (UnityEngine.UI): the interactive controls (Selectable, Button,
// Toggle, InputField). There is no input: the host sets values or invokes the events.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Base of the controls the user can interact with.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        /// <summary>Whether the control accepts input.</summary>
        public bool interactable { get; set; } = true;
    }

    /// <summary>A push button.</summary>
    public class Button : Selectable
    {
        /// <summary>Raised when the button is clicked.</summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>The click event type.</summary>
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    /// <summary>An on/off switch.</summary>
    public class Toggle : Selectable
    {
        private bool _isOn;

        /// <summary>Raised with the new value when isOn changes.</summary>
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>The state; setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }

                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>The value-changed event type.</summary>
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }

    /// <summary>A text entry field.</summary>
    public class InputField : Selectable
    {
        private string _text = string.Empty;

        /// <summary>Raised with the new text when the text changes.</summary>
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>The entered text; setting a different text raises onValueChanged.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? string.Empty;
                if (_text == value)
                {
                    return;
                }

                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>The text-changed event type.</summary>
        public class OnChangeEvent : UnityEvent<string>
        {
        }
    }
}
