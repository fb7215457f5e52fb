/*
 * Extension methods that compare doubles within a tolerance and convert values by fixed factors.
 */
namespace zalrator.WireInConduit
{
    internal static class UtilDouble
    {
        public const double Tolerance = 1E-09;

        public static bool IsAlmostZero(this double a, double tolerance = Tolerance)
        {
            // The comparison is strict: under the default 1E-09, a value of exactly 1E-09 is not
            // almost zero.
            return (tolerance > System.Math.Abs(a));
        }

        public static bool IsAlmostEqualTo(this double a, double b, double tolerance = Tolerance)
        {
            // Compares the difference, so 1.0 and 1.0 + 5E-10 count as equal under the default
            // tolerance.
            return IsAlmostZero((b - a), tolerance);
        }

        private const double ConstLub = 10.7639104167097;
        private const double ConstVoltage = 0.09290304000000019;
        private const double ConstKelvin = 273.15;

        public static double ToVoltage(this double value)
        {
            return value / ConstVoltage;
        }

        public static double ToKelvin(this double value)
        {
            // Adds 273.15: 20 gives 293.15.
            return value + ConstKelvin;
        }

        private const double _inchToMm = 25.4;

        // feet and inches <==> millimetres
        private const double _footToMm = (12 * _inchToMm);
        /// <summary>
        /// _footToMm is 12 × 25.4 = 304.8; the metre, square and cubic factors are derived from it.
        /// </summary>
        private const double _footToMeter = (_footToMm / 1000);
        private const double _sqfToSqm = (_footToMeter * _footToMeter);
        private const double _cubicFootToCubicMeter = (_footToMeter * _footToMeter * _footToMeter);

        /// <summary>
        /// Foot to Mm.
        /// </summary>
        public static double FootToMm(this double length)
        {
            // Example: 2 ft gives 609.6 mm, and MmToFoot maps 609.6 back to 2.
            return length * _footToMm;
        }

        /// <summary>
        /// Mm to Foot.
        /// </summary>
        public static double MmToFoot(this double length)
        {
            return length / _footToMm;
        }
    }
}
