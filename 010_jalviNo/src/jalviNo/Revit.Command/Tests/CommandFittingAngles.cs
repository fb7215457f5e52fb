/*
 * Test command that gets conduit types from the conduit fitting service and requests the elbow
 * angles of each one. All of the calls run inside a single transaction, which is then committed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using jalviNo.Services;
using System.ComponentModel;

namespace jalviNo.Revit.Command.Tests
{
    [DisplayName("Command - Fitting Angles")]
    [Transaction(TransactionMode.Manual)]
    public class CommandFittingAngles : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            var conduitFittingService = new ConduitFittingService();

            var conduitTypes = conduitFittingService.Select(document);

            using (Transaction transaction = new Transaction(document))
            {
                // The transaction stays open for the whole loop, so the service's calls run where
                // document changes are permitted and are committed together.
                transaction.Start("TransactionName");

                foreach (var conduitType in conduitTypes)
                {
                    conduitFittingService.GetElbowAngles(document, conduitType);
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}
