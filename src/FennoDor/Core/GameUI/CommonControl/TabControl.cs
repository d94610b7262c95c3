using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.Core.GameUI.CommonControl
{
    /// <summary>
    /// Sits on the parent of a row of tabs. The Toggles on its direct children are the tabs, in
    /// sibling order; switching one on switches the others off and raises SelectChanged.
    /// </summary>
    public class TabControl : MonoBehaviour
    {
        /// <summary>
        /// Raised with the tab's index and Toggle when a tab is switched on.
        /// </summary>
        public event Action<int, Toggle> SelectChanged;

        private readonly List<Toggle> _tabs = new List<Toggle>();
        private readonly HashSet<Toggle> _hooked = new HashSet<Toggle>();
        private bool _switching;

        private void Awake()
        {
            RefreshGroup();
        }

        /// <summary>
        /// Collects the Toggles on the direct children again, for example after rows were added.
        /// </summary>
        public void RefreshGroup()
        {
            _tabs.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                Toggle tab = transform.GetChild(i).GetComponent<Toggle>();
                if (tab == null)
                {
                    continue;
                }

                _tabs.Add(tab);
                if (_hooked.Add(tab))
                {
                    tab.onValueChanged.AddListener(isOn => OnTabChanged(tab, isOn));
                }
            }
        }

        /// <summary>
        /// Switches the tab at index on. When it is on already, SelectChanged is raised anyway.
        /// </summary>
        public void SetSelect(int index)
        {
            Toggle tab = _tabs[index];
            if (tab.isOn)
            {
                OnTabChanged(tab, true);
            }
            else
            {
                tab.isOn = true;
            }
        }

        private void OnTabChanged(Toggle tab, bool isOn)
        {
            int index = _tabs.IndexOf(tab);
            if (_switching || index < 0)
            {
                return;
            }

            _switching = true;
            if (isOn)
            {
                foreach (Toggle other in _tabs)
                {
                    if (other != tab)
                    {
                        other.isOn = false;
                    }
                }
            }
            else if (!_tabs.Exists(t => t.isOn))
            {
                // The last tab that was on stays on, so one tab is always selected.
                tab.isOn = true;
            }

            _switching = false;

            if (isOn)
            {
                SelectChanged?.Invoke(index, tab);
            }
        }
    }
}
