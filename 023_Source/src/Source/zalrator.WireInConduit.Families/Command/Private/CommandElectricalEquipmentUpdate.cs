/*
 * Refreshes every electrical-equipment family instance in the active document inside one
 * transaction. For each instance it gets the electrical equipment info and updates the monitoring
 * panel. Only when that update reports true does it also update the distribution system.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandElectricalEquipmentUpdate : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elementSet)
        {
            var UIApplication = commandData.Application;
            var UIDocument = UIApplication.ActiveUIDocument;
            var document = UIDocument.Document;
            var view = UIDocument.ActiveView;
            var selection = UIDocument.Selection;

            // Collects instances, not types, in the electrical equipment category that are
            // FamilyInstance objects. The list is fully built before the transaction starts.
            var familyInstances = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .OfType<FamilyInstance>()
                .ToList();

            using (var transaction = new Transaction(document))
            {
                transaction.Start("CommandElectricalEquipmentUpdate");

                foreach (var familyInstance in familyInstances)
                {
                    var electricalEquipmentInfo = familyInstance.GetElectricalEquipmentInfo();

                    // The distribution system is updated only for equipment whose monitoring-panel
                    // update returned true. Equipment returning false is left with its
                    // distribution system unchanged.
                    if (electricalEquipmentInfo.UpdateMonitoringPanel())
                    {
                        electricalEquipmentInfo.UpdateDistributionSystem();
                    }
                }

                // The updates for all instances are committed together as one transaction named
                // CommandElectricalEquipmentUpdate.
                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}
