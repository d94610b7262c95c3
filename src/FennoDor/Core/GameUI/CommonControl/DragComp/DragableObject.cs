/*
 * Makes this object's own RectTransform the drag target, records its position when the target is
 * set up, and moves it back there when the target is recycled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FennoDor.Core.GameUI.CommonControl.DragComp
{
    public class DragableObject : DragableBase
    {
        protected override void SpawnTarget()
        {
            DragTarget = gameObject.GetComponent<RectTransform>();
            OriginPosition = DragTarget.position;
        }

        protected override void RecycleTarget(PointerEventData eventData)
        {
            if (DragTarget == null)
            {
                OriginPosition = null;
                return;
            }

            // The origin is nullable, so the object is moved back only when a position was
            // recorded, and otherwise stays where it was dropped.
            if (OriginPosition != null) DragTarget.position = OriginPosition.Value;
        }
    }
}
