/*
 * Maps linear progress to an exponential ease-out or ease-in-out curve, pinned to exactly 0 and 1
 * at the ends.
 */
using System;

namespace Assets.Scripts.Utils
{
    public static class TweenEases
    {
        public enum EaseType
        {
            EaseInOutExpo,
            Ease_OutExpo
        }

        // Maps progress t (0 to 1) to eased progress.
        public static float Evaluate(EaseType ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (ease == EaseType.Ease_OutExpo)
            {
                // Example: t = 0.1 gives 1 - 2^-1 = 0.5.
                return 1f - MathF.Pow(2f, -10f * t);
            }
            // The two halves meet at t = 0.5, where both give 0.5.
            if (t < 0.5f)
            {
                return MathF.Pow(2f, 20f * t - 10f) / 2f;
            }
            return (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
        }
    }
}
