/*
 * Passes pointer clicks on a GameObject to an Action that receives that object. Static helpers
 * attach, detach or clear callbacks, so callers never need to hold the component. AddHandler goes
 * through AddComponentIfNeed. RemoveHandler and ClearHandler only look the component up and log a
 * warning when it is missing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using FennoDor.Core.Utils;

namespace FennoDor.Core.GameUI.CommonControl
{
    public class PointClickHandler : MonoBehaviour, IPointerClickHandler
    {
        public Action<GameObject> OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click that ends a drag is ignored, so dragging across the object does not count as
            // a click.
            if (eventData.dragging) return;
            OnClick.SafeInvoke(gameObject);
        }

        public static void AddHandler(GameObject go, Action<GameObject> onClickAction)
        {
            if (go == null)
            {
                Debug.LogError("[PointerEventHandler] AddHandler:gameObject is null");
                return;
            }
            var handler = go.AddComponentIfNeed<PointClickHandler>();
            // Adding the same delegate twice makes it run twice per click. Each RemoveHandler call
            // takes away one of those copies.
            handler.OnClick += onClickAction;
        }

        public static void RemoveHandler(GameObject go, Action<GameObject> onClickAction)
        {
            if (go == null)
            {
                Debug.LogError("[PointerEventHandler] RemoveHandler:gameObject is null");
                return;
            }
            var handler = go.GetComponent<PointClickHandler>();
            if (handler == null)
            {
                Debug.LogWarning("[PointerEventHandler] RemoveHandler:there is no handler on this gameObject:"
                    + go.name);
                return;
            }
            handler.OnClick -= onClickAction;
        }

        public static void ClearHandler(GameObject go)
        {
            if (go == null)
            {
                Debug.LogError("[PointerEventHandler] RemoveHandler:gameObject is null");
                return;
            }
            var handler = go.GetComponent<PointClickHandler>();
            if (handler == null)
            {
                Debug.LogWarning("[PointerEventHandler] RemoveHandler:there is no handler on this gameObject:"
                    + go.name);
                return;
            }
            // Drops every subscriber at once, including those added by other callers.
            handler.OnClick = null;
        }
    }
}
