// Small working replacement of the tween library used by the games: the tween types, their
// timing (delay, loops, ease, pause, completion) and the enums the scripts name.
using System;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>OutQuad is the default; the scripts only ask for Linear.</summary>
    public enum Ease { Linear, OutQuad }

    public enum LoopType { Restart, Yoyo }

    /// <summary>Fast: short way to the end angle; FastBeyond360: to the end angle as given;
    /// LocalAxisAdd: adds the angles to the start.</summary>
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public enum PathType { CatmullRom }

    public enum PathMode { TopDown2D }

    /// <summary>
    /// A running tween. It plays on creation, reads its start value when it starts (after its
    /// delay) and is ticked every frame by the TweenRunner until it completes or is killed.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>The object the tween animates (the Transform or SpriteRenderer).</summary>
        public object target { get; }
        internal object id;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal double delayLeft;
        internal TweenCallback onComplete;
        internal bool active = true, playing = true;
        // Frame times are summed in double and ends are met within Eps, so that n frames of
        // 0.02 s finish a tween of n × 0.02 s.
        const double Eps = 1e-4;
        readonly float duration;
        bool started;
        double elapsed;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenRunner.Add(this);
        }

        /// <summary>Time played, loops included, delay excluded. Setting it shows that point at once.</summary>
        public float fullPosition
        {
            get { return (float)elapsed; }
            set
            {
                if (!active || TargetGone())
                {
                    return;
                }
                delayLeft = 0;
                elapsed = Math.Max(0, loops < 0 ? value : Math.Min(value, duration * loops));
                ForceInit();
                Show(false);
            }
        }

        /// <summary>Removes the tween; with complete it first jumps to the end and calls back.</summary>
        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete && !TargetGone())
            {
                ForceInit();
                Finish();
            }
            else
            {
                TweenRunner.Remove(this);
            }
        }

        /// <summary>Reads the start value now instead of at the first update.</summary>
        public void ForceInit()
        {
            if (active && !started && !TargetGone())
            {
                started = true;
                Capture();
            }
        }

        internal abstract void Capture();

        internal abstract void SetValue(float p);

        internal void Step(float dt)
        {
            if (TargetGone())
            {
                TweenRunner.Remove(this);
                return;
            }
            if (!playing)
            {
                return;
            }
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > Eps)
                {
                    return;
                }
                dt = (float)Math.Max(0, -delayLeft);
                delayLeft = 0;
            }
            ForceInit();
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops - Eps)
            {
                Finish();
            }
            else
            {
                Show(false);
            }
        }

        void Finish()
        {
            elapsed = duration * Math.Max(loops, 1);
            Show(true);
            TweenRunner.Remove(this);
            onComplete?.Invoke();
        }

        void Show(bool end)
        {
            int loop = (int)(duration > 0 ? (elapsed + Eps) / duration : 0);
            float f = duration > 0 ? (float)Math.Max(0, elapsed / duration - loop) : 1;
            if (end || loops >= 0 && loop >= loops)
            {
                loop = Math.Max(loops, 1) - 1;
                f = 1;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                f = 1 - f;
            }
            SetValue(ease == Ease.Linear ? f : f * (2 - f));
        }

        bool TargetGone()
        {
            if (target is Component c)
            {
                return c == null || c.gameObject == null;
            }
            return target is UnityEngine.Object o && o == null;
        }
    }

    /// <summary>A tween of one value of its target, made by the shortcut extensions.</summary>
    public class Tweener : Tween
    {
        readonly Action capture;
        readonly Action<float> apply;
        internal PathOptions pathOptions;

        internal Tweener(object target, float duration, Action capture, Action<float> apply) : base(target, duration)
        {
            this.capture = capture;
            this.apply = apply;
        }

        internal override void Capture()
        {
            capture();
        }

        internal override void SetValue(float p)
        {
            apply(p);
        }

        /// <summary>Point at fraction t of a path tween's length (the path is built on start or ForceInit).</summary>
        public Vector3 PathGetPoint(float t)
        {
            return pathOptions?.path != null ? pathOptions.path.GetPoint(t) : Vector3.zero;
        }
    }
}
