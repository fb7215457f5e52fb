// Part of the stand-in for Autodesk Revit: families; a family document's own family.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Family : Element
    {
    }

    public partial class Document
    {
        public Family OwnerFamily => IsFamilyDocument ? Elements.OfType<Family>().FirstOrDefault() : null;
    }
}
