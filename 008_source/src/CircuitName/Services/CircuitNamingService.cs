/*
 * Manages a document circuit naming scheme named "Circuit Name" that is built from the shared
 * parameter of the same name. Create adds the scheme only when no scheme has that name yet and the
 * shared parameter exists, then makes it the document's active scheme. Delete clears the active
 * scheme and then removes the named scheme. Both change the document, so callers need an open
 * transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.CircuitName.Services
{
    public class CircuitNamingService
    {
        const string CIRCUIT_NAME = "Circuit Name";
        public IEnumerable<CircuitNamingScheme> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(CircuitNamingScheme))
                .Cast<CircuitNamingScheme>();
        }

        public void Delete(Document document)
        {
            // The active scheme is cleared first, so the settings point at no scheme rather than
            // at the removed element.
            CircuitNamingSchemeSettings.GetCircuitNamingSchemeSettings(document).CircuitNamingSchemeId = ElementId.InvalidElementId;
            var name = CIRCUIT_NAME;
            var circuitNamings = Select(document).FirstOrDefault(e => e.Name == name);
            if (circuitNamings != null)
                document.Delete(circuitNamings.Id);
        }

        public void Create(Document document)
        {
            var sharedParameterService = new zalrator.Revit.ExtensibleParameter.Services.SharedParameterService();
            var name = CIRCUIT_NAME;
            if (!Autodesk.Revit.DB.Electrical.CircuitNamingScheme.IsNameUnique(document, name)) return;
            // Looks the parameter up by name, unlike the GUID lookup in
            // CircuitNameSharedParameterService.
            var parameter = sharedParameterService.Select(document, name);
            if (parameter == null) return;

            // The scheme has a single cell, which is the circuit's shared parameter, with "-" as
            // its sample value.
            var parameterData = ParameterData(BuiltInCategory.OST_ElectricalCircuit, parameter.Id, "-");
            var tableCellCombinedParameterDatas = new List<TableCellCombinedParameterData>() { parameterData };

            var circuitNaming = Autodesk.Revit.DB.Electrical.CircuitNamingScheme.Create(document, name, tableCellCombinedParameterDatas);
            SetCircuitNamingScheme(document, circuitNaming.Id);
        }

        private TableCellCombinedParameterData ParameterData(BuiltInCategory builtInCategory, ElementId parameterId, string sampleValue = "-")
        {
            var parameterData = TableCellCombinedParameterData.Create();
            parameterData.CategoryId = new ElementId(builtInCategory);
            parameterData.ParamId = parameterId;
            parameterData.SampleValue = sampleValue;
            return parameterData;
        }

        /// <summary>
        /// An invalid id is ignored, and the current active scheme stays in place.
        /// </summary>
        public void SetCircuitNamingScheme(Document document, ElementId circuitNamingSchemeId)
        {
            if (CircuitNamingSchemeSettings.IsValidCircuitNamingSchemeId(document, circuitNamingSchemeId))
            {
                CircuitNamingSchemeSettings.GetCircuitNamingSchemeSettings(document).CircuitNamingSchemeId = circuitNamingSchemeId;
            }
        }
    }
}
