/*
 * Serializable categories of UI components, each with an explicit integer value.
 */
using System;

namespace FennoDor.Core.GameUI
{
    [Serializable]
    public enum UIComponentType
    {
        /// <summary>
        /// Because each value is written explicitly, reordering the members does not change their
        /// numbers.
        /// </summary>
        Scene = 0,
        Face = 1,
        Panel = 2,
        ScecondFace = 3,
        Popup = 4,
        Tips = 5,
        Message = 6,
        Other = 7,
        Waiting = 8,
        Top = 9,
        Control = 10
    }
}
