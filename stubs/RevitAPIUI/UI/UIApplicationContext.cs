// Part of the stand-in for Autodesk Revit: the UIApplication that a UIControlledApplication wraps, the active add-in
// and package loading.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIApplication
    {
        /// <summary>The add-in whose code Revit is running; none outside a command or an event.</summary>
        public AddInId ActiveAddInId => UIHost.ActiveAddInId;

        /// <summary>Loads the add-ins of a bundle's PackageContents.xml; the stand-in records the file.</summary>
        public void LoadPackageContents(string packageContentsFileName)
        {
            UIHost.PackageContents.Add(System.IO.Path.GetFullPath(packageContentsFileName));
        }
    }

    public partial class UIControlledApplication
    {
        readonly UIApplication uiApplication = UIHost.UIApplication;

        internal UIControlledApplication(UIApplication application) : this(application.ControlledApplication)
        {
            uiApplication = application;
        }
    }

    internal static partial class UIHost
    {
        internal static readonly List<string> PackageContents = new List<string>();
    }
}
