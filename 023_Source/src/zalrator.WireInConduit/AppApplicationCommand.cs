/*
 * Gives command classes shared access to the Revit session passed to the constructor. The active
 * document is captured once at construction, while the UI document, selection and application are
 * read fresh from the UIApplication on each call.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    public abstract class AppApplicationCommand
    {
        private UIApplication UIApplication { get; set; }
        private Document Document { get; set; }

        protected AppApplicationCommand(UIApplication uiApplication)
        {
            this.UIApplication = uiApplication;
            // Construction needs an active UI document. GetDocument keeps returning this captured
            // document even if the active one changes later, unlike GetUIDocument and
            // GetSelection.
            this.Document = uiApplication.ActiveUIDocument.Document;
        }

        public UIApplication GetUIApplication()
        {
            return this.UIApplication;
        }

        public Document GetDocument()
        {
            return this.Document;
        }

        public UIDocument GetUIDocument()
        {
            return this.UIApplication.ActiveUIDocument;
        }

        public Application GetApplication()
        {
            return this.UIApplication.Application;
        }

        public Selection GetSelection()
        {
            return this.UIApplication.ActiveUIDocument.Selection;
        }

        /// <summary>
        /// Maps each selected ElementId through the captured document's GetElement, in selection
        /// order. An empty selection gives an empty list.
        /// </summary>
        public List<Element> GetElements()
        {
            var document = GetDocument();
            var selection = GetSelection();
            var elementIds = selection.GetElementIds();
            var elements = elementIds.Select(document.GetElement);
            return elements.ToList();
        }

        public LanguageType GetLanguageType()
        {
            return this.UIApplication.Application.Language;
        }
    }
}
