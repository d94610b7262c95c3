/*
 * List control whose items act as tabs: after the base InitControl it adds a TabControl to the
 * list content and forwards each selection change as the index plus the TItem on the selected
 * Toggle. InitControl must run before Refresh or SetSelect, which use the TabControl it creates.
 */
using System;
using System.Collections.Generic;
using Utils;
using FennoDor.Core.Utils;
using FennoDor.Core.GameUI.CommonControl;
using UnityEngine;
using UnityEngine.UI;
using TabControl = FennoDor.Core.GameUI.CommonControl.TabControl;

namespace FennoDor.Core.GameUI.TemplateControl
{
    public abstract class TabListControl<TItem> : ListControlBase<TItem> where TItem : Component
    {
        public Action<int, TItem> OnSelectChanged;

        private TabControl _tabControl;
        public override void InitControl(Transform content, TItem itemTemplate)
        {
            base.InitControl(content,itemTemplate);
            if (ListContent == null || ItemTemplate == null)
            {
                Debug.LogError("Not Init List Content,and ItemTemplate");
                return;
            }

            _tabControl = ListContent.gameObject.AddComponent<TabControl>();

            _tabControl.SelectChanged += OnSelectedChanged;
        }

        protected void Refresh(int size)
        {
            UpdateData(size);
            _tabControl.RefreshGroup();
        }

        private void OnSelectedChanged(int index, Toggle tab)
        {
            // GetComponent gives null when TItem is not on the Toggle's own GameObject.
            OnSelectChanged.SafeInvoke(index,tab.GetComponent<TItem>());
        }


        public void SetSelect(int index)
        {
            _tabControl.SetSelect(index);
        }
    }
    
    
}
