/*
 * Tips base that, in OnInit, finds a ClickToClose button and wires it straight to OnClose with no
 * flag check; a missing button only logs an error, and init carries on without it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.Core.GameUI
{
    public abstract class UITipsBase : UIAnimationComponent
    {
        private Button _clickToClose;
        public override UIComponentType Type => UIComponentType.Tips;

        protected virtual string ClickToCloseName => "ClickToClose";

        protected override void OnInit()
        {
            base.OnInit();


            _clickToClose = GameView.Find<Button>(ClickToCloseName, true);
            if (_clickToClose != null)
                _clickToClose.onClick.AddListener(OnClose);
            else
            {
                Debug.LogError("Popup not have 'ClickToClose' object please add one ,it is a pattern for popup ui");
            }
        }
    }
}
