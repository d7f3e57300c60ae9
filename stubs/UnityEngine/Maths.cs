// A plain stand-in for the Unity engine's vectors, quaternions and Mathf; System.Numerics does the arithmetic.
// Angles are in degrees, and Euler angles turn about z, then x, then y, as in Unity.
using System;
using System.Globalization;
using Numerics = System.Numerics;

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

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator *(float d, Vector2 a)
        {
            return new Vector2(d * a.x, d * a.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(Numerics.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal Numerics.Vector3 numerics { get { return new Numerics.Vector3(x, y, z); } }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.numerics + b.numerics);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.numerics - b.numerics);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.numerics * d);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Numerics.Vector3.Lerp(a.numerics, b.numerics, Math.Clamp(t, 0, 1)));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        const float Deg2Rad = MathF.PI / 180;
        Numerics.Quaternion value;

        public static Quaternion identity { get { return new Quaternion(Numerics.Quaternion.Identity); } }

        Quaternion(Numerics.Quaternion value)
        {
            this.value = value;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.value * b.value);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            return new Vector3(Numerics.Vector3.Transform(v.numerics, q.value));
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * Deg2Rad, x * Deg2Rad, z * Deg2Rad));
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            return new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis.numerics), angle * Deg2Rad));
        }

        // Takes the shorter way round and normalizes, as Unity does.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(Numerics.Quaternion.Lerp(a.value, b.value, Math.Clamp(t, 0, 1)));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(Numerics.Quaternion.Inverse(rotation.value));
        }

        // Each angle in 0..360, read off the turned axes.
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 right = this * new Vector3(1, 0, 0);
                Vector3 up = this * Vector3.up;
                Vector3 forward = this * new Vector3(0, 0, 1);
                float x = MathF.Asin(Math.Clamp(-forward.y, -1, 1));
                float y;
                float z;
                if (MathF.Abs(forward.y) > 0.9999f)
                {
                    y = MathF.Atan2(-right.z, right.x);
                    z = 0;
                }
                else
                {
                    y = MathF.Atan2(forward.x, forward.z);
                    z = MathF.Atan2(right.y, up.y);
                }
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        static float Degrees(float radians)
        {
            return (radians / Deg2Rad % 360 + 360) % 360;
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        // Halves go to the even number, as in Unity.
        public static float Round(float f)
        {
            return MathF.Round(f);
        }
    }
}
