using System.Text.RegularExpressions;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class StringExtension
    {
        /// <summary>
        /// "GroundLightingDevices" to "Ground Lighting Devices"
        /// </summary>
        public static string SeparateCamelCase(this string text)
        {
            return Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }
    }
}
