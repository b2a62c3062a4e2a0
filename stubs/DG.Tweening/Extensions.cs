// Stand-in for DOTween's settings and shortcut extensions (DG.Tweening): the chained setters and the DO* calls the game makes.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Chainable settings; each returns the tween it was given.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        /// <summary>true: advances by Time.unscaledDeltaTime.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t.active && t.parent == null) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t.active && t.parent == null) t.playing = false; return t; }
    }

    /// <summary>The DO* shortcuts the game calls.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores the snapping argument of DOMove, DOMoveX and DOMoveY, unlike DOTween,
        /// which rounds the tweened values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        /// <summary>Fades the colour alpha of an Image, Text or TMP_Text.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
    }
}
