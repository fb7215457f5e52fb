using Autodesk.Revit.DB;
using System;

namespace zalrator.Revit.ExtensibleIdling.Events
{
    /// <summary>
    /// The active document changed; empty when no document is active.
    /// </summary>
    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document document;

        public DocumentChangedEventArgs(Document document)
        {
            this.document = document;
        }

        public Document GetDocument() => document;

        public bool IsEmpty => document == null;
    }
}
