/*
 * Finds the non-type elements whose room parameter points at a given room, optionally narrowed to
 * one category, and turns a room's boundary into curves and then into points. GetBoundaryPoints
 * builds on GetBoundaryCurves: it tessellates each curve and passes the combined list to
 * PolygonExtensions.RemoveCollinearVertices.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal static class RoomExtensions
    {
        public static List<Element> FindElementsInRoomOfCategory(this Document document, Room room, BuiltInCategory category)
        {
            var roomId = room.Id;
            // Keeps elements whose ELEM_ROOM_ID parameter equals this room's id, while
            // WhereElementIsNotElementType drops types.
            var roomFilter = new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ELEM_ROOM_ID), roomId));
            var categoryFilter = new ElementCategoryFilter(category);
            return new FilteredElementCollector(document).
                WhereElementIsNotElementType().
                WherePasses(categoryFilter).
                WherePasses(roomFilter).ToList();
        }

        public static List<Element> FindElementsInRoom(this Document document, Room room)
        {
            var roomId = room.Id;
            var roomFilter = new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ELEM_ROOM_ID), roomId));
            return new FilteredElementCollector(document).
                WhereElementIsNotElementType().
                WherePasses(roomFilter).ToList();
        }

        public static List<Curve> GetBoundaryCurves(this Room room)
        {
            var curves = new List<Curve>();
            // Every boundary loop, inner loops included, is flattened into one list with no marker
            // where a loop ends. Default boundary options are used.
            foreach (var boundaryLoop in room.GetBoundarySegments(new SpatialElementBoundaryOptions()))
            {
                foreach (var segment in boundaryLoop)
                {
                    curves.Add(segment.GetCurve());
                }
            }
            return curves;
        }

        public static List<XYZ> GetBoundaryPoints(this Room room)
        {
            var points = new List<XYZ>();

            foreach (var curve in GetBoundaryCurves(room))
            {
                // Tessellate includes each curve's end points, so the point where one curve ends
                // and the next begins appears twice in a row.
                points.AddRange(curve.Tessellate());
            }

            return PolygonExtensions.RemoveCollinearVertices(points).ToList();
        }
    }
}
