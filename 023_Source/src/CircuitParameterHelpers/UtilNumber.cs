using System;


namespace CircuitParameterHelpers
{
    /// <summary>
    /// Mathematical Utility Class
    /// </summary>
    internal static class UnitConversion
    {
        /// <summary>
        /// IsAlmostEquals tolerance
        /// </summary>
        public const double Tolerance = 1.0e-9;

        /// <summary>
        /// Square Feet
        /// </summary>
        private const double SquareFeetPerSquareMeter = 10.7639104167097;

        /// <summary>
        /// Square Meter
        /// </summary>
        private const double SquareMeterPerSquareFoot = 0.09290304000000019;

        /// <summary>
        /// Celsus Conversion Constant
        /// </summary>
        private const double KelvinOffset = 273.15;

        /// <summary>
        /// Inches Constant
        /// </summary>
        private const double MillimetersPerInch = 25.4;

        /// <summary>
        /// Feet Constant
        /// </summary>
        private const double MillimetersPerFoot = 304.79999999999995;

        /// <summary>
        /// Feet Meter
        /// </summary>
        private const double MetersPerFoot = 0.30479999999999996;

        /// <summary>
        /// Squere Meter
        /// </summary>
        private const double SquareMetersPerSquareFoot = 0.09290303999999998;

        /// <summary>
        /// Cubic Meter
        /// </summary>
        private const double CubicMetersPerCubicFoot = 0.02831684659199999;

        /// <summary>
        /// Determines whether the number a is close to zero
        /// Tests the absolute value of a against Tolerance
        /// </summary>
        /// <param name="value">Value to test</param>
        /// <param name="tolerance">Tolerance</param>
        /// <returns></returns>
        public static bool IsNearZero(this double value, double tolerance = Tolerance)
        {
            // Strict comparison: a magnitude exactly equal to tolerance is not near zero, and NaN
            // never is.
            return (tolerance > System.Math.Abs(value));
        }

        /// <summary>
        /// Determines whether the distance between two numbers a and b is close to zero
        /// Tests the absolute value of (b - a) against Tolerance
        /// </summary>
        /// <param name="value">Value to test</param>
        /// <param name="reference">Reference value</param>
        /// <param name="tolerance">Tolerance</param>
        public static bool IsNearEqual(this double value, double reference, double tolerance = Tolerance)
        {
            return IsNearZero((reference - value), tolerance);
        }


        /// <summary>
        /// Convert square meter to square feet, 1 square foot = 0.09290304 square meter
        /// </summary>
        /// <param name="value">Number to convert</param>
        /// <returns></returns>
        public static double ToSquareFeet(this double value)
        {
            // 1 m² / 0.09290304 ≈ 10.764 ft².
            return (value / SquareMeterPerSquareFoot);
        }

        /// <summary>
        /// Convert Celsus to Kelvin
        /// </summary>
        /// <param name="value">Number to convert</param>
        /// <returns></returns>
        public static double ToKelvin(this double value)
        {
            // 20 °C gives 293.15 K.
            return (value + KelvinOffset);
        }

        /// <summary>
        /// Convert Feet to Millimeters
        /// </summary>
        /// <param name="value">Number to convert</param>
        /// <returns></returns>
        public static double ToMillimeters(this double value)
        {
            // Input must be in feet: 2 ft gives 609.6 mm.
            return value * MillimetersPerFoot;
        }

        /// <summary>
        /// Convert Millimeters to Feet
        /// </summary>
        /// <param name="value">Number to convert</param>
        /// <returns></returns>
        public static double ToFeet(this double value)
        {
            // Input must be in millimetres: 304.8 mm gives 1 ft.
            return value / MillimetersPerFoot;
        }
    }
}
