/*
 * Acts as a drop target: the drag code calls Drop with the dragged object, and the container
 * passes it on to every OnDroped listener.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FennoDor.Core.GameUI.CommonControl.DragComp
{
    /// <summary>
    /// 被拉动的物体可以放进去的容器
    /// </summary>
    public class DropableContainer : MonoBehaviour
    {
        public class DropEvent : UnityEvent<GameObject>
        {
        }

        public DropEvent OnDroped = new DropEvent();

        public void Drop(GameObject go)
        {
            OnDroped.Invoke(go);
        }
    }
}
