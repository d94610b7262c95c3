/*
 * Shows and hides tab views that are plain GameObjects; an assigned OnSetViewActive fully replaces
 * the default SetActive call, so it must change the view's visibility itself.
 */
using System;
using FennoDor.Core.Utils;
using FennoDor.Core.GameUI.CommonControl;
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.Core.GameUI.TemplateControl
{
    public class TabView : TabViewBase<GameObject>
    {
        /// <summary>
        /// Tab Change 时设置Tab View 的激活状态
        /// </summary>
        public Action<GameObject,bool> OnSetViewActive;

        protected override void SetViewActive(GameObject currentView, bool isActive)
        {
            if (OnSetViewActive != null)
            {
                OnSetViewActive(currentView,isActive);
            }
            else
            {
                currentView.SetActive(isActive);
            }
        }
    }
}
