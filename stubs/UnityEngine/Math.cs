// Stand-in for Unity's smaller math types: Color, Rect, Bounds, Mathf, Random (a fixed seed at start so runs
// repeat), LayerMask and AnimationCurve with its Keyframes.
using System;
using System.Globalization;

namespace UnityEngine
{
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

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    // As in Unity, y grows towards yMax, and top is yMin while bottom is yMax.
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

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public float xMin => x;
        public float xMax => x + width;
        public float yMin => y;
        public float yMax => y + height;
        public float left => xMin;
        public float right => xMax;
        public float top => yMin;
        public float bottom => yMax;

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains((Vector2)point);
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Intersects(Bounds other) =>
            min.x <= other.max.x && max.x >= other.min.x
            && min.y <= other.max.y && max.y >= other.min.y
            && min.z <= other.max.z && max.z >= other.min.z;
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Epsilon = float.Epsilon;
        public const float Deg2Rad = PI / 180f;

        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    }

    public static class Random
    {
        private static System.Random _random = new System.Random(12345);

        /// <summary>
        /// A given seed yields a different sequence here than in Unity, because System.Random
        /// stands in for Unity's own generator.
        /// </summary>
        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        // The upper bound is left out, as in Unity; an empty range gives min.
        public static int Range(int min, int max) => max > min ? _random.Next(min, max) : min;

        public static float Range(float min, float max) => min + (max - min) * value;

        // From 0 to 1, both included.
        public static float value => (float)(_random.Next(int.MaxValue) / (double)(int.MaxValue - 1));

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    public class AnimationCurve
    {
        /// <summary>
        /// This is a plain public array here, so changing an element in place changes the curve
        /// itself. Unity's keys property hands back a copy, so there the changed array has to be
        /// assigned back to take effect.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Cubic Hermite between the two keys around time, with the out tangent of the first and the in
        // tangent of the second (slopes per unit of time); held at the end values outside the keys.
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (var i = 1; i < keys.Length; i++)
            {
                var k1 = keys[i];
                if (time < k1.time)
                {
                    var k0 = keys[i - 1];
                    var dt = k1.time - k0.time;
                    var s = (time - k0.time) / dt;
                    var s2 = s * s;
                    var s3 = s2 * s;
                    return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                        + (3f * s2 - 2f * s3) * k1.value + (s3 - s2) * dt * k1.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
