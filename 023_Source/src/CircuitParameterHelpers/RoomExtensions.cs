using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal static class RoomExtensions
    {
        public static List<Element> FindElementsInRoomOfCategory(this Document aa, Room ab, BuiltInCategory ac)
        {
            var ad = ab.Id;
            var ae = new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ELEM_ROOM_ID), ad));
            var af = new ElementCategoryFilter(ac);
            return new FilteredElementCollector(aa).
                WhereElementIsNotElementType().
                WherePasses(af).
                WherePasses(ae).ToList();
        }

        public static List<Element> FindElementsInRoom(this Document aa, Room ab)
        {
            var ac = ab.Id;
            var ae = new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ELEM_ROOM_ID), ac));
            return new FilteredElementCollector(aa).
                WhereElementIsNotElementType().
                WherePasses(ae).ToList();
        }

        public static List<Curve> GetBoundaryCurves(this Room aa)
        {
            var ab = new List<Curve>();
            foreach (var ag in aa.GetBoundarySegments(new SpatialElementBoundaryOptions()))
            {
                foreach (var ae in ag)
                {
                    ab.Add(ae.GetCurve());
                }
            }
            return ab;
        }

        public static List<XYZ> GetBoundaryPoints(this Room aa)
        {
            var ab = new List<XYZ>();

            foreach (var ad in GetBoundaryCurves(aa))
            {
                ab.AddRange(ad.Tessellate());
            }

            return PolygonExtensions.RemoveCollinearVertices(ab).ToList();
        }
    }
}
