// Stand-in for the game engine's Component, Behaviour and MonoBehaviour (script base with timers and coroutines).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        internal override bool IsDead => destroyed || (owner is not null && owner.destroyed);

        public GameObject gameObject => owner;
        public Transform transform => owner.transformComponent;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(System.Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        /// <summary>Its object has become live (active and in the scene).</summary>
        internal virtual void WentLive()
        {
        }

        /// <summary>Its object is no longer live, or it was disabled.</summary>
        internal virtual void WentDead()
        {
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (owner is not null && owner.live && !destroyed)
                {
                    if (value)
                    {
                        WentLive();
                    }
                    else
                    {
                        WentDead();
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enableSent;
        internal bool started;

        internal override void WentLive()
        {
            if (!awoken)
            {
                awoken = true;
                HeadlessRuntime.Send(this, "Awake");
            }
            if (owner.live && !IsDead && enabled && !enableSent)
            {
                enableSent = true;
                HeadlessRuntime.Send(this, "OnEnable");
            }
        }

        /// <summary>
        /// Only clears the flag that stops OnEnable being sent twice. No OnDisable message is sent
        /// when the script is disabled or its object stops being live, unlike Unity, which calls
        /// OnDisable in both cases.
        /// </summary>
        internal override void WentDead()
        {
            enableSent = false;
        }

        /// <summary>Calls the named method of this script after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            HeadlessRuntime.AddInvoke(this, methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            HeadlessRuntime.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            HeadlessRuntime.CancelInvokes(this);
        }

        /// <summary>Runs the body up to its first yield at once, then resumes it on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return HeadlessRuntime.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            HeadlessRuntime.StopCoroutines(this);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal int waitKind;          // 0 next frame, 1 seconds, 2 end of frame
        internal double resumeAt;
        internal int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    /// <summary>
    /// A plain class, not derived from YieldInstruction as Unity's WaitForSeconds is; the runtime
    /// tells it apart only by its type when a coroutine yields it.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
