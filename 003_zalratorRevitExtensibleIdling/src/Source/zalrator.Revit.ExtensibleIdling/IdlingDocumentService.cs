using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleIdling.Events;
using System;

namespace zalrator.Revit.ExtensibleIdling
{
    /// <summary>
    /// IdlingDocumentService: raises DocumentChanged on Idling when the active document is another one (or none).
    /// </summary>
    public class IdlingDocumentService : IdlingServiceBase
    {
        private Document document;

        /// <summary>
        /// DocumentChanged EventHandler
        /// </summary>
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public IdlingDocumentService(UIApplication uiapp) : base(uiapp)
        {
        }

        public IdlingDocumentService(UIControlledApplication application) : base(application)
        {
        }

        /// <summary>
        /// The active document seen at the last Idling.
        /// </summary>
        public Document GetDocument() => document;

        public override void Initialize()
        {
            base.Initialize();
            Idling += OnIdlingDocument;
        }

        private void OnIdlingDocument(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            var active = (sender as UIApplication)?.ActiveUIDocument?.Document;
            if (active == document) return;
            document = active;
            DocumentChanged?.Invoke(sender, new DocumentChangedEventArgs(active));
        }
    }
}
