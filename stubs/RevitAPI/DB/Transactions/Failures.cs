// Part of the stand-in for Autodesk Revit: the failure messages a failures preprocessor reads (the stand-in posts no
// failures, so the list is empty and FailuresProcessing is never raised), their severity, and transaction finalizers.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum FailureSeverity { None, Error }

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
        public void ResolveFailure(FailureMessageAccessor failure) { }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class FailureDefinitionId
    {
        internal FailureDefinitionId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public override bool Equals(object obj) => obj is FailureDefinitionId other && other.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    public static partial class BuiltInFailures
    {
        public static partial class ElectricalFailures
        {
            public static FailureDefinitionId ConduitModified { get; } = new FailureDefinitionId(new Guid("6c1e2a70-3b1d-4f0e-9a10-0000000c0001"));
        }
    }

    public partial class FailureMessageAccessor
    {
        public FailureDefinitionId GetFailureDefinitionId() => null;
        public ICollection<ElementId> GetFailingElementIds() => new List<ElementId>();
    }

    public partial class FailuresAccessor
    {
        public Document GetDocument() => Document;
        public void DeleteElements(IList<ElementId> idsToDelete) => Document.Delete(idsToDelete);
    }
}

namespace Autodesk.Revit.DB.Events
{
    /// <summary>Raised when a transaction has failures to process: the stand-in posts none, so it is never raised.</summary>
    public partial class FailuresProcessingEventArgs : EventArgs
    {
        readonly FailuresAccessor accessor;
        FailureProcessingResult result = FailureProcessingResult.Continue;
        internal FailuresProcessingEventArgs(FailuresAccessor accessor) { this.accessor = accessor; }
        public FailuresAccessor GetFailuresAccessor() => accessor;
        public void SetProcessingResult(FailureProcessingResult result) => this.result = result;
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class ControlledApplication
    {
#pragma warning disable CS0067 // the stand-in posts no failures
        public event EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs> FailuresProcessing;
#pragma warning restore CS0067
    }
}
