// Part of the stand-in for Autodesk Revit: UIFramework (the parts add the members they call).
namespace UIFramework
{
}
