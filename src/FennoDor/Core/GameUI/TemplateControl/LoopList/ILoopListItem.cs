/*
 * Defines a list direction enum and the contract for a loop-list item: its size, its position
 * index, and how it is placed with a 2D vector.
 */
using UnityEngine;

namespace FennoDor.Core.GameUI.TemplateControl.LoopList
{
    public enum ListDirection
    {
        Horizotal,
        Vertical,
    }

    public interface ILoopListItem
    {
        float Width { get; }
        float Height { get; }

        int PositionIndex { get; set; }

        void SetPosition(Vector2 vector2);
    }
}
