/*
 * Show(TData) keeps the data in DataT and runs OnEnable on every call before activating and
 * refreshing; it bypasses UIComponent.Show, so Data is left unchanged. Refresh does nothing unless
 * overridden.
 */
using UnityEngine;

namespace FennoDor.Core.GameUI
{
    public abstract class UIControlBaseTemplate<TData> : UIAnimationComponent
    {
        protected TData DataT;
        public override UIComponentType Type => UIComponentType.Control;

        public void Show(TData data)
        {
            DataT = data;
            OnEnable();
            if (!GameObject.activeSelf)
            {
                GameObject.SetActive(true);
            }
            Refresh();
        }

        public override void Refresh()
        {
           
        }
    }
}
