/*
 * Looks up electrical load classification elements in a Revit document. It collects the elements
 * of one built-in category that are ElectricalLoadClassification objects, then narrows them by
 * name or by load class space. Each call builds a fresh FilteredElementCollector, so the document
 * is queried again every time and a new list is returned. The space filter reuses the name filter
 * rather than repeating the collector.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace App.ConnectorTools
{
    internal static class LoadClassificationExtensions
    {
        /// <summary>
        /// Returns every match unfiltered. Because OfClass keeps only ElectricalLoadClassification
        /// elements, the Cast that follows meets no other type.
        /// </summary>
        public static System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification> GetAllLoadClassifications(this Autodesk.Revit.DB.Document document)
        {
            return System.Linq.Enumerable.ToList<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>(System.Linq.Enumerable.Cast<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>((System.Collections.IEnumerable)new Autodesk.Revit.DB.FilteredElementCollector(document)
                .OfCategory((global::Autodesk.Revit.DB.BuiltInCategory)(-2008143))
                .OfClass(typeof(Autodesk.Revit.DB.Electrical.ElectricalLoadClassification))));
        }

        public static System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification> GetLoadClassificationsByNames(this Autodesk.Revit.DB.Document document, string text)
        {
            // Splits the input on semicolons and trims each piece, so "Lighting ; Power" yields
            // the names Lighting and Power. The document's names are compared exactly and
            // case-sensitively with these pieces, and they are not trimmed. A null text throws
            // before any query runs.
            System.Collections.Generic.List<string> list = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<string, string>((System.Collections.Generic.IEnumerable<string>)text.Split(';'), (string name) => name.Trim()));
            return System.Linq.Enumerable.ToList<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>(System.Linq.Enumerable.Where<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>(System.Linq.Enumerable.Cast<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>((System.Collections.IEnumerable)new Autodesk.Revit.DB.FilteredElementCollector(document)
                .OfCategory((global::Autodesk.Revit.DB.BuiltInCategory)(-2008143))
                .OfClass(typeof(Autodesk.Revit.DB.Electrical.ElectricalLoadClassification))), (Autodesk.Revit.DB.Electrical.ElectricalLoadClassification x) => list.Contains(x.Name)));
        }

        public static Autodesk.Revit.DB.Electrical.ElectricalLoadClassification FindLoadClassificationByName(this Autodesk.Revit.DB.Document document, string name)
        {
            // Returns the first classification whose name equals the argument exactly (ordinal,
            // case-sensitive), or null when none does.
            return System.Linq.Enumerable.FirstOrDefault<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>(System.Linq.Enumerable.Where<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>(System.Linq.Enumerable.Cast<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>((System.Collections.IEnumerable)new Autodesk.Revit.DB.FilteredElementCollector(document)
                .OfCategory((global::Autodesk.Revit.DB.BuiltInCategory)(-2008143))
                .OfClass(typeof(Autodesk.Revit.DB.Electrical.ElectricalLoadClassification))), (Autodesk.Revit.DB.Electrical.ElectricalLoadClassification x) => x.Name.Equals(name)));
        }

        public static System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification> GetLoadClassificationsBySpace(this Autodesk.Revit.DB.Document document, string text, Autodesk.Revit.DB.Electrical.ElectricalLoadClassificationSpace space = (Autodesk.Revit.DB.Electrical.ElectricalLoadClassificationSpace)1)
        {
            // Applies the name filter first, then keeps only the classifications whose
            // SpaceLoadClass equals the given space. The default argument is a fixed enum value
            // cast from an integer.
            return System.Linq.Enumerable.ToList<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>(System.Linq.Enumerable.Where<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>((System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Electrical.ElectricalLoadClassification>)document.GetLoadClassificationsByNames(text), (Autodesk.Revit.DB.Electrical.ElectricalLoadClassification x) => x.SpaceLoadClass.Equals(space)));
        }
    }
}
