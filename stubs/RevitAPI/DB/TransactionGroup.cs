// Part of the stand-in for Autodesk Revit: transaction groups. A group keeps the undo log of the transactions
// committed inside it; Commit and Assimilate keep their changes, RollBack undoes them and raises DocumentChanged
// (TransactionGroupRolledBack) with the ids it brought back (added), removed (deleted) or changed (modified).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public partial class TransactionGroup : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;
        string name;
        internal readonly List<List<Action>> Undo = new List<List<Action>>();
        internal readonly HashSet<ElementId> Touched = new HashSet<ElementId>();

        public TransactionGroup(Document document) : this(document, "Transaction Group") { }
        public TransactionGroup(Document document, string name) { this.document = document; this.name = name; }

        public string GetName() => name;
        public void SetName(string name) => this.name = name;

        public TransactionStatus Start(string name) { this.name = name; return Start(); }
        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized)
                throw new Exceptions.InvalidOperationException("The transaction group has already been started.");
            if (document.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("A transaction group cannot be started while a transaction is open.");
            document.Groups.Add(this);
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            End();
            var parent = document.OpenGroup;
            if (parent != null) { parent.Undo.AddRange(Undo); parent.Touched.UnionWith(Touched); }
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus Assimilate() => Commit();

        public TransactionStatus RollBack()
        {
            End();
            var before = Touched.Where(id => document.GetElement(id) != null).ToList();
            for (var i = Undo.Count - 1; i >= 0; i--)
                for (var j = Undo[i].Count - 1; j >= 0; j--) Undo[i][j]();
            var after = Touched.Where(id => document.GetElement(id) != null).ToList();
            status = TransactionStatus.RolledBack;
            document.Application?.RaiseDocumentChanged(new DocumentChangedEventArgs(document, UndoOperation.TransactionGroupRolledBack, new[] { name },
                after.Except(before), after.Intersect(before), before.Except(after)));
            return status;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.OpenGroup == this && document.OpenTransaction == null) RollBack();
        }

        void End()
        {
            if (status != TransactionStatus.Started || document.OpenGroup != this)
                throw new Exceptions.InvalidOperationException("The transaction group has not been started, or a group inside it is still open.");
            if (document.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("A transaction is still open in the transaction group.");
            document.Groups.Remove(this);
        }
    }

    public partial class Document
    {
        /// <summary>The stand-in's own: the open transaction groups, the innermost last.</summary>
        internal readonly List<TransactionGroup> Groups = new List<TransactionGroup>();
        internal TransactionGroup OpenGroup => Groups.LastOrDefault();

        /// <summary>Hands the undo log of a committed transaction to the open transaction group.</summary>
        partial void KeepUndo()
        {
            if (undo.Count > 0) OpenGroup?.Undo.Add(undo.ToList());
        }
    }
}
