// Stand-in for the Unity engine (UnityEngine.UI): the UI graphics (Graphic, Text, Image, Mask).
// Nothing is drawn; only their state is kept.
namespace UnityEngine.UI
{
    /// <summary>Base of the UI elements that draw something.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        /// <summary>Whether the element can be hit by the pointer.</summary>
        public bool raycastTarget { get; set; } = true;
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        /// <summary>The shown text.</summary>
        public string text { get; set; } = string.Empty;
    }

    /// <summary>A UI image.</summary>
    public class Image : Graphic
    {
        /// <summary>The shown sprite.</summary>
        public Sprite sprite { get; set; }
    }

    /// <summary>Clips its children to its rectangle.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : MonoBehaviour
    {
    }
}
