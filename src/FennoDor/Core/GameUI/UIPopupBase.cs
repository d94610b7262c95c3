/*
 * Popup base that, in OnInit, binds an optional close button and a click-to-close button by child
 * name and wires both to OnClose. The close button always closes; the click-to-close button closes
 * only while CanClickToClose is true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.Core.GameUI
{
    public abstract class UIPopupBase : UIAnimationComponent
    {
        private Button _clickToClose;
        private Button _closeButton;

        public bool CanClickToClose;

        public override UIComponentType Type => UIComponentType.Popup;
        
        /// <summary>
        /// 点击区域以关闭弹窗 在背景处创建一个按钮使之占满整个Panel
        /// </summary>
        protected virtual string ClickToCloseName => "ClickToClose";
        protected virtual string CloseButtonName => "CloseButton";

       
        #region overrideFunction

        protected override void OnInit()
        {
            base.OnInit();

            _closeButton = this.Bind<Button>(CloseButtonName, true);
            _clickToClose = this.Bind<Button>(ClickToCloseName, true);

            // Either button may be absent; only those found get a listener.
            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(OnClose);
            }

            if (_clickToClose != null)
            {
                _clickToClose.onClick.AddListener(OnClieckToClose);
            }
        }


        #endregion
        

        private void OnClieckToClose()
        {
            // Read at click time, so CanClickToClose can change while the popup is open.
            if (CanClickToClose)
            {
                OnClose();
            }
        }
    }
}
