/*
 * A test command whose availability check does the real work. Each time Revit calls
 * IsCommandAvailable, it collects the selected family instances plus their sub-component
 * instances. It then stores two deferred id queries in static fields: one for instances with any
 * electrical system, one for instances flagged by HasUnusedElectricalSystems. The command is
 * enabled when the first query yields anything, and Execute selects those ids. CommandNotHasPower
 * reads the second field, so these statics are state shared between both commands and depend on
 * this check running first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandHasPower : IExternalCommand, IExternalCommandAvailability
    {
        static IEnumerable<ElementId> lastSelection;
        internal static IEnumerable<ElementId> hasElectricalSystems;
        internal static IEnumerable<ElementId> hasUnusedElectricalSystems;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            View view = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            selection.SetElementIds(hasElectricalSystems.ToList());

            return Result.Succeeded;
        }

        public bool IsCommandAvailable(UIApplication uiapp, CategorySet selectedCategories)
        {
            if (uiapp.ActiveUIDocument == null)
                return false;

            if (uiapp.ActiveUIDocument.Document == null)
                return false;

            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument)
                return false;

            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            Selection selection = uidoc.Selection;

            lastSelection = selection.GetElementIds();

            var familyInstancesSelected = selection.GetElementIds()
                   .Select(id => doc.GetElement(id))
                   .OfType<FamilyInstance>()
                   .ToList();

            // Sub-components are not expanded again, so only ids returned for the selected
            // instances are added, not their own sub-components.
            var familyInstancesSubParts = familyInstancesSelected
                   .SelectMany(e => e.GetSubComponentIds())
                   .Select(id => doc.GetElement(id))
                   .OfType<FamilyInstance>()
                   .ToList();

            familyInstancesSelected.AddRange(familyInstancesSubParts);

            // Both queries are deferred. The Where filter runs on every enumeration, over the list
            // captured here.
            hasUnusedElectricalSystems = familyInstancesSelected
                    .Where(HasUnusedElectricalSystems)
                    .Select(e => e.Id);

            hasElectricalSystems = familyInstancesSelected
                .Where(HasElectricalSystems)
                .Select(e => e.Id);
            
            return hasElectricalSystems.Any();
        }

        public bool HasElectricalSystems(FamilyInstance familyInstance)
        {
            var mepModel = familyInstance.MEPModel;
            if (mepModel is null)
                return false;
            return mepModel.GetElectricalSystems().Any();
        }

        /// <summary>
        /// Returns an empty list when there is no MEP model or connector manager, which makes the
        /// connector count zero.
        /// </summary>
        private IEnumerable<Connector> GetElectricalConnectors(FamilyInstance familyInstance)
        {
            var mepModel = familyInstance.MEPModel;
            if (mepModel is null)
                return new List<Connector>();
            var connectors = mepModel.ConnectorManager;
            if (connectors is null)
                return new List<Connector>();
            return connectors.Connectors.OfType<Connector>()
                .Where(e => e.Domain == Domain.DomainElectrical);
        }

        public bool HasUnusedElectricalSystems(FamilyInstance familyInstance)
        {
            var mepModel = familyInstance.MEPModel;
            if (mepModel is null)
                return false;

            var mepConnectors = GetElectricalConnectors(familyInstance);
            var mepAssigned = mepModel.GetAssignedElectricalSystems();
            var mepModels = mepModel.GetElectricalSystems();

            // Example: 3 systems, 1 assigned and 2 electrical connectors gives 3 - 1 = 2, which is
            // equal, so the result is false. With 2 systems, 1 assigned and 2 connectors, 1 ≠ 2,
            // so the result is true.
            return !(mepModels.Count - mepAssigned.Count == mepConnectors.Count());
        }
    }

}
