// Small working replacement of DOTween's shortcut extensions for Transform, Image, CanvasGroup and Material (third-party asset).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static readonly Func<float, float, float, float> F = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<Vector3, Vector3, float, Vector3> V = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<Color, Color, float, Color> C = (a, b, t) => a + (b - a) * t;

        /// <summary>A tween from the value read at start to end; t is the eased position.</summary>
        internal static Tweener Make<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener(duration, target, () => start = get(), t => set(t == 1 ? end : lerp(start, end, t)));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => target.position, v => target.position = v, endValue, V);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, F);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, F);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.position.z, v => { Vector3 p = target.position; p.z = v; target.position = p; }, endValue, F);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, V);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, F);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localPosition.z, v => { Vector3 p = target.localPosition; p.z = v; target.localPosition = p; }, endValue, F);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, V);
        }

        /// <summary>Fast turns each axis the short way; FastBeyond360 turns the full difference of the angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = Vector3.zero, delta = Vector3.zero;
            return new Tweener(duration, target, () =>
            {
                start = target.eulerAngles;
                delta = endValue - start;
                if (mode == RotateMode.Fast)
                    delta = new Vector3(Shortest(delta.x), Shortest(delta.y), Shortest(delta.z));
            }, t => target.rotation = Quaternion.Euler(start + delta * t));
        }

        static float Shortest(float angle)
        {
            angle %= 360;
            return angle > 180 ? angle - 360 : angle < -180 ? angle + 360 : angle;
        }

        /// <summary>Swings the scale towards start + punch and back, vibrato half swings that fade out; ends on the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            // DOTween's DOPunchScale also takes an elasticity argument, defaulting to 1, and
            // vibrato is optional there; here there is no elasticity and vibrato must be passed.
            Vector3 start = Vector3.zero;
            return new Tweener(duration, target, () => start = target.localScale, t =>
            {
                float s = t >= 1 ? 0 : Mathf.Sin(t * Math.Max(vibrato, 1) * Mathf.PI) * (1 - t);
                target.localScale = start + punch * s;
            }).SetEase(Ease.Linear);
        }

        /// <summary>Moves the local position through vibrato random offsets a second, shrinking to nothing; ends on the start position.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping)
        {
            Vector3 start = Vector3.zero;
            Vector3[] offsets = null;
            return new Tweener(duration, target, () =>
            {
                start = target.localPosition;
                int n = Math.Max(2, (int)(vibrato * duration));
                offsets = new Vector3[n + 1];
                for (int i = 1; i < n; i++)
                {
                    // randomness is ignored: every offset takes a fully random direction, whereas
                    // in DOTween randomness (0 to 180) limits how far each shake may turn from the
                    // previous one.
                    Vector3 dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                    offsets[i] = dir.normalized * strength * (1 - i / (float)n);
                }
            }, t =>
            {
                int n = offsets.Length - 1;
                float x = Mathf.Clamp01(t) * n;
                int i = Math.Min((int)x, n - 1);
                Vector3 p = start + V(offsets[i], offsets[i + 1], x - i);
                if (snapping)
                    p = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
                target.localPosition = p;
            }).SetEase(Ease.Linear);
        }

        /// <summary>Moves along the current position and the waypoints at constant speed; CatmullRom curves through them.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            List<Vector3> pts = new List<Vector3>();
            List<float> dist = new List<float>();
            Tweener tween = null;
            Func<float, Vector3> at = t =>
            {
                float d = Mathf.Clamp01(t) * dist[dist.Count - 1];
                for (int i = 1; i < pts.Count; i++)
                {
                    if (d <= dist[i] && dist[i] > dist[i - 1])
                        return V(pts[i - 1], pts[i], (d - dist[i - 1]) / (dist[i] - dist[i - 1]));
                }
                return pts[pts.Count - 1];
            };
            tween = new Tweener(duration, target, () =>
            {
                List<Vector3> c = new List<Vector3> { target.position };
                c.AddRange(path);
                pts.Add(c[0]);
                dist.Add(0);
                for (int i = 0; i < c.Count - 1; i++)
                {
                    int steps = pathType == PathType.CatmullRom ? Math.Max(resolution, 1) : 1;
                    Vector3 p0 = c[Math.Max(i - 1, 0)], p1 = c[i], p2 = c[i + 1], p3 = c[Math.Min(i + 2, c.Count - 1)];
                    for (int s = 1; s <= steps; s++)
                    {
                        float u = s / (float)steps;
                        Vector3 p = s == steps ? p2 : 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
                        dist.Add(dist[dist.Count - 1] + (p - pts[pts.Count - 1]).magnitude);
                        pts.Add(p);
                    }
                }
            }, t =>
            {
                Vector3 p = at(t);
                target.position = p;
                if (tween.lookAhead >= 0)
                {
                    Vector3 dir = at(Mathf.Clamp01(t) + tween.lookAhead) - p;
                    if (dir.sqrMagnitude > 1e-8f)
                        target.rotation = Quaternion.LookRotation(dir);
                }
            });
            return tween;
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Make(target, duration, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), F);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Make(target, duration, () => target.color, v => target.color = v, endValue, C);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, duration, () => target.alpha, v => target.alpha = v, endValue, F);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Make(target, duration, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, F);
        }
    }
}
