/*
 * Lists the sheet views in a document, or returns just the first one.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ViewSheetService
    {
        public IEnumerable<ViewSheet> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfCategory(BuiltInCategory.OST_Sheets)
                .OfClass(typeof(ViewSheet))
                .Cast<ViewSheet>();
        }

        public ViewSheet SelectFirst(Document document)
        {
            // Returns null when the document has no sheets; "first" follows the collector's order.
            return Select(document).FirstOrDefault();
        }
    }
}
