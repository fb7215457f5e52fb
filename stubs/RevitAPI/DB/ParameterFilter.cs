// Part of the stand-in for Autodesk Revit: parameter filters (an element passes when its parameter satisfies the rule).
using System;

namespace Autodesk.Revit.DB
{
    public abstract partial class FilterRule
    {
        internal abstract bool Matches(Element element);
    }

    public partial class FilterElementIdRule : FilterRule
    {
        readonly ElementId parameterId;
        readonly ElementId value;
        internal FilterElementIdRule(ElementId parameterId, ElementId value) { this.parameterId = parameterId; this.value = value; }

        /// <summary>The element's parameter of that id; ID_PARAM reads the element's own id, the type parameters (SYMBOL_ID_PARAM, ELEM_TYPE_PARAM) its type.</summary>
        internal override bool Matches(Element element)
        {
            if (parameterId == new ElementId(BuiltInParameter.ID_PARAM)) return element.Id == value;
            foreach (var parameter in element.parameters)
                if (parameter.Id == parameterId) return parameter.AsElementId() == value;
            var isTypeParameter = parameterId == new ElementId(BuiltInParameter.SYMBOL_ID_PARAM) || parameterId == new ElementId(BuiltInParameter.ELEM_TYPE_PARAM);
            return isTypeParameter && element.GetTypeId() == value;
        }
    }

    public static partial class ParameterFilterRuleFactory
    {
        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value) => new FilterElementIdRule(parameter, value);
    }

    public partial class ElementParameterFilter : ElementFilter
    {
        readonly FilterRule rule;
        public ElementParameterFilter(FilterRule rule) { this.rule = rule; }
        public ElementParameterFilter(FilterRule rule, bool inverted) : this(rule) { Inverted = inverted; }
        internal override bool Matches(Element element) => rule.Matches(element);
    }
}
