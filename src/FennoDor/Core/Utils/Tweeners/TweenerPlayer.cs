/*
 * Plays every UITweener on this object and its children together. It calls OnCompleted once after
 * all of them report finishing, counting down from the number of tweeners started.
 */
using UnityEngine;
using Utils;

namespace FennoDor.Core.Utils.Tweeners {
    public class TweenerPlayer : MonoBehaviour {
        int _len = 0;

        UITweener[] _uiTweeners;

        public System.Action<TweenerPlayer> OnCompleted;

        void Awake() {
            _uiTweeners = GetComponentsInChildren<UITweener>();
            if (_uiTweeners.Length <= 0) {
                DebugManager.GetInstance().LogError("cant find tweeners");
                return;
            }

            foreach (var tweener in _uiTweeners) {
                tweener.FinishedEvent += OnTweenCompleted;
            }
        }

        public void Play() {
            _len = _uiTweeners.Length;
            foreach (var tweener in _uiTweeners) {
                tweener.ResetToBeginning();
                tweener.PlayWithDelay();
            }
        }

        void OnTweenCompleted() {
            _len--;
            if (_len <= 0) {
                var onCompleted = this.OnCompleted;
                // The handler is cleared before it is invoked, so it fires once per Play, and a
                // callback may subscribe again for the next run.
                OnCompleted = null;

                onCompleted.SafeInvoke(this);
            }
        }
    }
}
