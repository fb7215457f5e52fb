/*
 * Decides when commands are available from the current selection. The category classes require
 * exactly one selected category, and it must equal the document's electrical circuit or switch
 * system category. The WithPanel subclasses also require exactly one selected element that is an
 * electrical or MEP system with base equipment. They run the base check first and store the found
 * system in a protected property. That property is set before the base-equipment test, so it can
 * hold a system even when false is returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace zalrator.WireInConduit
{
    public class SingleElectricalSystemCategoryAvailability : IExternalCommandAvailability
    {
        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Both IsEmpty and Size != 1 reject, so only a single category passes. A missing
            // active document returns false instead of throwing.
            if (selectedCategories.IsEmpty) return false;
            if (selectedCategories.Size != 1) return false;
            var document = applicationData.ActiveUIDocument?.Document;
            if (document is null) return false;
            return selectedCategories.Contains(Category.GetCategory(document, BuiltInCategory.OST_ElectricalCircuit));
        }
    }

    public class SingleElectricalSystemWithPanelAvailability : SingleElectricalSystemCategoryAvailability
    {
        protected Autodesk.Revit.DB.Electrical.ElectricalSystem ElectricalSystem { get; private set; }

        public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!base.IsCommandAvailable(applicationData, selectedCategories)) return false;
            var uidocument = applicationData.ActiveUIDocument;
            var document = uidocument.Document;
            ICollection<ElementId> selectedElementIds = uidocument.Selection.GetElementIds();
            // One selected category can still come from several selected elements, so the element
            // count is checked separately.
            if (selectedElementIds.Count != 1) return false;
            var elementId = selectedElementIds.First();
            // If the one element is not an ElectricalSystem, false is returned and
            // ElectricalSystem keeps its previous value.
            if (document.GetElement(elementId) is not Autodesk.Revit.DB.Electrical.ElectricalSystem system) return false;

            ElectricalSystem = system;
            return system.BaseEquipment != null;
        }
    }

    public class SingleSwitchSystemCategoryAvailability : IExternalCommandAvailability
    {
        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (selectedCategories.IsEmpty) return false;
            if (selectedCategories.Size != 1) return false;
            var document = applicationData.ActiveUIDocument?.Document;
            if (document is null) return false;
            return selectedCategories.Contains(Category.GetCategory(document, BuiltInCategory.OST_SwitchSystem));
        }
    }

    public class SingleSwitchSystemWithPanelAvailability : SingleSwitchSystemCategoryAvailability
    {
        protected Autodesk.Revit.DB.MEPSystem MEPSystem { get; private set; }

        public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!base.IsCommandAvailable(applicationData, selectedCategories)) return false;
            var uidocument = applicationData.ActiveUIDocument;
            var document = uidocument.Document;
            ICollection<ElementId> selectedElementIds = uidocument.Selection.GetElementIds();
            if (selectedElementIds.Count != 1) return false;
            var elementId = selectedElementIds.First();
            // Any MEPSystem subtype passes this check. As in the electrical case, MEPSystem keeps
            // its earlier value when the check fails.
            if (document.GetElement(elementId) is not Autodesk.Revit.DB.MEPSystem system) return false;

            MEPSystem = system;
            return system.BaseEquipment != null;
        }
    }
}
