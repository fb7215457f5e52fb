using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleIdling.Events
{
    public enum ElementIdOperation
    {
        DocumentCreated,
        DocumentRemoved,
        DocumentChanged,
        Added,
        Modified,
        Deleted
    }

    /// <summary>
    /// Element ids of a document that were added, modified or deleted, or the ids of a document that was created, removed or activated (a copy of the ids given).
    /// </summary>
    public class DocumentElementIdChangedEventArgs : EventArgs
    {
        private readonly Document document;
        private readonly List<ElementId> elementIds;

        public DocumentElementIdChangedEventArgs(Document document, IEnumerable<ElementId> elementIds, ElementIdOperation operation)
        {
            this.document = document;
            this.elementIds = elementIds.ToList();
            Operation = operation;
        }

        public ElementIdOperation Operation { get; }

        public Document GetDocument() => document;

        public ICollection<ElementId> GetElementIds() => elementIds;
    }
}
