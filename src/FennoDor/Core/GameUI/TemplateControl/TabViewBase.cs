/*
 * Pairs each tab of a TabControl with the view at the same index in TabViewList. Awake subscribes
 * to selection changes and hides every view, so Tabs and TabViewList must be set before then. On a
 * selection the previous view is hidden only when the index differs, and the view at the new index
 * is then shown; an index past the list shows nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FennoDor.Core.GameUI.CommonControl;

namespace FennoDor.Core.GameUI.TemplateControl
{
    public abstract class TabViewBase<TView> : MonoBehaviour
    {
        public TabControl Tabs;
        public List<TView> TabViewList;
        protected TView CurrentView;
        public int CurrentIndex { get; private set; }

        protected abstract void SetViewActive(TView currentView, bool isActive);

        private void Awake()
        {
            Tabs.SelectChanged += OnSelectChanged;
            foreach (var tabView in TabViewList)
            {
                SetViewActive(tabView, false);
            }
        }

        private void OnSelectChanged(int index, Toggle tab)
        {
            // CurrentIndex starts at 0, so a first selection of 0 skips this block; CurrentView is
            // still unset then, so nothing needs hiding.
            if (CurrentIndex != index)
            {
                CurrentIndex = index;
                //此时Current没有赋值是原位置
                if (CurrentView != null)
                {
                    SetViewActive(CurrentView, false);
                }
            }

            CurrentView = GetCurrentView();
            if (CurrentView != null)
            {
                SetViewActive(CurrentView, true);
            }
        }

        private TView GetCurrentView()
        {
            if (TabViewList.Count == 0)
            {
                Debug.LogWarning("[UITabPanelBase] not add any view ,plase use AddTabView(UIBase tabView) to add view");
            }

            return CurrentIndex < TabViewList.Count ? TabViewList[CurrentIndex] : default(TView);
        }

        public void SetSelect(int tabIndex)
        {
            Tabs.SetSelect(tabIndex);
        }
    }
}
