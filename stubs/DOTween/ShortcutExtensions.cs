// Stand-in for DOTween (DG.Tweening): shortcut tweens on engine objects and tween settings.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens started from engine objects, and kills by target.
    /// </summary>
    public static class ShortcutExtensions
    {
        /// <summary>Moves the transform's local position to endValue over duration seconds.</summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localPosition,
                p => target.localPosition = from + (endValue - from) * p));
        }

        /// <summary>
        /// Shakes the camera's local position at random within strength of where it started, and
        /// puts it back at the end.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength)
        {
            Transform trans = target.transform;
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = trans.localPosition,
                p => trans.localPosition = p >= 1f ? from : from + Random.insideUnitSphere * strength));
        }

        /// <summary>Kills the running tweens whose target is this component.</summary>
        public static void DOKill(this Component target)
        {
            DOTween.Kill(target);
        }
    }

    /// <summary>
    /// Settings chained onto a tween.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>Sets the easing curve of the tween.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Sets the object by which the tween is found and killed.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        /// <summary>Sets the callback raised when the tween completes.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
