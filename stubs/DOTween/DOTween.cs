// Small working replacement of the tween library used by the games: the static entry points that
// find, kill, pause and resume live tweens by id or by target.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// A string key matches tween ids by value, another key a tween's target by reference; a
    /// GameObject key also matches tweens whose target is one of its components. A null key
    /// matches nothing. Lists are oldest first; methods return how many tweens they touched.
    /// </summary>
    public static class DOTween
    {
        public static int Kill(object targetOrId, bool complete = false)
        {
            return Each(Find(targetOrId, true, true, false), t => t.Kill(complete));
        }

        public static int KillAll(bool complete = false)
        {
            return Each(TweenRunner.Live.ToArray(), t => t.Kill(complete));
        }

        public static int Pause(object targetOrId)
        {
            return Each(Find(targetOrId, true, true, false), t => t.Pause());
        }

        public static int Play(object targetOrId)
        {
            return Each(Find(targetOrId, true, true, false), t => t.Play());
        }

        public static int PauseAll()
        {
            return Each(TweenRunner.Live.ToArray(), t => t.Pause());
        }

        public static int PlayAll()
        {
            return Each(TweenRunner.Live.ToArray(), t => t.Play());
        }

        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            return Find(id, true, false, playingOnly);
        }

        public static List<Tween> TweensByTarget(object target, bool playingOnly = false)
        {
            return Find(target, false, true, playingOnly);
        }

        /// <summary>True while a live tween (playing or paused) has this target.</summary>
        public static bool IsTweening(object target)
        {
            return Find(target, false, true, false).Count > 0;
        }

        static List<Tween> Find(object key, bool byId, bool byTarget, bool playingOnly)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in TweenRunner.Live)
            {
                bool match = key != null && (byId && Equals(t.id, key) || byTarget && !(key is string)
                    && (ReferenceEquals(t.target, key) || key is GameObject go && t.target is Component c && c != null && ReferenceEquals(c.gameObject, go)));
                if (match && (t.playing || !playingOnly))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        static int Each(IList<Tween> tweens, Action<Tween> action)
        {
            foreach (Tween t in tweens)
            {
                action(t);
            }
            return tweens.Count;
        }
    }
}
