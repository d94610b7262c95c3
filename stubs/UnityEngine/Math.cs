// Stand-in for the Unity engine (UnityEngine): vectors, rectangles, Mathf and Random.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>A 2D vector.</summary>
    public struct Vector2
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Creates (x, y).</summary>
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>Component-wise difference.</summary>
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        /// <summary>Approximately equal (squared distance below 1e-10).</summary>
        public static bool operator ==(Vector2 a, Vector2 b)
        {
            var d = a - b;
            return d.x * d.x + d.y * d.y < 1e-10f;
        }

        /// <summary>Not approximately equal.</summary>
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        /// <summary>Adds z = 0.</summary>
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        /// <summary>Exact component equality.</summary>
        public override bool Equals(object other) => other is Vector2 v && x.Equals(v.x) && y.Equals(v.y);

        /// <summary>Hash of the components.</summary>
        public override int GetHashCode() => HashCode.Combine(x, y);

        /// <summary>"(x, y)" with two decimals.</summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    /// <summary>A 3D vector.</summary>
    public struct Vector3
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Z component.</summary>
        public float z;

        /// <summary>Creates (x, y, z).</summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>Creates (x, y, 0).</summary>
        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        /// <summary>(0, 0, 0).</summary>
        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        /// <summary>(1, 1, 1).</summary>
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        /// <summary>Component-wise product.</summary>
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        /// <summary>Component-wise sum.</summary>
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        /// <summary>Component-wise difference.</summary>
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        /// <summary>Negation.</summary>
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);

        /// <summary>Scales by a number.</summary>
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        /// <summary>Approximately equal (squared distance below 1e-10).</summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
        }

        /// <summary>Not approximately equal.</summary>
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        /// <summary>Exact component equality.</summary>
        public override bool Equals(object other) => other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);

        /// <summary>Hash of the components.</summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        /// <summary>"(x, y, z)" with two decimals.</summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);

        /// <summary>Component-wise a / b, giving 0 where b is 0.</summary>
        internal static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }

    /// <summary>A rectangle given by its lower-left corner, width and height.</summary>
    public struct Rect
    {
        /// <summary>Creates a rectangle.</summary>
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>Left edge.</summary>
        public float x { get; set; }

        /// <summary>Bottom edge.</summary>
        public float y { get; set; }

        /// <summary>Width.</summary>
        public float width { get; set; }

        /// <summary>Height.</summary>
        public float height { get; set; }

        /// <summary>Left edge.</summary>
        public float xMin => x;

        /// <summary>Bottom edge.</summary>
        public float yMin => y;

        /// <summary>Top edge.</summary>
        public float yMax => y + height;
    }

    /// <summary>Padding on the four sides of a rectangle.</summary>
    public class RectOffset
    {
        /// <summary>Sets the four sides.</summary>
        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        /// <summary>Left padding.</summary>
        public int left { get; set; }

        /// <summary>Right padding.</summary>
        public int right { get; set; }

        /// <summary>Top padding.</summary>
        public int top { get; set; }

        /// <summary>Bottom padding.</summary>
        public int bottom { get; set; }
    }

    /// <summary>Float math helpers.</summary>
    public static class Mathf
    {
        /// <summary>Absolute value.</summary>
        public static int Abs(int value) => Math.Abs(value);

        /// <summary>Limits value to [min, max].</summary>
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        /// <summary>Limits value to [0, 1].</summary>
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        /// <summary>Interpolates from a to b by t clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>Smallest integer not below f.</summary>
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        /// <summary>Largest integer not above f.</summary>
        public static float Floor(float f) => (float)Math.Floor(f);
    }

    /// <summary>Random numbers.</summary>
    public static class Random
    {
        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) => min + (float)System.Random.Shared.NextDouble() * (max - min);

        /// <summary>A random point inside the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.x * p.x + p.y * p.y + p.z * p.z <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
