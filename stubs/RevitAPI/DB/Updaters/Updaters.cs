// Part of the stand-in for Autodesk Revit: dynamic model update (updaters, their ids and triggers, run before a commit).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ChangePriority { FloorsRoofsStructuralWalls, MEPFabricationContainment, Connections }

    public partial class AddInId
    {
        readonly Guid guid;
        public AddInId(Guid val) { guid = val; }
        public Guid GetGUID() => guid;
    }

    public partial class UpdaterId
    {
        readonly AddInId addInId;
        readonly Guid guid;
        public UpdaterId(AddInId id, Guid updaterGuid)
        {
            addInId = id ?? throw new Exceptions.ArgumentNullException(nameof(id));
            guid = updaterGuid;
        }
        public Guid GetGUID() => guid;
        public override bool Equals(object obj) => obj is UpdaterId other && other.guid == guid && other.addInId.GetGUID() == addInId.GetGUID();
        public override int GetHashCode() => guid.GetHashCode();
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        UpdaterId GetUpdaterId();
        ChangePriority GetChangePriority();
        string GetUpdaterName();
        string GetAdditionalInformation();
    }

    /// <summary>A kind of change a trigger reacts to. The stand-in keeps no separate record of geometry: any modification counts as one.</summary>
    public partial class ChangeType
    {
        internal enum Kind { Any, Addition, Parameter, Geometry }
        internal Kind What { get; }
        internal ElementId ParameterId { get; }
        internal ChangeType(Kind what, ElementId parameterId = null) { What = what; ParameterId = parameterId; }
    }

    public partial class Element
    {
        public static ChangeType GetChangeTypeAny() => new ChangeType(ChangeType.Kind.Any);
        public static ChangeType GetChangeTypeElementAddition() => new ChangeType(ChangeType.Kind.Addition);
        public static ChangeType GetChangeTypeGeometry() => new ChangeType(ChangeType.Kind.Geometry);
        public static ChangeType GetChangeTypeParameter(ElementId id) => new ChangeType(ChangeType.Kind.Parameter, id);
    }

    public partial class UpdaterData
    {
        readonly Document document;
        readonly ICollection<ElementId> added, modified;
        internal UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
        }
        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => added.ToList();
        public ICollection<ElementId> GetModifiedElementIds() => modified.ToList();
    }

    public partial class UpdaterRegistry
    {
        class Registration
        {
            public IUpdater Updater;
            public readonly HashSet<Document> Documents = new HashSet<Document>();
            public readonly List<Tuple<Document, ElementFilter, ChangeType>> Triggers = new List<Tuple<Document, ElementFilter, ChangeType>>();
        }

        static readonly List<Registration> registrations = new List<Registration>();

        static Registration Find(UpdaterId id) => registrations.FirstOrDefault(r => r.Updater.GetUpdaterId().Equals(id));

        public static void RegisterUpdater(IUpdater updater, Document document, bool isOptional)
        {
            var registration = Find(updater.GetUpdaterId());
            if (registration == null) registrations.Add(registration = new Registration { Updater = updater });
            if (!registration.Documents.Add(document))
                throw new Exceptions.ArgumentException($"The updater {updater.GetUpdaterName()} is already registered for the document.");
        }

        public static bool IsUpdaterRegistered(UpdaterId id, Document document) => Find(id)?.Documents.Contains(document) == true;

        public static void UnregisterUpdater(UpdaterId id, Document document)
        {
            var registration = Find(id);
            if (registration == null || !registration.Documents.Remove(document))
                throw new Exceptions.ArgumentException("The updater is not registered for the document.");
            registration.Triggers.RemoveAll(t => t.Item1 == document);
            if (registration.Documents.Count == 0) registrations.Remove(registration);
        }

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change)
        {
            var registration = Find(id);
            if (registration == null || !registration.Documents.Contains(document))
                throw new Exceptions.ArgumentException("The updater is not registered for the document.");
            registration.Triggers.Add(Tuple.Create(document, filter, change));
        }

        /// <summary>The stand-in's own: before a commit, runs each updater (in priority order) whose triggers match the transaction's changes so far.</summary>
        internal static void Run(Document document)
        {
            foreach (var registration in registrations.Where(r => r.Documents.Contains(document)).OrderBy(r => r.Updater.GetChangePriority()).ToList())
            {
                var triggers = registration.Triggers.Where(t => t.Item1 == document).ToList();
                var added = document.added.Where(id => triggers.Any(t => t.Item3.What == ChangeType.Kind.Addition && t.Item2.PassesFilter(document, id))).ToList();
                var modified = document.modified.Where(id => triggers.Any(t => t.Item3.What != ChangeType.Kind.Addition && Changed(document, id, t.Item3) && t.Item2.PassesFilter(document, id))).ToList();
                if (added.Count + modified.Count > 0) registration.Updater.Execute(new UpdaterData(document, added, modified));
            }
        }

        static bool Changed(Document document, ElementId id, ChangeType change) =>
            change.What != ChangeType.Kind.Parameter || document.changedParameters.Contains(Tuple.Create(id, change.ParameterId));
    }

    public partial class Document
    {
        /// <summary>The stand-in's own: the (element, parameter) pairs set in the open transaction, for parameter triggers.</summary>
        internal readonly HashSet<Tuple<ElementId, ElementId>> changedParameters = new HashSet<Tuple<ElementId, ElementId>>();

        internal void ParameterChanged(Parameter parameter)
        {
            if (OpenTransaction != null && parameter.Element != null) changedParameters.Add(Tuple.Create(parameter.Element.Id, parameter.Id));
        }
    }

    public partial class Transaction
    {
        partial void BeforeCommit() => UpdaterRegistry.Run(document);
    }
}
