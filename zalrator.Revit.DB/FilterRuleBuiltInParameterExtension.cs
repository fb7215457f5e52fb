using Autodesk.Revit.DB;

namespace zalrator.Revit.DB
{
    public static class FilterRuleBuiltInParameterExtension
    {
        /// <summary>
        /// Filter of the elements whose built-in parameter equals the id (e.g. SYMBOL_ID_PARAM: the instances of a type).
        /// </summary>
        public static ElementFilter Filter(this BuiltInParameter builtInParameter, ElementId elementId)
        {
            return new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(builtInParameter), elementId));
        }
    }
}
