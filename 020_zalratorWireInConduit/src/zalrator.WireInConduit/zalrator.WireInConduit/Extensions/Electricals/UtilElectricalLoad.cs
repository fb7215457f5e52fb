/*
 * Extension methods on a Revit document that collect its electrical load classification elements
 * with a FilteredElementCollector filtered by category and class. The results can then be narrowed
 * by an exact name, by a semicolon-separated list of names, or by that list plus a space load
 * class.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static class UtilElectricalLoad
    {
        public static List<ElectricalLoadClassification> GetElectricalLoadClassifications(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ElectricalLoadClassifications)
                .OfClass(typeof(ElectricalLoadClassification))
                .Cast<ElectricalLoadClassification>().ToList();
        }

        public static List<ElectricalLoadClassification> GetElectricalLoadClassifications(this Document doc, string loadClassifications)
        {
            // Each name is trimmed, so "Lighting; Power" becomes ["Lighting", "Power"]. Element
            // names are then matched against these exactly and case-sensitively. A null argument
            // throws at Split.
            var loadClassification = loadClassifications.Split(';').Select(p => p.Trim()).ToList();

            var electricalLoadClassifications = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ElectricalLoadClassifications)
                .OfClass(typeof(ElectricalLoadClassification))
                .Cast<ElectricalLoadClassification>().Where(e => loadClassification.Contains(e.Name)).ToList();
            return electricalLoadClassifications;
        }

        public static ElectricalLoadClassification GetElectricalLoadClassification(this Document doc, string name)
        {
            // Returns the first classification whose name equals name exactly, or null when none
            // matches.
            var electricalLoadClassification = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_ElectricalLoadClassifications)
                .OfClass(typeof(ElectricalLoadClassification))
                .Cast<ElectricalLoadClassification>().Where(e => e.Name.Equals(name)).FirstOrDefault();
            return electricalLoadClassification;
        }

        public static List<ElectricalLoadClassification> GetElectricalLoadClassificationsSpace(this Document doc, string loadClassifications, ElectricalLoadClassificationSpace spaceLoadClass = ElectricalLoadClassificationSpace.Power)
        {
            // Reuses the list overload, then keeps only the classifications whose SpaceLoadClass
            // equals spaceLoadClass, which defaults to Power.
            var electricalLoadClassifications = doc.GetElectricalLoadClassifications(loadClassifications).Where(e => e.SpaceLoadClass.Equals(spaceLoadClass)).ToList();
            return electricalLoadClassifications;
        }
    }
}
