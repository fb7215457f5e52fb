using System.Text.RegularExpressions;

namespace zalrator.AppLoader
{
    /// <summary>
    /// StringExtension
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Split the columns of a text separated by two or more spaces
        /// </summary>
        public static string[] SplitDoubleSpace(this string value)
        {
            return Regex.Split(value.Trim(), @"\s{2,}");
        }
    }
}
