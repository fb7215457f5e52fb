/*
 * Revit command that loads a fixed list of conduit and fitting families into the active document
 * through FamilyLoadService, inside one transaction group, while a progress dialog counts each
 * load. The loaded count and the elapsed time are written to the console. A nested handler type
 * answers duplicate type name conflicts by keeping the destination document's types.
 */
using App.ConnectorTools;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Keys;
using zalrator.WireInConduit.Revit.Services;
using System;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandFamilyLoadOpenDocument : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            var revitFamilyService = new zalrator.WireInConduit.Revit.Services.FamilyLoadService();

            string[] familyNames = new[]
            {
                RevitFamily.FAMILY_WireClipConduit,
                RevitFamily.FAMILY_ConduitBody,
                RevitFamily.FAMILY_ConduitFitting,
                RevitFamily.FAMILY_ConduitFitting_90,
                RevitFamily.FAMILY_ConduitFitting_045,
                RevitFamily.FAMILY_ConduitFitting_090,
                RevitFamily.FAMILY_ConduitFitting_135,
                RevitFamily.FAMILY_ConduitFitting_180,
                RevitFamily.FAMILY_ConduitFitting_225,
                RevitFamily.FAMILY_ConduitFitting_270,
                RevitFamily.FAMILY_ConduitFitting_315,
                RevitFamily.FAMILY_ConduitFitting_360,
                RevitFamily.FAMILY_ConduitFitting_405,
                RevitFamily.FAMILY_ConduitFitting_450,
                RevitFamily.FAMILY_ConduitFitting_495,
                RevitFamily.FAMILY_ConduitFitting_540,
                RevitFamily.FAMILY_ConduitFitting_585,
            };
            // The stopwatch starts before the dialog and the group are set up, so the reported
            // milliseconds include that setup as well as the loading.
            var stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            // The dialog maximum is the number of names, 17, matching one Increment for each
            // family the service passes to the callback.
            var progressBar = new ProgressDialog("Load", familyNames.Length, false);
            try
            {
                using var transaction = new Autodesk.Revit.DB.TransactionGroup(doc);
                transaction.Start("Load");

                Action<Family> loadCallback = family => progressBar.Increment();
                var loaded = revitFamilyService.LoadFamilyFromDocument(doc, loadCallback, familyNames);

                Console.WriteLine($"Loaded: {loaded.Count}");
                // Assimilate merges the inner transactions into a single undo entry; if an
                // exception skips it, disposing the still-open group rolls the work back.
                transaction.Assimilate();
            }
            finally
            {
                // The finally block closes the dialog even when loading throws.
                progressBar?.Dispose();
            }
            Console.WriteLine(stopwatch.ElapsedMilliseconds.ToString() + " ms");

            return Result.Succeeded;
        }

        private class DuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
        {
            public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
            {
                return DuplicateTypeAction.UseDestinationTypes;
            }
        }
    }
}
