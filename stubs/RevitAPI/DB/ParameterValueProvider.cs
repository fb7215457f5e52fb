// Part of the stand-in for Autodesk Revit: the provider of a parameter's value for filter rules.
namespace Autodesk.Revit.DB
{
    public partial class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { }
    }
}
