/*
 * Routes closing through the overridable OnClose: by default OnClose calls Hide, and
 * HideWithCallback stores the callback before calling OnClose, so a subclass that overrides
 * OnClose decides when Hide runs and the stored callback fires. OnInit is empty and Show only
 * forwards to UIComponent.
 */
using System;
using UnityEngine;

namespace FennoDor.Core.GameUI
{
    public abstract class UIAnimationComponent : UIComponent
    {
        private const string ShowAnimation = "show";
        private const string HideAnimation = "hide";
        private Animator _animator;

        protected virtual string AnimatorName => "Content";

        protected override void OnInit()
        {
        }

        public override void Show(object args = null)
        {
            base.Show(args);
        }

        protected virtual void OnClose()
        {
            Hide();
        }


        /// <summary>
        /// 这个是重写的非最基础Hide接口,用于有动画控制的Hide组件
        /// </summary>
        /// <param name="onHide"></param>
        public override void HideWithCallback(Action onHide)
        {
            OnHideComplete = onHide;
            OnClose();
        }
    }
}
