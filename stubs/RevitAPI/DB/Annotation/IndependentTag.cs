// Part of the stand-in for Autodesk Revit: tags (an IndependentTag is an element of a tag family's type, "type" in the model).
namespace Autodesk.Revit.DB
{
    public partial class IndependentTag : Element
    {
    }
}
