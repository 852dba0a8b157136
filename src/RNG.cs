/*
 * Wraps one shared System.Random so all game code draws from a single sequence; the range helpers
 * scale its [0, 1) double.
 */
using System;

namespace LorreNor.KingSwing
{
    public static class RNG
    {
        private static System.Random smGenerator = new System.Random();
        public const float FloatThreshold = 1e-6F;

        public static int Next() { return smGenerator.Next(); }

        public static int Next(int max) { return smGenerator.Next(max); }

        /// <summary>
        /// As with System.Random, max is exclusive and must not be below min.
        /// </summary>
        public static int Next(int min, int max) { return smGenerator.Next(min, max); }

        public static double NextDouble() { return smGenerator.NextDouble(); }

        public static double NextDouble(double min, double max)
        {
            // With min 2, max 5 and a draw of 0.5, the result is 2 + 0.5 × 3 = 3.5; max itself is
            // never returned.
            return min + (smGenerator.NextDouble() * (max - min));
        }

        public static float NextFloat()
        {
            return (float)smGenerator.NextDouble();
        }

        public static float NextFloat(float min, float max)
        {
            return min + (float)(smGenerator.NextDouble() * (max - min));
        }
    }
}
