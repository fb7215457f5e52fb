// Part of the stand-in for Autodesk Revit: the failure messages a failures preprocessor reads (the stand-in posts no
// failures, so the list is empty), their severity, and transaction finalizers.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public interface ITransactionFinalizer
    {
        void OnCommitted(Document document, string strTransactionName);
        void OnRolledBack(Document document, string strTransactionName);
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
        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>();
        public string GetTransactionName() => Document.OpenTransaction?.GetName() ?? "";
        public void DeleteWarning(FailureMessageAccessor message) { }
    }
}
