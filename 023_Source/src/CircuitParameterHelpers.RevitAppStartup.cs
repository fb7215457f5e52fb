/*
 * Revit add-in entry point that initializes shared state on startup and points the license API
 * controller at its service address, then finishes that controller on shutdown.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.Aps;
#nullable disable

namespace CircuitParameterHelpers
{
  internal class RevitAppStartup : IExternalApplication
  {
    public Result OnStartup(UIControlledApplication application)
    {
      Instance.Initialize();
      // The controller is fetched again here and in OnShutdown rather than stored on this class.
      LicenseChecker.GetApiController().UpdateUri("https://apps.example/wire-in-conduit");
      return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
      LicenseChecker.GetApiController().Finish();
      return Result.Succeeded;
    }
  }
}
