using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;

namespace zalrator.Revit.ExtensibleIdling.Events
{
    /// <summary>
    /// Element ids added, modified or deleted by the transactions of a Revit DocumentChanged.
    /// </summary>
    public class DocumentElementChangedEventArgs : EventArgs
    {
        private readonly Document document;
        private readonly ICollection<ElementId> elementIds;
        private readonly ICollection<string> transactionNames;

        public DocumentElementChangedEventArgs(Document document, ICollection<ElementId> elementIds, ICollection<string> transactionNames, UndoOperation operation)
        {
            this.document = document;
            this.elementIds = elementIds;
            this.transactionNames = transactionNames;
            Operation = operation;
        }

        public UndoOperation Operation { get; }

        public Document GetDocument() => document;

        public ICollection<ElementId> GetElementIds() => elementIds;

        public ICollection<string> GetTransactionNames() => transactionNames;
    }
}
