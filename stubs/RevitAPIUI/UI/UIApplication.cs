// Part of the stand-in for Autodesk Revit: the UI application, the UI documents and the selection.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public partial class UIApplication
    {
        public UIApplication(Application application) { Application = application; }

        public Application Application { get; }
        public UIDocument ActiveUIDocument => UIHost.ActiveDocument == null ? null : new UIDocument(UIHost.ActiveDocument);
        public ControlledApplication ControlledApplication => UIHost.ControlledApplication;

        public event EventHandler<IdlingEventArgs> Idling { add => UIHost.Idling += value; remove => UIHost.Idling -= value; }

    }

    public partial class UIControlledApplication
    {
        internal UIControlledApplication(ControlledApplication application) { ControlledApplication = application; }

        public ControlledApplication ControlledApplication { get; }
        public AddInId ActiveAddInId => UIHost.ActiveAddInId;

        public event EventHandler<IdlingEventArgs> Idling { add => UIHost.Idling += value; remove => UIHost.Idling -= value; }
    }

    public partial class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
        public Application Application => Document.Application;
        public Selection.Selection Selection => new Selection.Selection(Document);
        public View ActiveView { get => Document.ActiveView; set { Document.ActiveView = value; } }

        public void ShowElements(ElementId id) { }
        public void ShowElements(ICollection<ElementId> ids) { }

        public override bool Equals(object obj) => obj is UIDocument other && other.Document == Document;
        public override int GetHashCode() => Document.GetHashCode();
    }

    /// <summary>The stand-in's own: the state the host keeps for the running session (active document, events, pending external events).</summary>
    internal static partial class UIHost
    {
        internal static Application Application;
        internal static ControlledApplication ControlledApplication;
        internal static UIApplication UIApplication;
        internal static UIControlledApplication UIControlledApplication;
        internal static Document ActiveDocument;
        internal static event EventHandler<IdlingEventArgs> Idling;
        internal static readonly List<ExternalEvent> Pending = new List<ExternalEvent>();
        internal static readonly Queue<ElementId> Picks = new Queue<ElementId>();
        internal static readonly Dictionary<Document, List<ElementId>> Selections = new Dictionary<Document, List<ElementId>>();

        internal static void Start()
        {
            Application = new Application();
            ControlledApplication = new ControlledApplication(Application);
            UIApplication = new UIApplication(Application);
            UIControlledApplication = new UIControlledApplication(ControlledApplication);
            ActiveDocument = null;
            Idling = null;
            Pending.Clear();
            Picks.Clear(); Points.Clear(); Posted.Clear();
            Selections.Clear();
            Ribbon.Clear();
        }

        internal static void Activate(Document document) { ActiveDocument = document; OnActivated(document); }

        static partial void OnActivated(Document document);

        /// <summary>Raises Idling with the UIApplication as sender, then runs the external events raised so far.</summary>
        internal static void RaiseIdling()
        {
            // as Revit does, a handler that throws does not keep the others (and the pending events) from running
            System.Exception failure = null;
            foreach (System.EventHandler<IdlingEventArgs> handler in Idling?.GetInvocationList() ?? new System.Delegate[0])
                try { handler(UIApplication, new IdlingEventArgs()); } catch (System.Exception e) { failure = failure ?? e; }
            while (Pending.Count > 0)
            {
                var next = Pending[0];
                Pending.RemoveAt(0);
                next.Run(UIApplication);
            }
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }
    }
}
