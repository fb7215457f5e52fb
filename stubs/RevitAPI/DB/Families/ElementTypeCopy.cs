// Part of the stand-in for Autodesk Revit: whether a type can be copied (every type of the stand-in can, see Duplicate).
namespace Autodesk.Revit.DB
{
    public partial class ElementType
    {
        public bool CanBeCopied => true;
    }
}
