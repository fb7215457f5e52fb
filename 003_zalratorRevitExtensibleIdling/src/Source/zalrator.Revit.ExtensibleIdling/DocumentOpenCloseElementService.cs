/*
 * Extends DocumentElementService by relaying the Revit application's DocumentOpened and
 * DocumentClosing events through its own events of the same names, passing the original sender and
 * arguments unchanged. Subscriptions follow the base class pattern. Initialize attaches to
 * whichever of UIApplication or UIControlledApplication is available, after base initialization.
 * SafeDispose detaches after base disposal. DocumentHashElementIdService uses DocumentClosing to
 * release per-document state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;

namespace zalrator.Revit.ExtensibleIdling
{
    /// <summary>
    /// DocumentOpenCloseElementService
    /// </summary>
    public class DocumentOpenCloseElementService : DocumentElementService
    {
        /// <summary>
        /// DocumentOpened EventHandler
        /// </summary>
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        /// <summary>
        /// DocumentClosing EventHandler
        /// </summary>
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        /// <summary>
        /// DocumentElementService class.
        /// </summary>
        /// <param name="uiapp"></param>
        public DocumentOpenCloseElementService(UIApplication uiapp)
            : base(uiapp)
        {
        }

        /// <summary>
        /// DocumentElementService class.
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="elementFilter"></param>
        public DocumentOpenCloseElementService(UIApplication uiapp, ElementFilter elementFilter)
            : base(uiapp)
        {
            // The base constructor is called without a filter, and ElementFilter is set afterwards
            // through its protected setter; the result is the same as the base class's own
            // filtered constructor.
            ElementFilter = elementFilter;
        }

        /// <summary>
        /// DocumentElementService class.
        /// </summary>
        /// <param name="application"></param>
        public DocumentOpenCloseElementService(UIControlledApplication application)
            : base(application)
        {
        }

        /// <summary>
        /// DocumentElementService class.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="elementFilter"></param>
        public DocumentOpenCloseElementService(UIControlledApplication application, ElementFilter elementFilter)
            : base(application)
        {
            ElementFilter = elementFilter;
        }

        /// <summary>
        /// OnDocumentOpened
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Forwarded in the same call with the same sender and args; when there are no
            // subscribers, nothing happens.
            DocumentOpened?.Invoke(sender, e);
        }

        /// <summary>
        /// OnDocumentClosing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // Handlers run while the closing document is still reachable through e.Document, which
            // lets them release state tied to it.
            DocumentClosing?.Invoke(sender, e);
        }

        /// <summary>
        /// OnInitialize
        /// </summary>
        public override void Initialize()
        {
            // Base first, so DocumentChanged is hooked before the open and close events.
            base.Initialize();

            UIApplication uiapp = GetUIApplication();
            if (uiapp != null)
            {
                uiapp.Application.DocumentOpened += OnDocumentOpened;
                uiapp.Application.DocumentClosing += OnDocumentClosing;
            }

            UIControlledApplication application = GetUIControlledApplication();
            if (application != null)
            {
                application.ControlledApplication.DocumentOpened += OnDocumentOpened;
                application.ControlledApplication.DocumentClosing += OnDocumentClosing;
            }
        }

        /// <summary>
        /// OnDispose
        /// </summary>
        protected override void SafeDispose()
        {
            // Detaches the same two handlers from each application that is present.
            base.SafeDispose();

            UIApplication uiapp = GetUIApplication();
            if (uiapp != null)
            {
                uiapp.Application.DocumentOpened -= OnDocumentOpened;
                uiapp.Application.DocumentClosing -= OnDocumentClosing;
            }

            UIControlledApplication application = GetUIControlledApplication();
            if (application != null)
            {
                application.ControlledApplication.DocumentOpened -= OnDocumentOpened;
                application.ControlledApplication.DocumentClosing -= OnDocumentClosing;
            }
        }
    }
}
