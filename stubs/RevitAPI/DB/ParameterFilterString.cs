// Part of the stand-in for Autodesk Revit: string rules of parameter filters.
namespace Autodesk.Revit.DB
{
    public partial class FilterStringRule : FilterRule
    {
        readonly ElementId parameterId;
        readonly string value;
        internal FilterStringRule(ElementId parameterId, string value) { this.parameterId = parameterId; this.value = value; }

        /// <summary>The element's parameter of that id as a string; the type name (SYMBOL_NAME_PARAM) reads the element's type.</summary>
        internal override bool Matches(Element element)
        {
            foreach (var parameter in element.parameters)
                if (parameter.Id == parameterId) return (parameter.AsString() ?? parameter.AsValueString()) == value;
            return parameterId == new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM) && element.Document?.GetElement(element.GetTypeId())?.Name == value;
        }
    }

    public static partial class ParameterFilterRuleFactory
    {
        public static FilterStringRule CreateEqualsRule(ElementId parameter, string value) => new FilterStringRule(parameter, value);
    }
}
