// The engine stand-in's Instantiate: deep copy of a GameObject hierarchy with its components and saved field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class HeadlessRuntime
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject src = original is GameObject g ? g : original is Component c ? c.owner : null;
            if (src is null)
            {
                return original.ShallowCopy();
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    foreach (FieldInfo f in SerializedFields(from.GetType()))
                    {
                        f.SetValue(pair.Value, CopyValue(f.GetValue(from), map));
                    }
                }
            }
            copy.objectName = src.objectName + "(Clone)";
            Transform t = copy.transformComponent;
            t.position = position ?? src.transformComponent.position;
            t.SetWorldAngle(position.HasValue ? Quaternion.ZAngle(rotation) : src.transformComponent.WorldAngle);
            Refresh(copy);
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.objectName, false) { active = src.active };
            Register(g);
            map[src] = g;
            map[src.transformComponent] = g.transformComponent;
            if (parent is not null)
            {
                g.transformComponent.SetParentRaw(parent.transformComponent);
            }
            foreach (Component c in src.components)
            {
                if (!(c is Transform) && !c.IsDead)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    Attach(g, n);
                    map[c] = n;
                }
            }
            foreach (Transform child in src.transformComponent.children)
            {
                CopyTree(child.owner, g, map);
            }
            return g;
        }

        /// <summary>Fields the engine would save: public or [SerializeField], not static/readonly/[NonSerialized], of a saveable type.</summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (!serialized.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Saveable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                serialized[type] = fields = list.ToArray();
            }
            return fields;
        }

        private static bool Saveable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Nested containers pass here, so an int[][] or a List<List<int>> counts as
                // saveable; Unity does not serialize jagged arrays or nested lists.
                return t.GetArrayRank() == 1 && Saveable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Saveable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface)
            {
                return false;
            }
            return (t.IsValueType && t.Assembly == typeof(Vector3).Assembly && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy, whereas Unity's serializer fills a null field
            // of a serializable class with a new instance.
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            // The copy is built from the value's runtime type, so a subclass instance held in a
            // base-class field stays a subclass. Unity serializes by the field's declared type
            // unless the field is marked [SerializeReference].
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine" && t.Assembly == typeof(Vector3).Assembly))
            {
                return v;
            }
            if (v is Array array)
            {
                Array n = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    n.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return n;
            }
            if (v is IList list)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in list)
                {
                    n.Add(CopyValue(e, map));
                }
                return n;
            }
            // A struct arrives as a fresh box; a serializable class is made anew so its own initializers run.
            object copy = t.IsValueType ? v
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in SerializedFields(t))
            {
                f.SetValue(copy, CopyValue(f.GetValue(v), map));
            }
            return copy;
        }
    }
}
