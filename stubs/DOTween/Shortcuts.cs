// Small working replacement of the tween library used by the games: the extension methods that
// make tweens on transforms and sprite renderers, control them by target, and set them up in a chain.
using System;
using UnityEngine;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins.Core.PathCore;

namespace DG.Tweening
{
    /// <summary>Shortcuts that start a tween on the receiver (the tween's target).</summary>
    public static class TweenShortcuts
    {
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return new Tweener(t, duration, () => from = t.position, p => t.position = Mix(from, end, p, snapping));
        }

        public static Tweener DOMoveX(this Transform t, float end, float duration)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.position.x, p =>
            {
                Vector3 v = t.position;
                v.x = Mix(from, end, p);
                t.position = v;
            });
        }

        public static Tweener DOMoveY(this Transform t, float end, float duration)
        {
            float from = 0;
            return new Tweener(t, duration, () => from = t.position.y, p =>
            {
                Vector3 v = t.position;
                v.y = Mix(from, end, p);
                t.position = v;
            });
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
        {
            Vector3 from = default;
            return new Tweener(t, duration, () => from = t.localPosition, p => t.localPosition = Mix(from, end, p));
        }

        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
        {
            Vector3 from = default;
            return new Tweener(t, duration, () => from = t.localScale, p => t.localScale = Mix(from, end, p));
        }

        /// <summary>Turns the Euler angles to end (the short way with Fast), or by end with LocalAxisAdd.</summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default, to = default;
            return new Tweener(t, duration, () =>
            {
                from = t.eulerAngles;
                to = mode == RotateMode.LocalAxisAdd ? new Vector3(from.x + end.x, from.y + end.y, from.z + end.z)
                    : mode == RotateMode.Fast ? new Vector3(Near(from.x, end.x), Near(from.y, end.y), Near(from.z, end.z)) : end;
            }, p => t.eulerAngles = Mix(from, to, p));
        }

        /// <summary>Moves along a Catmull-Rom curve through the current position and the waypoints;
        /// in 2D top-down mode SetLookAt turns the target about z.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] waypoints, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            PathOptions options = new PathOptions();
            Tweener tween = new Tweener(t, duration, () =>
            {
                Vector3[] points = new Vector3[waypoints.Length + 1];
                points[0] = t.position;
                waypoints.CopyTo(points, 1);
                options.path = new CatmullRomPath(points, resolution);
            }, p =>
            {
                Vector3 here = options.path.GetPoint(p);
                t.position = here;
                if (options.lookAhead > 0)
                {
                    Vector3 ahead = options.path.GetPoint(Math.Min(1, p + options.lookAhead));
                    float dx = ahead.x - here.x, dy = ahead.y - here.y;
                    if (dx * dx + dy * dy > 1e-10f)
                    {
                        Vector3 e = t.eulerAngles;
                        e.z = MathF.Atan2(dy, dx) * 180 / MathF.PI - 90;
                        t.eulerAngles = e;
                    }
                }
            });
            tween.pathOptions = options;
            return tween;
        }

        public static Tweener DOColor(this SpriteRenderer r, Color end, float duration)
        {
            Color from = default;
            return new Tweener(r, duration, () => from = r.color, p => r.color =
                new Color(Mix(from.r, end.r, p), Mix(from.g, end.g, p), Mix(from.b, end.b, p), Mix(from.a, end.a, p)));
        }

        /// <summary>Kills the tweens whose target is this component, without completing them unless asked.</summary>
        public static int DOKill(this Component c, bool complete = false)
        {
            return DOTween.Kill(c, complete);
        }

        public static int DOPause(this Component c)
        {
            return DOTween.Pause(c);
        }

        public static int DOPlay(this Component c)
        {
            return DOTween.Play(c);
        }

        static float Mix(float a, float b, float p)
        {
            return a * (1 - p) + b * p;
        }

        static Vector3 Mix(Vector3 a, Vector3 b, float p, bool snapping = false)
        {
            Vector3 v = new Vector3(Mix(a.x, b.x, p), Mix(a.y, b.y, p), Mix(a.z, b.z, p));
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }

        /// <summary>The angle equal to end (mod 360) nearest to from.</summary>
        static float Near(float from, float end)
        {
            float d = (end - from) % 360;
            d = d > 180 ? d - 360 : d < -180 ? d + 360 : d;
            return from + d;
        }
    }

    /// <summary>Settings chained on a tween; each returns the tween with its own static type.</summary>
    public static class TweenChain
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops -1 plays forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>Waits before starting; the start value is read after the wait.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delayLeft = delay;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        /// <summary>Called once after the end value is applied; replaces an earlier callback.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Pauses the tween; on a null tween does nothing.</summary>
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        /// <summary>Resumes a paused tween from where it stopped; on a null tween does nothing.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = true;
            }
            return t;
        }

        /// <summary>On a path tween: turns the target (+y forward) toward the point lookAhead of the path ahead.</summary>
        public static T SetLookAt<T>(this T t, float lookAhead) where T : Tween
        {
            if (t is Tweener tw && tw.pathOptions != null)
            {
                tw.pathOptions.lookAhead = lookAhead;
            }
            return t;
        }
    }
}
