// Part of the stand-in for Autodesk Revit: sub-transactions (inside an open transaction; a rollback undoes only what
// was done since the sub-transaction started), and failure handling: the stand-in posts no failures, so a commit
// with failure handling options runs the preprocessor on an empty list of messages.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class SubTransaction : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;
        int mark;

        public SubTransaction(Document document) { this.document = document; }

        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

        public TransactionStatus Start()
        {
            if (document.OpenTransaction == null) throw new Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            mark = document.UndoMark;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() { EnsureStarted(); return status = TransactionStatus.Committed; }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            document.UndoTo(mark);
            document.added.RemoveWhere(id => document.GetElement(id) == null);
            document.deleted.RemoveWhere(id => document.GetElement(id) != null);
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose() { if (status == TransactionStatus.Started && document.OpenTransaction != null) RollBack(); }

        void EnsureStarted()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
        }
    }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, WaitForUserInput, ProceedWithRollBack }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public interface ITransactionFinalizer
    {
        void OnCommitted(Document document, string strTransactionName);
        void OnRolledBack(Document document, string strTransactionName);
    }

    public partial class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        internal bool ClearAfterRollback { get; private set; }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) { ClearAfterRollback = clearAfterRollback; return this; }
    }

    public partial class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureSeverity severity, string description) { Severity = severity; Description = description; }
        FailureSeverity Severity { get; }
        string Description { get; }
        public FailureSeverity GetSeverity() => Severity;
        public string GetDescriptionText() => Description;
    }

    public partial class FailuresAccessor
    {
        readonly List<FailureMessageAccessor> messages;
        readonly string transactionName;
        internal FailuresAccessor(string transactionName, List<FailureMessageAccessor> messages) { this.transactionName = transactionName; this.messages = messages; }
        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToArray();
        public string GetTransactionName() => transactionName;
        public void DeleteAllWarnings() => messages.RemoveAll(m => m.GetSeverity() == FailureSeverity.Warning);
        public void DeleteWarning(FailureMessageAccessor message) { if (message.GetSeverity() == FailureSeverity.Warning) messages.Remove(message); }
    }

    public partial class Transaction
    {
        FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();

        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureHandlingOptions = options;

        /// <summary>Runs the preprocessor on the failures (the stand-in posts none), then commits or rolls back as it says.</summary>
        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            failureHandlingOptions = options;
            var result = options.Preprocessor?.PreprocessFailures(new FailuresAccessor(GetName(), new List<FailureMessageAccessor>())) ?? FailureProcessingResult.Continue;
            return result == FailureProcessingResult.ProceedWithRollBack ? RollBack() : Commit();
        }
    }
}
