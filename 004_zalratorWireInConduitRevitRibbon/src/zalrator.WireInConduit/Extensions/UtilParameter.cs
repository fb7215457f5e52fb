using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// Set built-in parameters and compare names of elements
    /// </summary>
    public static class UtilParameter
    {
        public static bool SetParameter(this Element element, BuiltInParameter builtInParameter, ElementId value)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        public static bool SetParameter(this Element element, BuiltInParameter builtInParameter, string value)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        public static bool SetParameter(this Element element, BuiltInParameter builtInParameter, double value)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        public static bool SetParameter(this Element element, BuiltInParameter builtInParameter, int value)
        {
            var parameter = element.get_Parameter(builtInParameter);
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        /// <summary>
        /// Name is equal as Revit compare names
        /// </summary>
        public static bool NameEquals(this Element element, string name)
        {
            return NamingUtils.CompareNames(element.Name, name) == 0;
        }
    }
}
