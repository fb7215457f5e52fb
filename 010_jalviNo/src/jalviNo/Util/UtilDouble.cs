using System;

namespace jalviNo
{
    /// <summary>
    /// Util Double
    /// </summary>
    internal static class UtilDouble
    {
        /// <summary>
        /// Tolerance Value
        /// </summary>
        public const double Tolerance = 0.000000001;

        /// <summary>
        /// Verify if this double is equal to Zero.
        /// </summary>
        /// <param name="a">double</param>
        /// <param name="tolerance">tolerance</param>
        /// <returns></returns>
        public static bool IsAlmostZero(this double a, double tolerance = Tolerance)
        {
            // The comparison is strict. With the default tolerance, 1e-10 counts as zero, but
            // exactly 1e-9 does not.
            return tolerance > Math.Abs(a);
        }

        /// <summary>
        /// Verify if it this double is equal to another Number.
        /// </summary>
        /// <param name="a">double</param>
        /// <param name="b">double</param>
        /// <param name="tolerance">tolerance</param>
        /// <returns></returns>
        public static bool IsAlmostEqualTo(this double a, double b, double tolerance = Tolerance)
        {
            // For example, 0.3 and 0.1 + 0.2 differ by about 5.6e-17 and compare equal.
            return (b - a).IsAlmostZero(tolerance);
        }
    }
}
