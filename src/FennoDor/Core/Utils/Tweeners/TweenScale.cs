/*
 * Scales a transform linearly between two vectors as the UITweener base drives a factor. Begin
 * starts a tween on a given object, running from its current scale to a target.
 */
using UnityEngine;

namespace FennoDor.Core.Utils.Tweeners {
    /// <summary>
    /// Tween the object's scale.
    /// </summary>
    public class TweenScale : UITweener {
        public Vector3 from;
        public Vector3 to;

        Transform m_trans;

        public Transform cachedTransform {
            get {
                if (m_trans == null) m_trans = transform;
                return m_trans;
            }
        }

        public Vector3 Value {
            get {
                return cachedTransform.localScale;
            }
            set {
                cachedTransform.localScale = value;
            }
        }

        void Awake() {
            m_trans = transform;
        }

        /// <summary>
        /// Linear blend: factor 0.5 between (1,1,1) and (2,2,2) gives (1.5,1.5,1.5).
        /// </summary>
        protected override void OnUpdate(float factor, bool isFinished) { Value = from * (1f - factor) + to * factor; }


        /// <summary>
        /// Start the tweening operation.
        /// </summary>

        static public TweenScale Begin(GameObject go, float duration, Vector2 toPos) {
            TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
            comp.from = comp.Value;
            // The Vector2 argument widens to a Vector3 with z set to 0.
            comp.to = toPos;

            // A zero or negative duration samples the tween at factor 1 right away and disables
            // the component instead of animating.
            if (duration <= 0f) {
                comp.Sample(1f, true);
                comp.enabled = false;
            }
            return comp;
        }
    }
}
