/*
 * Finds, among the currently selected family instances and their direct subcomponents, those that
 * have a connector of a given electrical system type but are not yet in a system of that type. For
 * the switch variants, it instead finds lighting fixtures with no switch system. Each path reads
 * the active document's selection and passes it to
 * FamilyElectricalSystemService.GetFamilyInstances, then sorts the result by the GetLength
 * extension. The Select variants also replace the Revit selection with the ids they find, while
 * GetPowerElementIds and SwitchOnlyGet only return them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Extensions;
using zalrator.ElectricalUtils.Services;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Services
{
    public class SelectFamilyElectricalSystemController
    {
        public static IList<ElementId> GetPowerElementIds(UIApplication uiapp) => GetElectricalSystemType(uiapp, ElectricalSystemType.PowerCircuit);

        public static IList<ElementId> Power(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.PowerCircuit);
        public static IList<ElementId> Data(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.Data);
        public static IList<ElementId> Telephone(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.Telephone);
        public static IList<ElementId> Security(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.Security);
        public static IList<ElementId> FireAlarm(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.FireAlarm);
        public static IList<ElementId> NurseCall(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.NurseCall);
        public static IList<ElementId> Controls(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.Controls);
        public static IList<ElementId> Communication(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.Communication);
        /// <summary>
        /// The service ignores the PowerCircuit argument on the switch path. It keeps every
        /// lighting fixture that belongs to no switch system.
        /// </summary>
        public static IList<ElementId> Switch(UIApplication uiapp) => SelectElectricalSystemType(uiapp, ElectricalSystemType.PowerCircuit, findSwitch: true);
        public static IList<ElementId> SwitchOnlyGet(UIApplication uiapp) => GetElectricalSystemType(uiapp, ElectricalSystemType.PowerCircuit, findSwitch: true);

        /// <summary>
        /// SelectElectricalSystemType
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="electricalSystemType"></param>
        /// <param name="findSwitch"></param>
        /// <returns></returns>
        public static IList<ElementId> SelectElectricalSystemType(UIApplication uiapp, ElectricalSystemType electricalSystemType, bool findSwitch = false)
        {
            var uidoc = uiapp.ActiveUIDocument;
            var selection = uidoc.Selection;
            var elementIds = GetElectricalSystemType(uiapp, electricalSystemType, findSwitch);
            // Replaces the current selection with the ids that were found, so only the elements
            // that still lack a system stay selected.
            selection.SetElementIds(elementIds);

            return elementIds;
        }

        public static IList<ElementId> GetElectricalSystemType(UIApplication uiapp, ElectricalSystemType electricalSystemType, bool findSwitch = false)
        {
            var uidoc = uiapp.ActiveUIDocument;
            var document = uidoc.Document;
            var selection = uidoc.Selection;

            var service = new FamilyElectricalSystemService();
            // onlyWithoutMepSystem keeps its default of false, so only instances without a
            // matching system come back. An empty selection yields an empty list. LINQ's OrderBy
            // is stable, so instances with equal GetLength keep the category-and-name order that
            // the service already applied.
            return service
                .GetFamilyInstances(document,
                selection.GetElementIds(), electricalSystemType, findSwitch)
                .OrderBy(e => e.GetLength())
                .Select(e => e.Id).ToList();
        }
    }
}
