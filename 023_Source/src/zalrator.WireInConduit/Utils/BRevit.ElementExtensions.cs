/*
 * Finds where Revit elements are and whether they appear in a view. IsVisibleInView asks a
 * view-scoped collector for this one element, matched by its category and its own id, and reports
 * whether anything came back. GetCenterPoint reduces an element to one representative point. For a
 * system with no location, it recurses into the system's base equipment or first member. It falls
 * back to XYZ.Zero, and the connector helpers use it when a connector origin cannot be read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;
using System;
using System.Linq;

namespace App.ConnectorTools
{
    internal static class ElementPlacement
    {
        public static bool IsVisibleInView(this Element element, View view = null)
        {
            var o = element.Document;
            // With no view argument, the document's active view is used.
            if (view == null)
            {
                view = o.ActiveView;
            }

            if (element == null)
            {
                throw new ArgumentNullException(StringTable.ElementArgumentName());
            }

            var elementId = element.Id;
            // Matching the element's own id through ID_PARAM narrows the view-scoped collector to
            // exactly this element, and the category filter limits the candidates to that
            // element's category.
            var filter1 = new ElementParameterFilter(
                ParameterFilterRuleFactory.CreateEqualsRule(
                    new ElementId(BuiltInParameter.ID_PARAM),
                    elementId)
                    );

            var filter2 = new ElementCategoryFilter(
              element.Category.Id
                );

            var collection = new FilteredElementCollector(o, view.Id)
                .WhereElementIsNotElementType()
                .WherePasses(filter2)
                .WherePasses(filter1);

            return collection.Any();
        }

        public static XYZ GetCenterPoint(this Element element)
        {
            var location = element.Location;

            if (location != null)
            {
                if (location is LocationPoint point)
                {
                    if(element is FamilyInstance)
                    {
                        var boundingBox = element.get_BoundingBox(null);
                        if(boundingBox != null)
                        {
                            // Z is the midpoint of the model bounding box, while X and Y stay at
                            // the insertion point; for example, Min.Z 2 and Max.Z 6 give a Z of 4.
                            var deltaZ = (boundingBox.Max.Z + boundingBox.Min.Z) / 2;
                            var xyz = point.Point;
                            return new XYZ(xyz.X, xyz.Y, deltaZ);
                        }
                    }

                    return point.Point;
                }

                if (location is LocationCurve curve)
                {
                    // This is the midpoint of the straight line between the two endpoints: (0,0,0)
                    // and (10,4,2) give (5,2,1). For an arc this point lies off the curve itself.
                    return curve.Curve.GetEndPoint(0) + 0.5 * (curve.Curve.GetEndPoint(1) - curve.Curve.GetEndPoint(0));
                }
            }
            else
            {
                if(element is MEPSystem system)
                {
                    var baseEquipment = system.BaseEquipment;

                    if(baseEquipment != null)
                    {
                        return baseEquipment.GetCenterPoint();
                    }

                    if (!system.Elements.IsEmpty)
                    {
                        // The loop returns on its first pass, so only the first member's center
                        // point is used.
                        foreach (var e in system.Elements)
                        {
                            return ((Element)e).GetCenterPoint();
                        }
                    }
                }
            }
            return XYZ.Zero;
        }
    }
}
