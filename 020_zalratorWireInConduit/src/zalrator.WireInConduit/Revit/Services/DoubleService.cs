using System;
using System.Globalization;

namespace zalrator.WireInConduit.Revit.Services
{
    public class DoubleService
    {
        public double ToDouble(string value)
        {
            // Any exception, including one from a null input in OnlyNumber, ends with 0.
            try
            {
                var valueNumber = OnlyNumber(value);
                return double.Parse(valueNumber, CultureInfo.InvariantCulture);
            }
            catch { }
            return 0;
        }

        private string OnlyNumber(string str)
        {
            string digits = "";
            // Commas become points first, so "1,5 mm" reduces to "1.5".
            str = str.Replace(',', '.').Trim();
            foreach (var c in str)
            {
                if ((c >= '0' && c <= '9') || ((c == '-' || c == '+') && digits.Length == 0) || c == '.')
                {
                    digits += c;
                }
                else
                {
                    break;
                }
            }

            return digits;
        }
    }
}
