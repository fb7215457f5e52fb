/*
 * Creates a DirectShape element in a document from geometry, placed in the generic model category
 * unless another category is passed. The single-line and single-object overloads wrap their input
 * in an array and pass it to the collection overload. That overload creates the element, names it
 * after its category and assigns the geometry. Like any Revit model change, the calls need an open
 * transaction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo.Extensions
{
    public static class DirectShapeUtils
    {
        public const BuiltInCategory DirectShapeBuiltInCategory = BuiltInCategory.OST_GenericModel;


        public static DirectShape CreateBound(Document document, XYZ point1, XYZ point2, BuiltInCategory builtInCategory = DirectShapeBuiltInCategory)
        {
            var document_ = document;
            var lines = new Line[] { Line.CreateBound(point1, point2) };

            return Create(document_, lines, builtInCategory);
        }

        public static DirectShape Create(Document document, GeometryObject geometryObject, BuiltInCategory builtInCategory = DirectShapeBuiltInCategory)
        {
            return Create(document, new[] { geometryObject }, builtInCategory);
        }

        public static DirectShape Create(Document document, IEnumerable<GeometryObject> geometryObjects, BuiltInCategory builtInCategory = DirectShapeBuiltInCategory)
        {
            var cat_id = new ElementId(builtInCategory);
            var directshape = DirectShape.CreateElement(document, cat_id);
            // The element takes its category's display name, so every shape made with the default
            // category shares the same name.
            directshape.SetName(directshape.Category.Name);
            // The geometry sequence is copied into a list because SetShape takes a list, not a
            // lazy sequence.
            directshape.SetShape(geometryObjects.ToList());
            return directshape;
        }
    }
}
