/*
 * Static accessors that each return one label string straight from StringTable, with no caching or
 * formatting.
 */
using Resources;

namespace CircuitParameterHelpers
{
    internal static class TextResources
    {
        public static string GetLabelOne()
        {
            return StringTable.Text89();
        }

        public static string GetLabelTwo()
        {
            return StringTable.Text90();
        }

        public static string GetLabelThree()
        {
            return StringTable.Text91();
        }

        public static string GetLabelFour()
        {
            return StringTable.Text92();
        }
    }
}
