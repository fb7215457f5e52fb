/*
 * Provides the entry points for wire features in a project document. Run and RunParameterUpdate
 * apply the same guards: no family documents and a licence is required. Both then switch
 * electrical unit settings on before doing any work. Run, timed by Log, tags wires through
 * WireTagCommand when elements are selected and otherwise shows the color combo-box view.
 * RunParameterUpdate builds the wire schedule and then recalculates wire parameters. Both stop
 * without a message when WireCache holds nothing for the document. Static fields keep one view
 * model and the current color window shared across all instances.
 */
using Autodesk.Revit.UI;
using App.ConnectorTools;
using Commands;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal class WireCommand
    {
        /// <summary>
        /// UiApplication
        /// </summary>
        private readonly UIApplication UiApplication;

        /// <summary>
        /// WireCommand
        /// </summary>
        /// <param name="uiapp"></param>
        public WireCommand(UIApplication uiapp)
        {
            this.UiApplication = uiapp;
        }

        /// <summary>
        /// Run
        /// </summary>
        public void Run()
        {
            var document = this.UiApplication.ActiveUIDocument.Document;
            if (document.IsFamilyDocument)
                return;
            if (LicenseChecker.IsUnlicensed())
                return;
            // Electrical units are enabled in both entry points before any wire data is read or
            // written.
            UnitSettings.EnableElectrical(document);

            // TimeStart and TimeShow bracket ShowWindow, so the logged time covers either tagging
            // or opening the window.
            Log.TimeStart();
            this.ShowWindow();
            Log.TimeShow("Show Manager");
        }


        public void RunParameterUpdate()
        {
            var document = this.UiApplication.ActiveUIDocument.Document;
            if (document.IsFamilyDocument)
                return;
            if (LicenseChecker.IsUnlicensed())
                return;
            if (document.IsFamilyDocument)
                return;
            UnitSettings.EnableElectrical(document);
            this.UpdateWires();
        }

        /// <summary>
        /// ShowWindow
        /// </summary>
        private void ShowWindow()
        {
            var document = this.UiApplication.ActiveUIDocument.Document;

            // When the document has no cache entry, nothing is tagged or shown.
            if (WireCache.Contains(document) is false) return;

            var superService = WireCache.GetOrCreate(document);

            // Any selection, whatever its element types, leads to tagging instead of the color
            // window.
            if (this.UiApplication.ActiveUIDocument.Selection.GetElementIds().Any())
            {
                WireTagCommand wireConduitManager = new WireTagCommand(UiApplication);
                wireConduitManager.AddTagsToWires(superService);
                return;
            }

            WireComboBoxColorViewModel.Show(UiApplication);
        }

        /// <summary>
        /// This field is null until SetColorView is called, and it is shared by every WireCommand
        /// instance.
        /// </summary>
        private static WireComboBoxColorView WireComboBoxColorViewWindow;
        /// <summary>
        /// Created once when the type initializes, and reused for every Show call.
        /// </summary>
        private static WireComboBoxColorViewModel WireComboBoxColorViewModel = new WireComboBoxColorViewModel();

        /// <summary>
        /// GetColorView
        /// </summary>
        public static WireComboBoxColorView GetColorView()
        {
            return WireComboBoxColorViewWindow;
        }

        /// <summary>
        /// SetColorView
        /// </summary>
        public static void SetColorView(WireComboBoxColorView window)
        {
            WireComboBoxColorViewWindow = window;
        }

        /// <summary>
        /// UpdateWires
        /// </summary>
        private void UpdateWires()
        {
            var document = this.UiApplication.ActiveUIDocument.Document;

            // This is the same cache guard as in ShowWindow, so parameter updates are skipped for
            // uncached documents.
            if (WireCache.Contains(document) is false) return;

            var superService = WireCache.GetOrCreate(document);

            // Create Manager
            WireScheduleBuilder wireConduitManager = new WireScheduleBuilder(UiApplication);
            // The schedule is generated before the parameter calculation, and both operate on the
            // same cache entry.
            wireConduitManager.GenerateFromWires(superService);

            WireInParameter wireParameterManager = new WireInParameter();
            wireParameterManager.WireCalculateParameters(superService);
        }
    }
}
