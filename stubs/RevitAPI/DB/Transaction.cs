// Part of the stand-in for Autodesk Revit: transactions start, commit and roll back (a rollback replays the undo log).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error }

    public partial class Transaction : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;
        string name;

        public Transaction(Document document) : this(document, "Transaction") { }
        public Transaction(Document document, string name) { this.document = document; this.name = name; }

        public bool IsValidObject => true;
        public string GetName() => name;
        public void SetName(string name) => this.name = name;
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start(string name) { this.name = name; return Start(); }
        public TransactionStatus Start()
        {
            if (document.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("A transaction is already open in the document.");
            if (document.IsReadOnly || document.IsLinked)
                throw new Exceptions.InvalidOperationException("The document is read-only.");
            document.ClearChanges();
            document.OpenTransaction = this;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            EnsureStarted();
            BeforeCommit();
            var added = document.added.ToList();
            var modified = document.modified.Where(id => document.GetElement(id) != null).ToList();
            var deleted = document.deleted.ToList();
            document.OpenTransaction = null;
            document.ClearChanges();
            status = TransactionStatus.Committed;
            if (added.Count + modified.Count + deleted.Count > 0) document.IsModified = true;
            Committed(added, modified, deleted);
            return status;
        }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            document.UndoTo(0);
            document.OpenTransaction = null;
            document.ClearChanges();
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.OpenTransaction == this) RollBack();
        }

        void EnsureStarted()
        {
            if (status != TransactionStatus.Started || document.OpenTransaction != this)
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
        }

        /// <summary>Hook of the parts of the stand-in that act before a commit (updaters).</summary>
        partial void BeforeCommit();

        /// <summary>Hook of the parts of the stand-in that act after a commit (DocumentChanged).</summary>
        partial void Committed(List<ElementId> added, List<ElementId> modified, List<ElementId> deleted);
    }
}
