/*
 * Rebalances panel-schedule loads for the selected electrical equipment and, when the active view
 * is a panel schedule, for that schedule's panel. For each chosen item, the electrical system
 * service returns the item's equipment tree. Every key of the tree is rebalanced in reverse order,
 * then again in forward order while skipping the item itself, all inside one transaction. The same
 * class decides availability: the command is enabled only on a panel-schedule view whose panel the
 * template service says can rebalance loads.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using zalrator.Revit.DB;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.REVIT2021
{
    [Transaction(TransactionMode.Manual)]
    public class PanelScheduleViewCommand : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var UIApplication = commandData.Application;

            LicenseChecker.HasLicense();
            // The private overload does all the work, and Succeeded is returned whenever it
            // finishes without throwing.
            Execute(UIApplication);

            return Result.Succeeded;
        }
        private static void Execute(UIApplication UIApplication)
        {
            var UIDocument = UIApplication.ActiveUIDocument;
            var document = UIDocument.Document;
            var view = UIDocument.ActiveView;
            // Resolves the selected ids to elements and keeps those in the electrical equipment
            // category that are family instances.
            var selection = UIDocument.Selection
                .GetElementIds()
                .Select(document.GetElement)
                .Where(e => e.Category.Id == new ElementId(BuiltInCategory.OST_ElectricalEquipment))
                .OfType<FamilyInstance>()
                .ToList();

            // On a panel-schedule view the schedule's panel is added, so the command has something
            // to process even with nothing selected.
            if (view is PanelScheduleView panelScheduleView)
            {
                var panel = document.GetElement(panelScheduleView.GetPanel()) as FamilyInstance;
                selection.Add(panel);
            }

            // Removes duplicates by element id value and keeps the first occurrence. For example,
            // selecting panel 123 while its schedule is open gives two entries for 123, which are
            // reduced to one.
            selection = selection
                .GroupBy(e => e.Id.GetValue())
                .Select(e => e.First())
                .ToList();

            var electricalSystem = new ElectricalSystemService();
            var panelScheduleTemplateService = new PanelScheduleTemplateService();

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Rebalance Loads");

                foreach (var item in selection)
                {
                    // The tree is a key/value sequence whose keys are equipment instances; its
                    // ordering comes from the service.
                    var treeBaseEquipament = electricalSystem.GetTreeBaseEquipaments(item);
                    // The first pass rebalances every key of the tree in the reverse of the tree's
                    // order.
                    foreach (var keyValue in treeBaseEquipament.Reverse())
                    {
                        panelScheduleTemplateService.RebalanceLoads(keyValue.Key);
                    }

                    // The second pass runs forward and skips the selected item. For a tree of
                    // three keys including the item, the item is rebalanced once and each of the
                    // other two is rebalanced twice.
                    foreach (var keyValue in treeBaseEquipament)
                    {
                        if (keyValue.Key.Id == item.Id)
                            continue;

                        panelScheduleTemplateService.RebalanceLoads(keyValue.Key);
                    }
                }
                // All rebalancing for all selected items is committed as one transaction named
                // Rebalance Loads.
                transaction.Commit();
            }
        }
        public bool IsCommandAvailable(UIApplication uiapp, CategorySet categorySet)
        {
            // Without an active UI document or document the command is disabled before any view is
            // inspected.
            if (uiapp.ActiveUIDocument is null)
                return false;

            if (uiapp.ActiveUIDocument.Document is null)
                return false;

            if (uiapp.ActiveUIDocument.ActiveView is PanelScheduleView panelScheduleView)
            {
                var document = uiapp.ActiveUIDocument.Document;

                var panelScheduleTemplateService = new PanelScheduleTemplateService();

                // The schedule's panel id is resolved to a family instance. The template service
                // then decides whether that panel's schedule type can rebalance loads.
                var panel = document.GetElement(panelScheduleView.GetPanel()) as FamilyInstance;

                return panelScheduleTemplateService
                    .CanPanelScheduleTypeRebalanceLoads(panel);
            }

            // Any other view type disables the command, even when electrical equipment is
            // selected.
            return false;
        }
    }
}
