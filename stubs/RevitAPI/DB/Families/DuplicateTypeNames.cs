// Part of the stand-in for Autodesk Revit: the handler of duplicate type names when elements are copied.
namespace Autodesk.Revit.DB
{
    public enum DuplicateTypeAction { UseDestinationTypes }

    public partial class DuplicateTypeNamesHandlerArgs
    {
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }
}
