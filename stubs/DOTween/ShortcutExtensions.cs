// Stand-in for DOTween's shortcut extensions on Unity's components. Not DOTween's code; only the
// shortcuts the game calls. They change the real values; the snapping flag is accepted but the
// game never sets it. Axis tweens change only their own axis.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- the kinds of tween ----

        internal static Tweener FloatTo(UnityEngine.Object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
        {
            float from = 0f;
            return DOTween.Add(new Tweener(target, duration, () => { from = get(); }, p => set(from + (end - from) * p)));
        }

        static Tweener VectorTo(UnityEngine.Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => { from = get(); }, p => set(from + (end - from) * p)));
        }

        static Tweener ColorTo(UnityEngine.Object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration)
        {
            Color from = Color.white;
            return DOTween.Add(new Tweener(target, duration, () => { from = get(); }, p =>
            {
                set(new Color(from.r + (end.r - from.r) * p, from.g + (end.g - from.g) * p, from.b + (end.b - from.b) * p, from.a + (end.a - from.a) * p));
            }));
        }

        // Moves to the end while making numJumps arcs of jumpPower height.
        static Tweener JumpTo(UnityEngine.Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => { from = get(); }, p =>
            {
                float arc = Mathf.Clamp01(p) * Math.Max(numJumps, 1);
                arc -= (float)Math.Floor(arc);
                Vector3 v = from + (end - from) * p;
                v.y += jumpPower * 4f * arc * (1f - arc);
                set(v);
            }));
        }

        // Euler angles: Fast turns each axis the short way, FastBeyond360 goes to the angles as given.
        static Tweener RotateTo(UnityEngine.Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, RotateMode mode)
        {
            Vector3 from = Vector3.zero, to = end;
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                from = get();
                if (mode == RotateMode.Fast) to = from + new Vector3(Shortest(end.x - from.x), Shortest(end.y - from.y), Shortest(end.z - from.z));
            }, p => set(from + (to - from) * p)));
        }

        static float Shortest(float degrees)
        {
            float d = degrees % 360f;
            if (d > 180f) return d - 360f;
            if (d < -180f) return d + 360f;
            return d;
        }

        // Shakes around the start along punch, vibrato times, fading out, and ends at the start.
        // Elasticity scales the swings back past the start.
        static Tweener PunchTo(UnityEngine.Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => { from = get(); }, p =>
            {
                float u = Mathf.Clamp01(p);
                float swing = Mathf.Sin(u * Mathf.PI * (vibrato + 1));
                if (swing < 0f) swing *= elasticity;
                set(from + punch * (swing * (1f - u)));
            }));
        }

        // ---- Transform ----

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping flag is ignored by every shortcut in this stub; in DOTween, true rounds
            // the tweened values to whole numbers.
            return VectorTo(t, () => t.position, v => t.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(t, () => t.position.y, y => { Vector3 v = t.position; v.y = y; t.position = v; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return VectorTo(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }

        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // This stub returns a single Tweener for DOJump, DOLocalJump and DOJumpAnchorPos,
            // whereas DOTween returns a Sequence from them, so Sequence members cannot be used on
            // the result.
            return JumpTo(t, () => t.position, v => t.position = v, endValue, jumpPower, numJumps, duration);
        }

        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return JumpTo(t, () => t.localPosition, v => t.localPosition = v, endValue, jumpPower, numJumps, duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return VectorTo(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return DOScale(t, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return FloatTo(t, () => t.localScale.y, y => { Vector3 v = t.localScale; v.y = y; t.localScale = v; }, endValue, duration);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return RotateTo(t, () => t.eulerAngles, v => t.rotation = Quaternion.Euler(v), endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return RotateTo(t, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue, duration, mode);
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return PunchTo(t, () => t.localScale, v => t.localScale = v, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return PunchTo(t, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), punch, duration, vibrato, elasticity);
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return VectorTo(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOJumpAnchorPos(this RectTransform t, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return JumpTo(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, jumpPower, numJumps, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return VectorTo(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration);
        }

        // ---- colours and alphas ----

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return FloatTo(g, () => g.color.a, a => g.color.a = a, endValue, duration);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return ColorTo(g, () => g.color, c => g.color = c, endValue, duration);
        }
    }
}
