// Stand-in for the Unity engine, written for this project: the Quaternion value type (and the rotation math Transform uses).
using System;

namespace UnityEngine
{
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

        /// <summary>
        /// Multiply, Euler and ToEuler are internal in this stub, so scripts get no Quaternion
        /// operator *, Quaternion.Euler or eulerAngles from this struct, unlike Unity, which makes
        /// all three public.
        /// </summary>
        internal static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f) return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        // Unity's order: z first, then x, then y (rotation = Ry * Rx * Rz), angles in degrees.
        internal static Quaternion Euler(Vector3 e)
        {
            double d = Math.PI / 180.0 / 2.0;
            Quaternion qx = new Quaternion((float)Math.Sin(e.x * d), 0f, 0f, (float)Math.Cos(e.x * d));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(e.y * d), 0f, (float)Math.Cos(e.y * d));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(e.z * d), (float)Math.Cos(e.z * d));
            return Multiply(Multiply(qy, qx), qz);
        }

        // Row-major 3x3 rotation matrix.
        internal void ToMatrix(float[] m)
        {
            float n = x * x + y * y + z * z + w * w;
            float s = n > 0f ? 2f / n : 0f;
            float xx = x * x * s, yy = y * y * s, zz = z * z * s;
            float xy = x * y * s, xz = x * z * s, yz = y * z * s;
            float wx = w * x * s, wy = w * y * s, wz = w * z * s;
            m[0] = 1f - yy - zz; m[1] = xy - wz; m[2] = xz + wy;
            m[3] = xy + wz; m[4] = 1f - xx - zz; m[5] = yz - wx;
            m[6] = xz - wy; m[7] = yz + wx; m[8] = 1f - xx - yy;
        }

        // Euler angles in degrees, each normalised to [0, 360), as Unity returns them.
        internal Vector3 ToEuler()
        {
            float[] m = new float[9];
            ToMatrix(m);
            double ex, ey, ez;
            double sx = -m[5];
            if (sx > 1.0) sx = 1.0;
            if (sx < -1.0) sx = -1.0;
            ex = Math.Asin(sx);
            if (Math.Abs(sx) < 0.9999999)
            {
                ey = Math.Atan2(m[2], m[8]);
                ez = Math.Atan2(m[3], m[4]);
            }
            else
            {
                ey = Math.Atan2(-m[6], m[0]);
                ez = 0.0;
            }
            double r = 180.0 / Math.PI;
            return new Vector3(Normalize360(ex * r), Normalize360(ey * r), Normalize360(ez * r));
        }

        private static float Normalize360(double a)
        {
            double v = a % 360.0;
            if (v < 0) v += 360.0;
            // snap tiny errors so that a rotation of zero reads exactly 0
            if (Math.Abs(v) < 1e-4 || Math.Abs(v - 360.0) < 1e-4) v = 0.0;
            return (float)v;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
