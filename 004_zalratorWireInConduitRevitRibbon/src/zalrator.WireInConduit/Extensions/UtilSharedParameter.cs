using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// UtilSharedParameter: the shared parameters of a document
    /// </summary>
    public static class UtilSharedParameter
    {
        /// <summary>
        /// The shared parameters of the document
        /// </summary>
        public static List<SharedParameterElement> GetSharedParameterElements(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
        }

        /// <summary>
        /// Delete the shared parameter of that name from the document (with its values); false when there is none
        /// </summary>
        public static bool DeleteSharedParameterElement(Document document, string name)
        {
            var element = new FilteredElementCollector(document).OfClass(typeof(SharedParameterElement))
                .Cast<SharedParameterElement>().FirstOrDefault(e => e.Name == name);
            if (element is null) return false;
            document.Delete(element.Id);
            return true;
        }
    }
}
