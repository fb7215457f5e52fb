using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// Location and nested family instances of an element
    /// </summary>
    public static class UtilElement
    {
        /// <summary>
        /// The location point, or the middle of the location curve (null without location)
        /// </summary>
        public static XYZ GetLocation(this Element element)
        {
            if (element?.Location is LocationPoint locationPoint)
                return locationPoint.Point;
            if (element?.Location is LocationCurve locationCurve)
                return locationCurve.Curve.Evaluate(0.5, true);
            return null;
        }

        /// <summary>
        /// The family instance that holds this one, or the invalid id
        /// </summary>
        public static ElementId GetSuperComponentId(this Element element)
        {
            return (element as FamilyInstance)?.SuperComponent?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// The family instance that holds this one and the instances nested in it
        /// </summary>
        public static IList<Element> GetSubSuperElements(this Element element)
        {
            var elements = new List<Element>();
            if (element is FamilyInstance familyInstance)
            {
                if (familyInstance.SuperComponent != null)
                    elements.Add(familyInstance.SuperComponent);
                elements.AddRange(familyInstance.GetSubComponentIds().Select(id => element.Document.GetElement(id)).Where(e => e != null));
            }
            return elements;
        }

        /// <summary>
        /// The middle point of the box
        /// </summary>
        public static XYZ Middle(this BoundingBoxXYZ boundingBox)
        {
            return (boundingBox.Min + boundingBox.Max) / 2;
        }
    }
}
