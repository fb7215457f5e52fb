/*
 * Reads a number from free text by keeping only its leading numeric part, accepting a comma as
 * decimal separator, and returning 0 when that part does not parse.
 */
using System;
using System.Globalization;

namespace zalrator.WireInConduit.Revit.Services
{
    public class DoubleService
    {
        public double ToDouble(string value)
        {
            try
            {
                var double_value = double.Parse(OnlyNumber(value), CultureInfo.InvariantCulture);
                return double_value;
            }
            catch { }
            return 0;
        }
        private string OnlyNumber(string str)
        {
            string result = "";
            str = str.Replace(',', '.').Trim();

            foreach (var item in str)
            {
                if (((item >= '0' && item <= '9') || ((item == '-' || item == '+') && result.Length == 0) || item == '.'))
                {
                    result += item;
                }
                else
                {
                    break;
                }
            }
            return result;
        }
    }
}
