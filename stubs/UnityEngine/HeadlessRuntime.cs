// The engine stand-in's internal core: object registry, lifecycle messages, frame loop, Invoke timers, coroutines and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class HeadlessRuntime
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
            public int frame;
            public long seq;
            public bool dead;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        private static long invokeSeq;

        /// <summary>Number of the current (or last) frame; frame n runs at game time n × FrameTime.</summary>
        internal static int Frame;
        internal static double Now => Frame * (double)Headless.Player.FrameTime;

        // ---- registry and lifecycle ----

        internal static void Register(GameObject g)
        {
            objects.Add(g);
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.owner = g;
            g.components.Add(c);
            components.Add(c);
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(g, c);
            if (g.live)
            {
                c.WentLive();
            }
            return c;
        }

        private static bool Alive(Component c)
        {
            return !c.IsDead && c.owner.live;
        }

        /// <summary>Recomputes which objects of the subtree are live and sends Awake/OnEnable to those that became live.</summary>
        internal static void Refresh(GameObject g)
        {
            var woke = new List<GameObject>();
            Recompute(g, woke);
            foreach (GameObject w in woke)
            {
                foreach (Component c in w.components.ToArray())
                {
                    if (!w.live)
                    {
                        break;
                    }
                    if (!c.IsDead)
                    {
                        c.WentLive();
                    }
                }
            }
        }

        private static void Recompute(GameObject g, List<GameObject> woke)
        {
            Transform p = g.transformComponent.parentTransform;
            bool now = !g.destroyed && g.active && (p is null ? !g.prefab : p.owner.live);
            if (now != g.live)
            {
                g.live = now;
                if (now)
                {
                    woke.Add(g);
                }
                else
                {
                    foreach (Component c in g.components)
                    {
                        c.WentDead();
                    }
                    StopOwner(g);
                }
            }
            foreach (Transform child in g.transformComponent.children.ToArray())
            {
                Recompute(child.owner, woke);
            }
        }

        internal static void MakePrefab(GameObject g)
        {
            g.prefab = true;
            Refresh(g);
        }

        internal static T[] FindAll<T>() where T : Object
        {
            var list = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject g in objects)
                {
                    if (g.live)
                    {
                        list.Add((T)(Object)g);
                    }
                }
                return list.ToArray();
            }
            foreach (Component c in components)
            {
                if (c is T t && Alive(c))
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        internal static GameObject FindObject(string name)
        {
            return objects.FirstOrDefault(g => g.live && g.objectName == name);
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, Type arg)
        {
            var key = (type, name, arg);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                Type[] args = arg == null ? Type.EmptyTypes : new[] { arg };
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(name, Declared, null, args, null);
                }
                methods[key] = found;
            }
            return found;
        }

        private static void Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>Sends a parameterless message (most-derived declaration, any access), if the script has it.</summary>
        internal static void Send(MonoBehaviour target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message, null);
            if (m != null)
            {
                Call(m, target, null);
            }
        }

        private static void SendToObject(GameObject g, string message, Type argType, object arg)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb && Alive(mb))
                {
                    // Only a method taking exactly this argument type is found, so an
                    // OnCollisionEnter2D or OnTriggerEnter2D declared without a parameter is never
                    // called. Unity also calls these messages when they are declared without the
                    // parameter.
                    MethodInfo m = FindMethod(mb.GetType(), message, argType);
                    if (m != null)
                    {
                        Call(m, mb, new[] { arg });
                    }
                }
            }
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Now + time, repeat = repeat, frame = Frame, seq = ++invokeSeq });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            foreach (Invocation i in invokes)
            {
                if (ReferenceEquals(i.owner, owner))
                {
                    i.dead = true;
                }
            }
        }

        private static void RunInvokes()
        {
            List<Invocation> due = invokes.Where(i => !i.dead && i.frame < Frame && i.due <= Now + 1e-6).OrderBy(i => i.due).ThenBy(i => i.seq).ToList();
            foreach (Invocation i in due)
            {
                if (i.dead)
                {
                    continue;
                }
                if (!Alive(i.owner))
                {
                    i.dead = true;
                    continue;
                }
                if (i.repeat < 0)
                {
                    i.dead = true;
                }
                else
                {
                    i.due += i.repeat;
                }
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, null);
                if (m == null)
                {
                    i.dead = true;
                    Debug.LogError("Invoke: " + i.owner.GetType().Name + " has no method " + i.method);
                    continue;
                }
                Call(m, i.owner, null);
            }
            invokes.RemoveAll(i => i.dead);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!Alive(owner))
            {
                Debug.LogError("StartCoroutine on inactive object " + owner.name);
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                return;
            }
            object yielded = co.routine.Current;
            co.yieldFrame = Frame;
            // Any other yielded value, such as a nested IEnumerator or a Coroutine, simply resumes
            // on the next frame; Unity waits for a yielded coroutine to finish first.
            co.waitKind = yielded is WaitForSeconds ? 1 : yielded is WaitForEndOfFrame ? 2 : 0;
            co.resumeAt = yielded is WaitForSeconds w ? Now + w.seconds : 0;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (!Alive(co.owner))
                {
                    co.done = true;
                    continue;
                }
                bool ready = endOfFrame ? co.waitKind == 2
                    : co.waitKind == 0 ? co.yieldFrame < Frame
                    : co.waitKind == 1 && co.yieldFrame < Frame && Now >= co.resumeAt - 1e-6;
                if (ready)
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void StopOwner(GameObject g)
        {
            foreach (Invocation i in invokes)
            {
                if (i.owner.owner == g)
                {
                    i.dead = true;
                }
            }
            foreach (Coroutine co in coroutines)
            {
                if (co.owner.owner == g)
                {
                    co.done = true;
                }
            }
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj)
        {
            if (obj)
            {
                toDestroy.Add(obj);
            }
        }

        /// <summary>
        /// No OnDisable or OnDestroy message is sent for a destroyed object or script. Unity calls
        /// OnDestroy on the scripts it destroys, and OnDisable on those that were enabled.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.IsDead)
            {
                return;
            }
            if (obj is GameObject g)
            {
                g.transformComponent.SetParentRaw(null);
                Kill(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    return;
                }
                c.destroyed = true;
                c.owner.components.Remove(c);
                c.WentDead();
                if (c is MonoBehaviour mb)
                {
                    CancelInvokes(mb);
                    StopCoroutines(mb);
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Kill(GameObject g)
        {
            g.destroyed = true;
            g.live = false;
            foreach (Component c in g.components)
            {
                c.destroyed = true;
            }
            StopOwner(g);
            foreach (Transform child in g.transformComponent.children)
            {
                Kill(child.owner);
            }
        }

        // ---- frame ----

        internal static void RunFrame()
        {
            Frame++;
            Input.BeginFrame();
            // The frame loop sends only Start and Update; Unity also calls FixedUpdate and
            // LateUpdate.
            MonoBehaviour[] scripts = components.OfType<MonoBehaviour>().Where(m => Alive(m) && m.enabled).ToArray();
            foreach (MonoBehaviour m in scripts)
            {
                if (!m.started && Alive(m) && m.enabled)
                {
                    m.started = true;
                    Send(m, "Start");
                }
            }
            foreach (MonoBehaviour m in scripts)
            {
                if (Alive(m) && m.enabled)
                {
                    if (!m.started)
                    {
                        m.started = true;
                        Send(m, "Start");
                    }
                    Send(m, "Update");
                }
            }
            RunInvokes();
            RunCoroutines(false);
            // Physics steps exactly once per frame, after Update, invokes and coroutines. In Unity
            // the physics step runs before Update and may run zero, one or several times in a
            // frame.
            PhysicsStep();
            RunCoroutines(true);
            while (toDestroy.Count > 0)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.IsDead);
        }

        internal static void Reset()
        {
            foreach (GameObject g in objects)
            {
                Kill(g);
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            invokes.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            contacts.Clear();
            Frame = 0;
            Input.Clear();
            // Reseeding with 0 makes every reset repeat the same random draws, whereas Unity
            // starts from a different seed on each run.
            Random.InitState(0);
        }
    }
}
