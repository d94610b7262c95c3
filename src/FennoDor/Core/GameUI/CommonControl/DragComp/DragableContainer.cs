/*
 * A drag source that creates its drag visual from SpawnTargetFunc, else from TargetPrefab, else as
 * a copy of itself. It adds the visual under the Canvas that FindInParents returns and reports it
 * through OnDragEvent. On drag end it passes the DropableContainer under the pointer, or null,
 * together with the visual to OnDropEvent, then forgets the visual; destroying or reusing it is
 * left to that handler.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using FennoDor.Core.Utils;

namespace FennoDor.Core.GameUI.CommonControl.DragComp
{
    /// <summary>
    /// 拖拽容器
    /// </summary>
    public class DragableContainer : DragableBase
    {
        public Func<GameObject> SpawnTargetFunc;

        public Action<GameObject> OnDragEvent;
        public Action<DropableContainer, GameObject> OnDropEvent;
        public GameObject TargetPrefab;

        protected override void SpawnTarget()
        {
            GameObject obj = null;
            if (SpawnTargetFunc != null) {
                obj = SpawnTargetFunc();
                DragTarget = obj == null ? null : obj.GetComponent<RectTransform>();
            }
            else if (TargetPrefab != null) {
                obj = Instantiate(TargetPrefab);
                DragTarget = obj == null ? null : obj.GetComponent<RectTransform>();
            }
            else {
                obj = Instantiate(gameObject);
                DragTarget = obj == null ? null : obj.GetComponent<RectTransform>();
            }

            if (DragTarget == null) {
                // Without a RectTransform the source disables dragging for good, since nothing
                // here sets IsDragable back to true.
                IsDragable = false;
                return;
            }

            var rootCanvas = gameObject.FindInParents<Canvas>();
            rootCanvas.transform.AddChild(DragTarget);
            var graphics = DragTarget.GetComponentsInChildren<Graphic>();
            foreach (var graphic in graphics) {
                // Turning off raycasts on the visual lets pointerEnter at the drop reach whatever
                // lies beneath it.
                graphic.raycastTarget = false;
            }

            OriginPosition = DragTarget.position;

            OnDragEvent.SafeInvoke(obj);
        }

        protected override void RecycleTarget(PointerEventData eventData)
        {
            if (DragTarget == null) {
                OriginPosition = null;
                return;
            }

            OnDropEvent.SafeInvoke(eventData.pointerEnter == null ? null : eventData.pointerEnter.GetComponent<DropableContainer>(), DragTarget.gameObject);
            DragTarget = null;
            OriginPosition = null;
        }
    }
}
