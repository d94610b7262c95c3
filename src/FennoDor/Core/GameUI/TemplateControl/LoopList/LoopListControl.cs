/*
 * Inspector-driven loop list: Awake passes Content and ItemTemplate to InitControl, skipping it
 * with a logged error when either is unset, and every item refresh goes to the OnGetData delegate.
 * UpdateData must still be called before any data shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.Core.GameUI.TemplateControl.LoopList
{
    public class LoopListControl : LoopListBase<LoopListControlItem>
    {
        public Action<LoopListControlItem> OnGetData;
        public RectTransform Content;
        public LoopListControlItem ItemTemplate;


        private void Awake()
        {
            if (Content == null)
            {
                Debug.LogError("[LoopList] Content == null,please set the value of it");
                return;
            }

            if (ItemTemplate == null)
            {
                Debug.LogError("[LoopList] ItemTemplate == null,please set the value of it");;
                return;
            }

            InitControl(Content, ItemTemplate);
        }

        protected override void OnRefreshData(LoopListControlItem itemBase)
        {
            // With no handler assigned, refreshes do nothing.
            OnGetData?.Invoke(itemBase);
        }
    }
}
