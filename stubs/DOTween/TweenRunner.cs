// Small working replacement of the tween library used by the games: the hidden behaviour that
// keeps the live tweens (oldest first) and ticks them every frame with Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Made on a GameObject of its own by the first tween. When that object has been destroyed
    /// (a new scene) the tweens it kept are dropped, and the next tween makes a new runner.
    /// </summary>
    public class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>The live tweens in creation order.</summary>
        internal static List<Tween> Live
        {
            get
            {
                if (!ReferenceEquals(instance, null) && instance == null)
                {
                    foreach (Tween t in tweens)
                    {
                        t.active = false;
                    }
                    tweens.Clear();
                    instance = null;
                }
                return tweens;
            }
        }

        internal static void Add(Tween t)
        {
            Live.Add(t);
            if (ReferenceEquals(instance, null))
            {
                instance = new GameObject("[TweenRunner]").AddComponent<TweenRunner>();
            }
        }

        internal static void Remove(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        void Update()
        {
            if (this != instance)
            {
                return;
            }
            // Tweens made or killed by callbacks during the pass are left out of it.
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active)
                {
                    t.Step(Time.deltaTime);
                }
            }
        }
    }
}
