// Part of the stand-in for Autodesk Revit: a view's title (its kind and name, as Revit shows it).
namespace Autodesk.Revit.DB
{
    public partial class View
    {
        public string Title => $"{ViewType}: {Name}";
    }
}
