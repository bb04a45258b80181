/*
 * Adds a Clamp extension that limits a double to the range from min to max.
 */
using System;

namespace TalroRen {
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            // Example: 5.0.Clamp(0, 3) gives Max(5, 0) = 5, then Min(3, 5) = 3; if min exceeds
            // max, the result is max.
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
