/*
 * Enables a command in a project document only when the selected categories include at least one
 * entry from a fixed list of equipment, fixture, device, generic-model and fitting categories.
 * Each listed BuiltInCategory is resolved to the document's Category and tested against the
 * selected set. The method returns on the first match.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Availability
{
    public class AvailableOnSelectionModify : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null)
                return false;

            if (applicationData.ActiveUIDocument.Document == null)
                return false;

            if (applicationData.ActiveUIDocument.Document.IsFamilyDocument)
                return false;

            if (selectedCategories.IsEmpty)
                return false;

            // The order of this list only affects how soon the loop stops, not the result. Adding
            // a category here widens where the command is enabled.
            var builtInCategoryWhiteList = new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_ElectricalEquipment,
                BuiltInCategory.OST_MechanicalEquipment,
                BuiltInCategory.OST_SpecialityEquipment,
                BuiltInCategory.OST_GenericModel,
                BuiltInCategory.OST_ConduitFitting,
                BuiltInCategory.OST_CableTrayFitting,
                BuiltInCategory.OST_ElectricalFixtures,
                BuiltInCategory.OST_LightingFixtures,
                BuiltInCategory.OST_CommunicationDevices,
                BuiltInCategory.OST_DataDevices,
                BuiltInCategory.OST_FireAlarmDevices,
                BuiltInCategory.OST_LightingDevices,
                BuiltInCategory.OST_NurseCallDevices,
                BuiltInCategory.OST_SecurityDevices,
                BuiltInCategory.OST_TelephoneDevices,
            };

            var document = applicationData.ActiveUIDocument.Document;
            foreach (var builtInCategory in builtInCategoryWhiteList)
            {
                // The null check skips any listed category that did not resolve in this document,
                // so only resolved categories are compared with the selection.
                var category = Category.GetCategory(document, builtInCategory);
                if (category != null && selectedCategories.Contains(category))
                    return true;
            }

            return false;
        }
    }
}
