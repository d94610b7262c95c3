/*
 * Each frame, polls the interactable flag of the Selectable of type T on the same object and calls
 * the subclass only when that flag differs from the last value seen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.Core.GameUI.CommonControl
{
    public abstract class InteractableChangedFunc<T> : MonoBehaviour where T : Selectable
    {
        private T _target;
        private bool _oldState;
        /// <summary>
        /// 按钮是否可点击状态发生变化的回调函数
        /// </summary>
        /// <param name="interactable"></param>
        protected abstract void OnInteractableChanged(bool interactable);

        protected virtual void Awake()
        {
            _target = GetComponent<T>();
            // Starting from the current state means the first value raises no callback. Subclasses
            // that override Awake must call this one, or Update reads a null target.
            _oldState = _target.interactable;
        }

        private void Update()
        {
            if (_target.interactable == _oldState) return;
            _oldState = _target.interactable;
            OnInteractableChanged(_oldState);
        }
    }
}
