// Stand-in for Unity's Quaternion: unit rotations with Unity's Euler order (Z, then X, then Y, in degrees),
// look rotations, slerp and composition.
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

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var half = angle * Mathf.Deg2Rad * 0.5f;
            var v = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        // Read back from the rotation matrix m of Ry * Rx * Rz: m12 = -sin x, (m10, m11) = cos x (sin z, cos z),
        // (m02, m22) = cos x (sin y, cos y); when cos x is 0 only y + z is known, and z is taken as 0.
        public Vector3 eulerAngles
        {
            get
            {
                double m10 = 2.0 * (x * y + w * z), m11 = 1.0 - 2.0 * (x * x + z * z), m12 = 2.0 * (y * z - w * x);
                var cosX = Math.Sqrt(m10 * m10 + m11 * m11);
                if (cosX < 1e-5)
                {
                    var ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
                    return new Vector3(Degrees(Math.Atan2(-m12, cosX)), Degrees(ey), 0f);
                }
                return new Vector3(Degrees(Math.Atan2(-m12, cosX)),
                    Degrees(Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y))), Degrees(Math.Atan2(m10, m11)));
            }
        }

        private static float Degrees(double radians)
        {
            var d = radians * (180.0 / Math.PI);
            var r = (float)(d - 360.0 * Math.Floor(d / 360.0));
            return r >= 360f ? 0f : r;
        }

        // The rotation whose z axis points along forward and whose y axis lies towards upwards.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = forward.normalized;
            if (f == Vector3.zero)
            {
                return identity;
            }
            var r = Vector3.Cross(upwards, f).normalized;
            if (r == Vector3.zero)
            {
                r = Vector3.Cross(Math.Abs(f.x) < 0.9f ? Vector3.right : Vector3.forward, f).normalized;
            }
            var u = Vector3.Cross(f, r);
            // Columns r, u, f of the rotation matrix, turned into a quaternion from its largest term.
            float m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
            var trace = m00 + m11 + m22;
            if (trace > 0f)
            {
                var s = (float)Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4f);
            }
            if (m00 > m11 && m00 > m22)
            {
                var s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                return new Quaternion(s / 4f, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                var s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                return new Quaternion((m01 + m10) / s, s / 4f, (m12 + m21) / s, (m02 - m20) / s);
            }
            var s2 = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
            return new Quaternion((m02 + m20) / s2, (m12 + m21) / s2, s2 / 4f, (m10 - m01) / s2);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            var dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float sa = 1f - t, sb = t;
            if (dot < 0.9995f)
            {
                var theta = Math.Acos(dot);
                var sin = Math.Sin(theta);
                sa = (float)(Math.Sin(sa * theta) / sin);
                sb = (float)(Math.Sin(t * theta) / sin);
            }
            var q = new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb);
            var n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        // v + w t + q x t with t = 2 (q x v), q the vector part: the rotation q v q^-1.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }
}
