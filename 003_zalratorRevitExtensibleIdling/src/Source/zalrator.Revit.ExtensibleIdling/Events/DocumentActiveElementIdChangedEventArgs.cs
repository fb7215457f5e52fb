using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleIdling.Events
{
    public enum ActiveElementIdOperation
    {
        Added,
        Modified,
        Deleted
    }

    /// <summary>
    /// Element ids of the active document that were added, modified or deleted (a copy of the ids given).
    /// </summary>
    public class DocumentActiveElementIdChangedEventArgs : EventArgs
    {
        private readonly Document document;
        private readonly List<ElementId> elementIds;

        public DocumentActiveElementIdChangedEventArgs(Document document, IEnumerable<ElementId> elementIds, ActiveElementIdOperation operation)
        {
            this.document = document;
            this.elementIds = elementIds.ToList();
            Operation = operation;
        }

        public ActiveElementIdOperation Operation { get; }

        public Document GetDocument() => document;

        public ICollection<ElementId> GetElementIds() => elementIds;
    }
}
