// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        /// <summary>
        /// Always the smallest denormal here; Unity uses the smallest normal float where denormals
        /// flush to zero.
        /// </summary>
        public const float Epsilon = float.Epsilon;

        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        // Equal up to float rounding: a millionth of the larger size apart, or a few of the smallest floats near zero.
        public static bool Approximately(float a, float b)
        {
            float size = Math.Max(Math.Abs(a), Math.Abs(b));
            // A gap equal to the bound passes here; Unity needs it strictly smaller.
            return Math.Abs(a - b) <= Math.Max(size / 1000000f, 8f * Epsilon);
        }
    }
}
