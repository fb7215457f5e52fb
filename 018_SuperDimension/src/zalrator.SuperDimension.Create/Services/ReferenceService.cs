/*
 * Builds references to an element's geometry by appending a suffix to the element's UniqueId and
 * parsing the result as a stable representation. The suffix is ":geometry:LINEAR/index" for a
 * point, ":geometry:LINEAR" for a line or ":geometry:SURFACE" for a surface. A string that does
 * not parse yields null instead of an exception. Show prints a reference's details to the console.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.SuperDimension.Services
{
    public class ReferenceService
    {
        private const string LINEAR = "LINEAR";
        private const string SURFACE = "SURFACE";

        public ReferenceService()
        {

        }

        /// <summary>
        /// Geometry Point: 53270;19;73559;0:0:LINEAR/0
        /// </summary>
        public Reference GetPoint(Element element, int geometry = 0, int index = 0)
        {
            // Example: geometry 1 and index 2 produce the suffix ":1:LINEAR/2" after the UniqueId.
            return GetReference(element, $":{geometry}:{LINEAR}/{index}");
        }

        /// <summary>
        /// Geometry Line: 53270;19;73568;0:0:LINEAR
        /// </summary>
        public Reference GetLinear(Element element, int geometry = 0)
        {
            return GetReference(element, $":{geometry}:{LINEAR}");
        }

        /// <summary>
        /// Geometry Rectangle: 53270;19;74863;0:1:SURFACE
        /// </summary>
        public Reference GetSurface(Element element, int geometry = 0)
        {
            return GetReference(element, $":{geometry}:{SURFACE}");
        }

        private Reference GetReference(Element element, string representation)
        {
            Reference result = null;
            var document = element.Document;
            try
            {
                // Parsing throws for strings that do not resolve in this document; the empty catch
                // turns that into a null result.
                result = Reference.ParseFromStableRepresentation(document, $"{element.UniqueId}{representation}");
            }
            catch { }
            return result;
        }

        public void Show(Reference reference, Document document)
        {
            Console.WriteLine($"{reference.ConvertToStableRepresentation(document)} {reference.ElementId} {reference.ElementReferenceType} {reference.GlobalPoint} {reference.UVPoint}");
        }
    }
}
