using Autodesk.Revit.DB;
using zalrator.Revit.Async;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.ElectricalUtils.Automation
{
    /// <summary>
    /// Gets and sets the selection of the active document in Revit API context.
    /// </summary>
    public static class RevitTaskUtils
    {
        public static Task<ICollection<ElementId>> GetElementIds()
        {
            return RevitTask.Run(uiapp => uiapp.ActiveUIDocument.Selection.GetElementIds());
        }

        /// <summary>
        /// The selection; when nothing is selected, the user picks the elements by rectangle and they become the selection.
        /// </summary>
        public static Task<ICollection<ElementId>> GetElementIdsByRectangle()
        {
            return RevitTask.Run(uiapp =>
            {
                var selection = uiapp.ActiveUIDocument.Selection;
                ICollection<ElementId> elementIds = selection.GetElementIds();
                if (elementIds.Count == 0)
                {
                    try
                    {
                        elementIds = selection.PickElementsByRectangle().Select(e => e.Id).ToList();
                        selection.SetElementIds(elementIds);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
                }
                return elementIds;
            });
        }

        public static Task SetElementIds(ICollection<ElementId> elementIds)
        {
            return RevitTask.Run(uiapp => uiapp.ActiveUIDocument.Selection.SetElementIds(elementIds));
        }

        public static Task SetElementIds(params ElementId[] elementIds)
        {
            return SetElementIds((ICollection<ElementId>)elementIds);
        }
    }
}
