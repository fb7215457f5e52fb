// Part of the stand-in for Autodesk Revit: sub-transactions inside an open transaction (a rollback undoes only their
// own changes) and the failure handling options of a transaction. The stand-in posts no failures, so a failures
// preprocessor is kept but has nothing to process.
using System;

namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public partial class FailuresAccessor
    {
        internal FailuresAccessor(Document document) { Document = document; }
        public Document Document { get; }
        public void DeleteAllWarnings() { }
    }

    public partial class FailureHandlingOptions
    {
        IFailuresPreprocessor preprocessor;
        internal FailureHandlingOptions() { }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor failuresPreprocessor) { preprocessor = failuresPreprocessor; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) => this;
    }

    public partial class Transaction
    {
        FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();

        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureHandlingOptions = options;
        public TransactionStatus Commit(FailureHandlingOptions options) { SetFailureHandlingOptions(options); return Commit(); }
        public TransactionStatus RollBack(FailureHandlingOptions options) { SetFailureHandlingOptions(options); return RollBack(); }
    }

    public partial class SubTransaction : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;
        int mark;

        public SubTransaction(Document document) { this.document = document; }

        public bool IsValidObject => true;
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized) throw new Exceptions.InvalidOperationException("The sub-transaction has already been started.");
            if (document.OpenTransaction == null) throw new Exceptions.InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            mark = document.UndoMark;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            EnsureStarted();
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            document.UndoTo(mark);
            document.added.RemoveWhere(id => document.GetElement(id) == null);
            document.deleted.RemoveWhere(id => document.GetElement(id) != null);
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.OpenTransaction != null) RollBack();
        }

        void EnsureStarted()
        {
            if (status != TransactionStatus.Started || document.OpenTransaction == null)
                throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
        }
    }
}
