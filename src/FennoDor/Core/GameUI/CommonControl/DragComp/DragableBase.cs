/*
 * Base for UI elements that spawn a separate drag target on drag start, keep it under the pointer
 * while dragging and recycle it on drag end; subclasses supply the spawning and recycling. When
 * DragOrPassEvent rejects the first drag motion, the begin, drag and end events of that drag are
 * sent upward from the parent instead, so an enclosing handler can take them. Clearing IsDragable
 * stops spawning, moving and recycling, but not that passing on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FennoDor.Core.GameUI.CommonControl.DragComp
{
    /// <summary>
    /// 拖拽基类
    /// </summary>
    public abstract class DragableBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        //对象是否可拖动
        public bool IsDragable = true;
        public DragDirection Direction;
        protected RectTransform DragTarget;
        protected Vector3? OriginPosition;
        private bool _canDrag = true;
        private GameObject _parent;

        protected abstract void SpawnTarget();

        protected abstract void RecycleTarget(PointerEventData eventData);

        protected virtual bool DragOrPassEvent(PointerEventData eventData)
        {
            switch (Direction) {
                case DragDirection.All:
                    return true;
                case DragDirection.Horizontal:
                    // Only a positive delta above 70% of the EventSystem drag threshold counts, so
                    // with a threshold of 10, delta.x must exceed 7.
                    return eventData.delta.x > EventSystem.current.pixelDragThreshold * 0.7f;
                case DragDirection.Vertical:
                    return eventData.delta.y > EventSystem.current.pixelDragThreshold * 0.7f;
            }

            return true;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Decided once, on the first drag motion, and reused by OnDrag and OnEndDrag for the
            // rest of this drag.
            _canDrag = DragOrPassEvent(eventData);
            if (!_canDrag) {
                PostEvent("OnBeginDrag", eventData);
                return;
            }

            if (!IsDragable)
                return;
            // Recycles any target left from an earlier drag before spawning a new one.
            RecycleTarget(eventData);
            SpawnTarget();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_canDrag) {
                PostEvent("OnDrag", eventData);
                return;
            }

            if (!IsDragable)
                return;
            SetDraggedPosition(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_canDrag) {
                PostEvent("OnEndDrag", eventData);
                return;
            }

            if (!IsDragable)
                return;
            RecycleTarget(eventData);
        }

        // 设置卡片被拖拽时的位置。
        private void SetDraggedPosition(PointerEventData eventData)
        {
            // Maps the pointer onto the target's plane using the press camera, and the target only
            // moves when the mapping succeeds.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(
                    DragTarget, eventData.position, eventData.pressEventCamera, out var globalMousePos)) {
                DragTarget.position = globalMousePos;
            }
        }

        private void PostEvent(string eventName, PointerEventData eventData)
        {
            if (_parent == null) {
                // Cached on first use. Sending from the parent means this component's own handlers
                // don't get the event back.
                _parent = transform.parent.gameObject;
            }

            _parent.SendMessageUpwards(eventName, eventData);
        }

        public enum DragDirection
        {
            All,
            Vertical,
            Horizontal
        }
    }
}
