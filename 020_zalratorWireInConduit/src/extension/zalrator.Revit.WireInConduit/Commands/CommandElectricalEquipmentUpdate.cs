/*
 * Updates each electrical equipment family instance in the document inside one manual transaction.
 * For each instance, its equipment info first updates the monitoring panel, and when that call
 * returns true it also updates the distribution system.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandElectricalEquipmentUpdate : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;

            var selection = uidoc.Selection;

            // Only placed instances of the electrical equipment category are collected, not types.
            // OfType<FamilyInstance> turns the filtered elements into a typed list.
            var elements = new FilteredElementCollector(document)
            .WhereElementIsNotElementType()
            .OfCategory(BuiltInCategory.OST_ElectricalEquipment).OfClass(typeof(FamilyInstance))
            .OfType<FamilyInstance>().ToList();

            // One transaction covers all the equipment, so the whole pass is a single undo step. A
            // throw before Commit rolls every change back when the transaction is disposed.
            using (var transaction = new Transaction(document))
            {
                transaction.Start("UpdateDistributionSystem");

                foreach (FamilyInstance item in elements)
                {
                    var info = item.GetElectricalEquipmentInfo();
                    if (info.UpdateMonitoringPanel())
                    {
                        info.UpdateDistributionSystem();
                    }
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}
