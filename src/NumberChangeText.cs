/*
 * Animates a Text's number with DOTween toward each value assigned to Number over Duration
 * seconds. Every update writes the value truncated to an integer, so 2.7 shows as 2.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class NumberChangeText : MonoBehaviour
{
    public Text Target;
    public float Number
    {
        set
        {
            if (Target == null) return;
            if (!float.TryParse(Target.text, out _old)) _old = 0;
            // Killing tweens on Target first means a new value replaces any unfinished animation
            // instead of both writing the text.
            Target.DOKill();
            var tween = DOTween.To(() => _number, (n) => _number = n, 
                value, Duration).SetTarget(Target);
            tween.onUpdate = (() =>
            {
                Target.text = ((int)_number).ToString();
            });
        }
    }

    private float _number;
    private float _old;
    public float Duration = 1f;

    private void Awake()
    {
        // The animation starts from the number already shown. Non-numeric text is reset to 0.
        if (Target != null
            && !float.TryParse(Target.text, out _number))
        {
            Target.text = "0";
            _number = 0;
        }
    }
}
