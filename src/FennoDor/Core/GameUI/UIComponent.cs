/*
 * Lifecycle base for UI pieces built on GameEntity: Init resets the first-show flag, runs
 * GameEntity's Init and only on success runs OnInit. Show stores the data, enables the object on
 * the first call or when inactive, and always calls Refresh; Hide disables it when active and then
 * fires OnHideComplete once.
 */
using System;
using UnityEngine;
using Utils;
using FennoDor.Core.Base;

namespace FennoDor.Core.GameUI
{
    public abstract class UIComponent : GameEntity
    {
        protected Action OnHideComplete;
        private bool _firstShow;

        public abstract UIComponentType Type { get; }

        public object Data { get; private set; }

        public bool IsShowing => GameObject != null && GameObject.activeSelf;

        protected abstract void OnInit();

        public abstract void Refresh();

        public override bool Init(GameObject go)
        {
            _firstShow = true;
            if (!base.Init(go))
            {
                return false;
            }

            OnInit();
            return true;
        }

        public virtual void Show(object data = null)
        {
            Data = data;
            // The first Show runs OnEnable even on an object that starts active, so OnEnable comes
            // before the first Refresh.
            if (!GameObject.activeSelf || _firstShow)
            {
                OnEnable();
                GameObject.SetActive(true);
                _firstShow = false;
            }

            Refresh();
        }

        public virtual void Hide()
        {
            if (GameObject.activeSelf)
            {
                OnDisable();
                GameObject.SetActive(false);
            }

            // Runs even when already hidden, and is cleared so a stored callback fires at most
            // once.
            OnHideComplete.SafeInvoke();
            OnHideComplete = null;
        }

        public virtual void HideWithCallback(Action onHide)
        {
            OnHideComplete = onHide;
            Hide();
        }

        public void SetActive(bool active)
        {
            GameObject.SetActive(active);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public override void Dispose(bool needDestroyObj = false)
        {
            // OnDisable runs on dispose whether or not the object is shown.
            OnDisable();
            base.Dispose(needDestroyObj);
        }
    }
}
