using Autodesk.Revit.DB;
using App.ConnectorTools;
using System.Collections.Generic;
using System.Linq;

namespace Commands
{
    partial class ConduitSelectionCommand
    {
        /// <summary>
        /// The elements of one run that show in the view, the longest in plan first (as CollectElements picks them)
        /// </summary>
        private List<T> FilterByView<T>(Document doc, View view, List<T> elements) where T : Element
        {
            return elements
                .OrderByDescending(o => GetPlanDistance(doc, view, o.Id))
                .Where(w => ElementPlacement.IsVisibleInView(w, view))
                .ToList();
        }
    }
}
