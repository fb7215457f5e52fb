using Autodesk.Revit.DB;
using System.Linq;

namespace App.ConnectorTools
{
    /// <summary>
    /// The element a tag is placed on (the first of its tagged references)
    /// </summary>
    internal static class TagElementResolver
    {
        public static Element GetTaggedElement(IndependentTag independentTag)
        {
            var reference = independentTag.GetTaggedReferences().FirstOrDefault();
            return reference == null ? null : independentTag.Document.GetElement(reference.ElementId);
        }

        public static Element GetRelatedElement(this IndependentTag independentTag) => GetTaggedElement(independentTag);
    }
}
