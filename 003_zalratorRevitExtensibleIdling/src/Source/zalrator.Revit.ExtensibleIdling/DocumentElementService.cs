/*
 * Subscribes to the Revit application's DocumentChanged event and splits each change into three
 * events carrying deleted, modified and added element ids, together with the document, transaction
 * names and undo operation. It works with either a UIApplication or a UIControlledApplication,
 * hooking whichever one the base class returns as non-null. Initialize attaches the handler and
 * SafeDispose detaches it, so no events are raised before Initialize. When ElementFilter is null,
 * added and modified ids are passed on unfiltered.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleIdling.Events;
using zalrator.Revit.ExtensibleIdling.Extensions;
using System;
using DBApplication = Autodesk.Revit.ApplicationServices.Application;

namespace zalrator.Revit.ExtensibleIdling
{
    public class DocumentElementService : IdlingDocumentService
    {
        /// <summary>
        /// DocumentElementDeleted EventHandler
        /// </summary>
        public event EventHandler<DocumentElementChangedEventArgs> DocumentElementDeleted;

        /// <summary>
        /// DocumentElementModified EventHandler
        /// </summary>
        public event EventHandler<DocumentElementChangedEventArgs> DocumentElementModified;

        /// <summary>
        /// DocumentElementAdded EventHandler
        /// </summary>
        public event EventHandler<DocumentElementChangedEventArgs> DocumentElementAdded;

        /// <summary>
        /// Element Filter to use in the FilteredElementCollector
        /// </summary>
        public ElementFilter ElementFilter { get; protected set; }

        /// <summary>
        /// DocumentElementService class.
        /// </summary>
        /// <param name="uiapp"></param>
        public DocumentElementService(UIApplication uiapp) : base(uiapp)
        {
        }

        /// <summary>
        /// DocumentElementService class with ElementFilter.
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="elementFilter"></param>
        public DocumentElementService(UIApplication uiapp, ElementFilter elementFilter) : this(uiapp)
        {
            // Chains to the constructor without a filter first, then stores the filter; the
            // UIControlledApplication pair below works the same way.
            this.ElementFilter = elementFilter;
        }

        /// <summary>
        /// DocumentElementService class.
        /// </summary>
        /// <param name="application"></param>
        public DocumentElementService(UIControlledApplication application) : base(application)
        {
        }

        /// <summary>
        /// DocumentElementService class with ElementFilter.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="elementFilter"></param>
        public DocumentElementService(UIControlledApplication application, ElementFilter elementFilter) : this(application)
        {
            this.ElementFilter = elementFilter;
        }

        /// <summary>
        /// OnDocumentChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            // Events fire in a fixed order: Deleted, Modified, Added, then a final Modified for
            // group rollbacks. Each of the first three batches is raised only when it has ids.
            var document = e.GetDocument(); var action = e.Operation; var transactionNames = e.GetTransactionNames();

            // Deleted ids are passed on without filtering, because the elements no longer exist to
            // be tested; subscribers match them against ids they already hold.
            var removeIds = e.GetDeletedElementIds();
            if (removeIds.Count != 0)
            {
                var args = new DocumentElementChangedEventArgs(document, removeIds, transactionNames, action);
                DocumentElementDeleted?.Invoke(sender, args);
            }

            // The filter overloads let Revit test the changed elements, so only matching ids reach
            // DocumentElementModified and DocumentElementAdded.
            var modifiedIds = (ElementFilter == null ? e.GetModifiedElementIds() : e.GetModifiedElementIds(this.ElementFilter));
            if (modifiedIds.Count != 0)
            {
                var args = new DocumentElementChangedEventArgs(document, modifiedIds, transactionNames, action);
                DocumentElementModified?.Invoke(sender, args);
            }

            var addedIds = ElementFilter == null ? e.GetAddedElementIds() : e.GetAddedElementIds(this.ElementFilter);
            if (addedIds.Count != 0)
            {
                var args = new DocumentElementChangedEventArgs(document, addedIds, transactionNames, action);
                DocumentElementAdded?.Invoke(sender, args);
            }

            // A rolled-back transaction group gets an extra Modified event with an empty id array,
            // even if batches were raised above; DocumentActiveElementIdService treats that empty
            // array as a signal to re-read the document.
            if (action == Autodesk.Revit.DB.Events.UndoOperation.TransactionGroupRolledBack)
            {
                var args = new DocumentElementChangedEventArgs(document, new ElementId[0], transactionNames, action);
                DocumentElementModified?.Invoke(sender, args);
            }
        }

        /// <summary>
        /// OnInitialize
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs before this subscription; checking each application means a
            // service built from one kind of application only hooks that one.
            base.Initialize();
            var uiapp = this.GetUIApplication();
            if (uiapp != null)
                uiapp.Application.DocumentChanged += this.OnDocumentChanged;

            var application = this.GetUIControlledApplication();
            if (application != null)
                application.ControlledApplication.DocumentChanged += this.OnDocumentChanged;
        }

        /// <summary>
        /// OnDispose
        /// </summary>
        protected override void SafeDispose()
        {
            // Mirrors Initialize, removing the same handler from whichever application is present.
            base.SafeDispose();
            var uiapp = this.GetUIApplication();
            if (uiapp != null)
                uiapp.Application.DocumentChanged -= this.OnDocumentChanged;

            var application = this.GetUIControlledApplication();
            if (application != null)
                application.ControlledApplication.DocumentChanged -= this.OnDocumentChanged;
        }
    }
}
