// Small working replacement of the tween library used by the games: the Catmull-Rom curve of
// path tweens, walked at constant speed, and the options of a path tween.
using System;
using UnityEngine;
using DG.Tweening.Plugins.Core.PathCore;

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>
    /// A Catmull-Rom curve through every point, first to last. Each segment is sampled
    /// `resolution` times to measure the length, so GetPoint spreads fractions evenly along it.
    /// </summary>
    public class CatmullRomPath
    {
        readonly Vector3[] points;
        readonly int resolution;
        readonly float[] lengths;

        public CatmullRomPath(Vector3[] points, int resolution)
        {
            this.points = points;
            this.resolution = Math.Max(1, resolution);
            lengths = new float[(points.Length - 1) * this.resolution + 1];
            Vector3 prev = points[0];
            for (int i = 1; i < lengths.Length; i++)
            {
                Vector3 p = Evaluate((float)i / this.resolution);
                float dx = p.x - prev.x, dy = p.y - prev.y, dz = p.z - prev.z;
                lengths[i] = lengths[i - 1] + MathF.Sqrt(dx * dx + dy * dy + dz * dz);
                prev = p;
            }
        }

        /// <summary>The point at fraction t (0 to 1) of the curve's length.</summary>
        public Vector3 GetPoint(float t)
        {
            int n = lengths.Length - 1;
            if (t <= 0 || n == 0)
            {
                return points[0];
            }
            if (t >= 1)
            {
                return points[points.Length - 1];
            }
            float d = t * lengths[n];
            int k = Array.BinarySearch(lengths, d);
            k = Math.Clamp(k < 0 ? ~k - 1 : k, 0, n - 1);
            float seg = lengths[k + 1] - lengths[k];
            return Evaluate((k + (seg > 0 ? (d - lengths[k]) / seg : 0)) / resolution);
        }

        /// <summary>Curve at u, where segment i runs from u = i to i + 1; the ends are mirrored.</summary>
        Vector3 Evaluate(float u)
        {
            int last = points.Length - 1;
            int i = Math.Min((int)u, last - 1);
            float t = u - i;
            Vector3 p1 = points[i], p2 = points[i + 1];
            Vector3 p0 = i > 0 ? points[i - 1] : Mirror(p1, p2);
            Vector3 p3 = i + 2 <= last ? points[i + 2] : Mirror(p2, p1);
            return new Vector3(Blend(p0.x, p1.x, p2.x, p3.x, t), Blend(p0.y, p1.y, p2.y, p3.y, t), Blend(p0.z, p1.z, p2.z, p3.z, t));
        }

        static Vector3 Mirror(Vector3 p, Vector3 other)
        {
            return new Vector3(2 * p.x - other.x, 2 * p.y - other.y, 2 * p.z - other.z);
        }

        static float Blend(float a, float b, float c, float d, float t)
        {
            return 0.5f * (2 * b + (c - a) * t + (2 * a - 5 * b + 4 * c - d) * t * t + (3 * b - a - 3 * c + d) * t * t * t);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Settings of a path tween and its curve, built when the tween starts.</summary>
    public class PathOptions
    {
        internal float lookAhead = -1;
        internal CatmullRomPath path;
    }
}
