using System.Collections.Generic;
using UnityEngine;
using FennoDor.Core.Utils;

namespace FennoDor.Core.GameUI.TemplateControl
{
    /// <summary>
    /// Plain list that shows one row per data entry under a content transform, cloning rows from
    /// a template.
    /// </summary>
    public abstract class ListControlBase<TItem> : MonoBehaviour where TItem : Component
    {
        private readonly List<TItem> _items = new List<TItem>();

        /// <summary>
        /// The transform the rows sit under.
        /// </summary>
        public Transform ListContent { get; private set; }

        /// <summary>
        /// The row that new rows are cloned from.
        /// </summary>
        public TItem ItemTemplate { get; private set; }

        /// <summary>
        /// Keeps the content and the template. A template that already sits under the content
        /// becomes the first row; otherwise it is only cloned.
        /// </summary>
        public virtual void InitControl(Transform content, TItem itemTemplate)
        {
            ListContent = content;
            ItemTemplate = itemTemplate;
            _items.Clear();
            if (content != null && itemTemplate != null && itemTemplate.transform.IsChildOf(content))
            {
                itemTemplate.gameObject.SetActive(false);
                _items.Add(itemTemplate);
            }
        }

        /// <summary>
        /// Shows exactly size rows, cloning the template when more are needed and hiding the
        /// rest.
        /// </summary>
        public void UpdateData(int size)
        {
            while (_items.Count < size)
            {
                TItem item = Instantiate(ItemTemplate);
                ListContent.AddChild(item.transform);
                _items.Add(item);
            }

            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].gameObject.SetActive(i < size);
            }
        }
    }
}
