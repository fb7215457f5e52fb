/*
 * Stores the Revit Document given at construction and returns it unchanged from GetDocument.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit
{
    public abstract class AppDocumentCommand
    {
        private Document Document { get; set; }

        protected AppDocumentCommand(Document document)
        {
            this.Document = document;
        }

        public Document GetDocument()
        {
            return this.Document;
        }
    }
}
