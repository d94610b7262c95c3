// Stand-in for TextMeshPro (TMPro): a UI text component that only holds its text.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// UI text drawn by the text mesh renderer; here it only keeps the text.
    /// </summary>
    public class TextMeshProUGUI : Graphic
    {
        /// <summary>The text shown.</summary>
        public string text { get; set; }
    }
}
