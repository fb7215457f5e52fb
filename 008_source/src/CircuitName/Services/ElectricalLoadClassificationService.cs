/*
 * Lists every non-type load classification element in a document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.CircuitName.Services
{
    public class ElectricalLoadClassificationService
    {
        /// <summary>
        /// The collector is enumerated only when the caller iterates the result.
        /// </summary>
        public IEnumerable<ElectricalLoadClassification> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(ElectricalLoadClassification))
                .Cast<ElectricalLoadClassification>();
        }
    }
}
