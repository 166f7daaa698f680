// Stand-in for the game engine's Transform: a 2D position/z-rotation/scale hierarchy (world values follow the parent chain).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField]
        private Vector3 m_LocalPosition;
        [SerializeField]
        private float m_LocalAngle;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>A 2D affine map (a c tx / b d ty) plus z offset and z scale.</summary>
        internal struct Affine
        {
            public float a, b, c, d, tx, ty, tz, sz;

            public Vector3 Apply(Vector3 p)
            {
                return new Vector3(a * p.x + c * p.y + tx, b * p.x + d * p.y + ty, tz + sz * p.z);
            }

            public Vector3 Inverse(Vector3 w)
            {
                float det = a * d - b * c;
                float dx = w.x - tx, dy = w.y - ty;
                if (Math.Abs(det) < 1e-12f)
                {
                    return new Vector3(dx, dy, w.z - tz);
                }
                return new Vector3((d * dx - c * dy) / det, (-b * dx + a * dy) / det, sz != 0 ? (w.z - tz) / sz : w.z - tz);
            }

            public static Affine operator *(Affine p, Affine l)
            {
                return new Affine
                {
                    a = p.a * l.a + p.c * l.b,
                    b = p.b * l.a + p.d * l.b,
                    c = p.a * l.c + p.c * l.d,
                    d = p.b * l.c + p.d * l.d,
                    tx = p.a * l.tx + p.c * l.ty + p.tx,
                    ty = p.b * l.tx + p.d * l.ty + p.ty,
                    tz = p.tz + p.sz * l.tz,
                    sz = p.sz * l.sz
                };
            }
        }

        internal Affine LocalMatrix
        {
            get
            {
                double r = m_LocalAngle * Math.PI / 180.0;
                float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
                return new Affine
                {
                    a = cos * m_LocalScale.x,
                    b = sin * m_LocalScale.x,
                    c = -sin * m_LocalScale.y,
                    d = cos * m_LocalScale.y,
                    tx = m_LocalPosition.x,
                    ty = m_LocalPosition.y,
                    tz = m_LocalPosition.z,
                    sz = m_LocalScale.z
                };
            }
        }

        internal Affine WorldMatrix
        => parentTransform is null ? LocalMatrix : parentTransform.WorldMatrix * LocalMatrix;

        internal float WorldAngle
        => m_LocalAngle + (parentTransform is null ? 0 : parentTransform.WorldAngle);

        /// <summary>Product of the local scales up the chain.</summary>
        internal Vector3 WorldScale
        {
            get
            {
                Vector3 p = parentTransform is null ? Vector3.one : parentTransform.WorldScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        internal Vector3 TransformPoint(Vector3 local)
        {
            return WorldMatrix.Apply(local);
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 position
        {
            get => parentTransform is null ? m_LocalPosition : parentTransform.WorldMatrix.Apply(m_LocalPosition);
            set => m_LocalPosition = parentTransform is null ? value : parentTransform.WorldMatrix.Inverse(value);
        }

        public Quaternion rotation
        {
            get => Quaternion.FromZ(WorldAngle);
            set => SetWorldAngle(Quaternion.ZAngle(value));
        }

        /// <summary>World rotation in degrees; only z is used.</summary>
        public Vector3 eulerAngles
        {
            // x and y read as 0 and the setter uses only value.z, while Unity keeps and applies
            // all three Euler angles.
            get => new Vector3(0, 0, Mathf.Repeat360(WorldAngle));
            set => SetWorldAngle(value.z);
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        internal void SetWorldAngle(float degrees)
        {
            m_LocalAngle = degrees - (parentTransform is null ? 0 : parentTransform.WorldAngle);
        }

        /// <summary>Reparents keeping the world position, rotation and scale; the child becomes the last sibling.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (ReferenceEquals(value, parentTransform))
                {
                    return;
                }
                Vector3 wp = position, ws = WorldScale;
                float wa = WorldAngle;
                SetParentRaw(value);
                position = wp;
                SetWorldAngle(wa);
                Vector3 ps = value == null ? Vector3.one : value.WorldScale;
                m_LocalScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
                HeadlessRuntime.Refresh(gameObject);
            }
        }

        internal void SetParentRaw(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>Direct child with that name (inactive ones too), or null.</summary>
        public Transform Find(string name)
        {
            // Only whole names of direct children are compared. Unity's Transform.Find also
            // follows a path such as "a/b" down the hierarchy.
            foreach (Transform t in children)
            {
                if (t.gameObject.objectName == name)
                {
                    return t;
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }
}
