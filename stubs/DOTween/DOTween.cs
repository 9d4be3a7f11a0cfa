/*
 * Stand-in for DOTween: a tween that sets its end value at once, since nothing here animates.
 */
using UnityEngine;

namespace DG.Tweening;

public enum Ease { Linear, OutBack }

public class Tween
{
    public Ease ease { get; internal set; }
}

public class Tweener : Tween { }

public static class ShortcutExtensions
{
    public static Tweener DOScale(this Transform target, float endValue, float duration)
    {
        target.localScale = Vector3.one * endValue;
        return new Tweener();
    }
}

public static class TweenSettingsExtensions
{
    public static T SetEase<T>(this T tween, Ease ease) where T : Tween
    {
        tween.ease = ease;
        return tween;
    }
}
