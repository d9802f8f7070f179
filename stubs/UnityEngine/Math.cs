// Stand-ins for Unity's value types and maths helpers: Vector2, Vector3, Quaternion, Color, Rect,
// Mathf and Random, with Unity's conventions (Random.Range(int, int) excludes the maximum).
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }

        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>Rotates by z, then x, then y degrees, as the engine does.</summary>
        public static Quaternion Euler(Vector3 euler)
        {
            return Axis(0f, 1f, 0f, euler.y) * Axis(1f, 0f, 0f, euler.x) * Axis(0f, 0f, 1f, euler.z);
        }

        static Quaternion Axis(float x, float y, float z, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad / 2f, sin = (float)Math.Sin(half);
            return new Quaternion(x * sin, y * sin, z * sin, (float)Math.Cos(half));
        }

        /// <summary>The angles that Euler takes back to this rotation, each from 0 to 360.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                float sinX = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
                float ax = (float)Math.Asin(sinX);
                float ay = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                float az = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                return new Vector3(Mathf.Repeat(ax * Mathf.Rad2Deg, 360f), Mathf.Repeat(ay * Mathf.Rad2Deg, 360f),
                    Mathf.Repeat(az * Mathf.Rad2Deg, 360f));
            }
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        public static Color LerpUnclamped(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

        public float xMin { get { return x; } }
        public float xMax { get { return x + width; } }
        public float yMin { get { return y; } }
        public float yMax { get { return y + height; } }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        }

        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        public override bool Equals(object other) { return other is Rect r && this == r; }

        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ width.GetHashCode() ^ height.GetHashCode(); }
    }

    public static class Mathf
    {
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }

        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }

        public static float Abs(float f) { return Math.Abs(f); }

        public static float Min(float a, float b) { return Math.Min(a, b); }

        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }

        public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }

        /// <summary>The shortest difference between two angles, from -180 to 180.</summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            return delta > 180f ? delta - 360f : delta;
        }
    }

    public static class Random
    {
        static readonly System.Random Generator = new System.Random();

        /// <summary>From min to max, max excluded.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : Generator.Next(min, max);
        }

        /// <summary>From min to just below max.</summary>
        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself never comes out here, while Unity's float
            // Range includes max; for Range(0f, 1f) the result runs from 0 up to just under 1.
            return min + (float)Generator.NextDouble() * (max - min);
        }
    }
}
