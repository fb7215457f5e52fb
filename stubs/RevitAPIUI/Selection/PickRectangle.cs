// Part of the stand-in for Autodesk Revit: picking elements by rectangle; the rectangle holds the elements the host's
// --pick queued (all of them), and with none queued the pick is cancelled.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        public IList<Element> PickElementsByRectangle() => PickElementsByRectangle(null, null);
        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickElementsByRectangle(null, statusPrompt);
        public IList<Element> PickElementsByRectangle(ISelectionFilter filter) => PickElementsByRectangle(filter, null);
        public IList<Element> PickElementsByRectangle(ISelectionFilter filter, string statusPrompt)
        {
            var elements = new List<Element>();
            while (UIHost.Picks.Count > 0)
            {
                var element = document.GetElement(UIHost.Picks.Dequeue());
                if (element != null && (filter == null || filter.AllowElement(element)))
                    elements.Add(element);
            }
            if (elements.Count == 0) throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            return elements;
        }
    }
}
