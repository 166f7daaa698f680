// Stand-in for the game engine's Object and GameObject model (headless, no rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private static long nextId;
        internal readonly long id = ++nextId;
        internal bool destroyed;
        internal string objectName;

        public string name
        {
            get => this is Component c ? c.gameObject.objectName : objectName;
            set
            {
                if (this is Component c)
                {
                    c.gameObject.objectName = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        internal virtual bool IsDead => destroyed;

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDead;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)HeadlessRuntime.Clone(original, null, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)HeadlessRuntime.Clone(original, position, rotation);
        }

        /// <summary>Destroys at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            HeadlessRuntime.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            HeadlessRuntime.DestroyNow(obj);
        }

        /// <summary>First live component of type T, in creation order, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Every live (active, in scene) component of type T, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return HeadlessRuntime.FindAll<T>();
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly Transform transformComponent;
        internal bool active = true;
        internal bool prefab;
        internal bool live;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool register)
        {
            objectName = name;
            transformComponent = new Transform();
            HeadlessRuntime.Attach(this, transformComponent);
            if (register)
            {
                HeadlessRuntime.Register(this);
                HeadlessRuntime.Refresh(this);
            }
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public bool activeSelf => active;

        /// <summary>Active here and up the parent chain (scene or prefab alike).</summary>
        internal bool activeInHierarchy
        => active && (transformComponent.parentTransform is null || transformComponent.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                HeadlessRuntime.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)HeadlessRuntime.AddComponent(this, typeof(T));
        }

        /// <summary>
        /// This stub does not check whether the GameObject itself has been destroyed and still
        /// searches its component list; Unity throws MissingReferenceException when a destroyed
        /// GameObject is used.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(System.Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(list, false, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            if (activeInHierarchy)
            {
                Collect(list, true, false);
            }
            return list.ToArray();
        }

        internal void Collect<T>(List<T> list, bool children, bool includeInactive)
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                }
            }
            if (children)
            {
                foreach (Transform child in transformComponent.children)
                {
                    if (includeInactive || child.gameObject.active)
                    {
                        child.gameObject.Collect(list, true, includeInactive);
                    }
                }
            }
        }

        /// <summary>First live object with that name, or null.</summary>
        public static GameObject Find(string name)
        {
            return HeadlessRuntime.FindObject(name);
        }
    }
}
