using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using DocumentChangedEventArgs = Autodesk.Revit.DB.Events.DocumentChangedEventArgs;

namespace zalrator.Revit.Async.Timeout.Events
{
    /// <summary>
    /// What a DocumentChanged event said, kept after the event (Revit's event arguments are valid only inside the handler).
    /// </summary>
    public class DocumentChangedTimeoutEventArgs
    {
        private readonly Document document;
        private readonly ICollection<ElementId> addedElementIds;

        internal DocumentChangedTimeoutEventArgs(DocumentChangedEventArgs e)
        {
            document = e.GetDocument();
            addedElementIds = e.GetAddedElementIds();
        }

        public ICollection<ElementId> GetAddedElementIds() => addedElementIds.ToList();

        public ICollection<ElementId> GetAddedElementIds(ElementFilter filter) => addedElementIds.Where(id => filter.PassesFilter(document, id)).ToList();
    }
}
