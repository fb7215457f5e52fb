// Part of the stand-in for Autodesk Revit: DB-level external applications.
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public enum ExternalDBApplicationResult { Succeeded, Failed, Cancelled }

    public interface IExternalDBApplication
    {
        ExternalDBApplicationResult OnStartup(ControlledApplication application);
        ExternalDBApplicationResult OnShutdown(ControlledApplication application);
    }
}
