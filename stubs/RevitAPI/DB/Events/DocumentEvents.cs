// Part of the stand-in for Autodesk Revit: the document events (DocumentChanged after each committed transaction or
// rolled-back transaction group, DocumentOpened, DocumentClosing), raised by the application with itself as sender.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation { TransactionCommitted, TransactionGroupRolledBack }

    public partial class DocumentChangedEventArgs : EventArgs
    {
        readonly Document document;
        readonly List<string> names;
        readonly List<ElementId> added, modified, deleted;

        internal DocumentChangedEventArgs(Document document, UndoOperation operation, IEnumerable<string> names,
            IEnumerable<ElementId> added, IEnumerable<ElementId> modified, IEnumerable<ElementId> deleted)
        {
            this.document = document;
            Operation = operation;
            this.names = names.ToList();
            this.added = added.ToList();
            this.modified = modified.ToList();
            this.deleted = deleted.ToList();
        }

        public UndoOperation Operation { get; }
        public Document GetDocument() => document;
        public IList<string> GetTransactionNames() => names.ToList();
        public ICollection<ElementId> GetAddedElementIds() => added.ToList();
        public ICollection<ElementId> GetAddedElementIds(ElementFilter filter) => added.Where(id => filter.PassesFilter(document, id)).ToList();
        public ICollection<ElementId> GetModifiedElementIds() => modified.ToList();
        public ICollection<ElementId> GetModifiedElementIds(ElementFilter filter) => modified.Where(id => filter.PassesFilter(document, id)).ToList();
        public ICollection<ElementId> GetDeletedElementIds() => deleted.ToList();
        public bool IsCancelled() => false;
    }

    public partial class DocumentOpenedEventArgs : EventArgs
    {
        internal DocumentOpenedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public partial class DocumentClosingEventArgs : EventArgs
    {
        internal DocumentClosingEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        internal void RaiseDocumentChanged(DocumentChangedEventArgs args) => DocumentChanged?.Invoke(this, args);

        partial void OnDocumentOpened(Document document) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        partial void OnDocumentClosing(Document document) => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
    }

    public partial class ControlledApplication
    {
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => Application.DocumentChanged += value; remove => Application.DocumentChanged -= value; }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => Application.DocumentOpened += value; remove => Application.DocumentOpened -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => Application.DocumentClosing += value; remove => Application.DocumentClosing -= value; }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Transaction
    {
        /// <summary>Raises DocumentChanged for the committed transaction; inside a transaction group the group keeps the ids for its rollback.</summary>
        partial void Committed(List<ElementId> added, List<ElementId> modified, List<ElementId> deleted)
        {
            document.OpenGroup?.Touched.UnionWith(added.Concat(modified).Concat(deleted));
            document.Application?.RaiseDocumentChanged(new DocumentChangedEventArgs(document, UndoOperation.TransactionCommitted, new[] { name }, added, modified, deleted));
        }
    }
}
