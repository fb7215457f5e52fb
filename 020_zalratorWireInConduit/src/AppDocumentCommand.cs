/*
 * Base class for commands that work on a single Revit document without touching the UI;
 * GetDocument returns the document passed to the constructor unchanged.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit
{
    public abstract class AppDocumentCommand
    {
        /// <summary>
        /// Document
        /// </summary>
        private Document document { get; set; }

        /// <summary>
        /// AppDocumentCommand
        /// </summary>
        /// <param name="document"></param>
        protected AppDocumentCommand(Document document)
        {
            // There is no null check, so a null document is stored and later returned as is.
            this.document = document;
        }

        /// <summary>
        /// GetDocument
        /// </summary>
        /// <returns></returns>
        public Document GetDocument()
        {
            return document;
        }
    }
}
