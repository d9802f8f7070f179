// Stand-in for DOTween's shortcut extensions: each one tweens a value of its receiver, which is the
// tween's target for DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }

        static float Snap(float value, bool snapping) { return snapping ? (float)Math.Round(value) : value; }

        /// <summary>Kills the target's running tweens without completing them; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = snapping
                ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<float>(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(y, snapping)), endValue, duration, Lerp);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the alpha of the target's colour, which the getter reads and the setter writes.</summary>
        static Tweener Fade(object target, Func<Color> getColor, Action<Color> setColor, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => getColor().a, a =>
            {
                Color c = getColor();
                setColor(new Color(c.r, c.g, c.b, a));
            }, endValue, duration, Lerp);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration, Lerp);
        }
    
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.localScale.x,
                x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.localPosition.x,
                x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, Lerp);
        }

        /// <summary>
        /// Fast turns the shortest way, FastBeyond360 goes to the angles as they are, LocalAxisAdd adds
        /// them.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tweener tween = new TweenerCore<Vector3>(target, () => target.localEulerAngles, v => target.localEulerAngles = v,
                endValue, duration, Turn(mode));
            // Here LocalAxisAdd only adds the given angles to the starting Euler angles. DOTween
            // turns about the object's local axes, which gives another result when more than one
            // axis turns.
            return mode == RotateMode.LocalAxisAdd ? tween.SetRelative() : tween;
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // No SetRelative is applied here, so LocalAxisAdd goes to the given angles as they
            // are, like FastBeyond360; DOTween adds them.
            return new TweenerCore<Vector3>(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Turn(mode));
        }

        /// <summary>From the angles a towards b: Fast the shortest way, the other modes to b as it is.</summary>
        static Func<Vector3, Vector3, float, Vector3> Turn(RotateMode mode)
        {
            return (a, b, t) => Vector3.LerpUnclamped(a, mode == RotateMode.Fast ? a + WrapAngles(b - a) : b, t);
        }

        static Vector3 WrapAngles(Vector3 d)
        {
            return new Vector3(Mathf.DeltaAngle(0f, d.x), Mathf.DeltaAngle(0f, d.y), Mathf.DeltaAngle(0f, d.z));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<float>(target, () => target.anchoredPosition.x,
                x => target.anchoredPosition = new Vector2(Snap(x, snapping), target.anchoredPosition.y), endValue, duration, Lerp);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = snapping
                ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v, endValue, duration, Lerp);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
        }

        /// <summary>Types the new text over the duration; it ends as the whole string.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled, scrambleMode and scrambleChars are ignored in this stub. The text
            // is cut by plain character count, so a rich-text tag can show half typed, which
            // DOTween avoids when richTextEnabled is true.
            return new TweenerCore<string>(target, () => target.text, text => target.text = text, endValue, duration,
                (a, b, t) => t >= 1f ? b : b.Substring(0, (int)(b.Length * Mathf.Clamp01(t))));
        }
    }
}
