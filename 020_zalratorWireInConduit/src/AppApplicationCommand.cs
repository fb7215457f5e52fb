/*
 * Gives abstract command classes access to the running Revit session. The constructor stores the
 * UIApplication and captures the active document once, and the getters return that application,
 * document, selection and language. GetDocument always returns the document captured at
 * construction. GetUIDocument, GetSelection and GetElements read ActiveUIDocument again on every
 * call, so they follow whatever document is active at that moment.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    public abstract class AppApplicationCommand
    {
        /// <summary>
        /// UIApplication
        /// </summary>
        private UIApplication uiApplication { get; set; }

        /// <summary>
        /// Document
        /// </summary>
        private Document document { get; set; }

        /// <summary>
        /// AppApplicationCommand
        /// </summary>
        /// <param name="uiApplication"></param>
        protected AppApplicationCommand(UIApplication uiApplication)
        {
            this.uiApplication = uiApplication;
            // ActiveUIDocument must be non-null when a subclass is constructed, otherwise reading
            // its Document throws a NullReferenceException.
            this.document = uiApplication.ActiveUIDocument.Document;
        }

        /// <summary>
        /// GetUIApplication
        /// </summary>
        /// <returns></returns>
        public UIApplication GetUIApplication()
        {
            return uiApplication;
        }

        /// <summary>
        /// GetDocument
        /// </summary>
        /// <returns></returns>
        public Document GetDocument()
        {
            return document;
        }

        /// <summary>
        /// GetUIDocument
        /// </summary>
        /// <returns></returns>
        public UIDocument GetUIDocument()
        {
            return uiApplication.ActiveUIDocument;
        }

        /// <summary>
        /// GetApplication
        /// </summary>
        /// <returns></returns>
        public Application GetApplication()
        {
            return uiApplication.Application;
        }

        /// <summary>
        /// GetSelection
        /// </summary>
        /// <returns></returns>
        public Autodesk.Revit.UI.Selection.Selection GetSelection()
        {
            return uiApplication.ActiveUIDocument.Selection;
        }

        /// <summary>
        /// GetElements
        /// </summary>
        /// <returns></returns>
        public List<Element> GetElements()
        {
            // The selected ids come from the current ActiveUIDocument but are resolved against the
            // document stored at construction.
            var doc = GetDocument();
            // The list follows the order the selection returns its ids, and an empty selection
            // yields an empty list.
            return GetSelection()
                .GetElementIds()
                .Select(id=> doc.GetElement(id))
                .ToList();
        }

        /// <summary>
        /// GetLanguageType
        /// </summary>
        /// <returns></returns>
        public LanguageType GetLanguageType()
        {
            // This is the interface language of the running Revit application.
            return uiApplication.Application.Language;
        }
    }
}
