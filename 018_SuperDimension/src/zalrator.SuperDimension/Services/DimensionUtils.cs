/*
 * Finds the direction in which a surface or linear reference measures. It does this by building a
 * throwaway dimension between that reference and an endpoint of a temporary model line in the
 * active view. It reads the direction of the dimension's line, then rolls back every change so the
 * document ends as it began. Both variants return XYZ.Zero for an invalid id, a missing element,
 * or any other reference type. NewModelLine supplies the temporary line.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.SuperDimension.Services
{
    public static class DimensionUtils
    {
        public static XYZ GetReferenceDirection(Document document, Reference reference)
        {
            var refDirection = XYZ.Zero;
            var view = document.ActiveView;
            if (reference.ElementId == ElementId.InvalidElementId) return refDirection;
            var element = document.GetElement(reference.ElementId);
            if (element == null) return refDirection;
            if (reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE
                || reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
            {
                // Anchors the temporary line at the centre of the element's model bounding box;
                // for example, Min (0,0,0) and Max (4,2,2) give (2,1,1).
                var box = element.get_BoundingBox(null);
                XYZ p = (box.Max + box.Min) / 2;

                var references = new ReferenceArray();
                references.Append(reference);

                // Tries to open its own transaction. If Start throws, as it does while another
                // transaction is open, t stays null and the work runs inside the caller's
                // transaction through the SubTransaction alone.
                Transaction t = null;
                try
                {
                    t = new Transaction(document, "Transaction");
                    t.Start();
                }
                catch
                {
                    t = null;
                }

                using (var transaction = new SubTransaction(document))
                {
                    transaction.Start();

                    // The second reference is the start of a model line from p that runs one unit
                    // along the view's right direction.
                    var modelCurve = NewModelLine(document, p, p + view.RightDirection);
                    references.Append(modelCurve.GeometryCurve.GetEndPointReference(0));
                    var dimension = document.Create.NewDimension(view, Line.CreateUnbound(XYZ.Zero, view.RightDirection), references);

                    // Regenerate makes the new dimension's geometry current before its Curve is
                    // read.
                    document.Regenerate();
                    if (dimension.Curve is Line line)
                    {
                        refDirection = line.Direction;
                        Console.WriteLine($"{dimension.Origin} {dimension.LeaderEndPosition}");
                    }
                    // The direction is copied out as a plain XYZ first, so it survives this
                    // rollback and the outer one.
                    transaction.RollBack();
                }
                t?.RollBack();
            }
            return refDirection;
        }

        /// <summary>
        /// Always starts its own Transaction, so it cannot run while the caller has a transaction
        /// open. It also adds a reference plane through the world origin and p, with cut vector p×Z
        /// normalised; for example, p (2,1,1) gives (1,-2,0) before normalising. Its temporary line
        /// runs from p+X back to p, and the reference taken is its end at p.
        /// </summary>
        public static XYZ GetReferenceDirection2(Document document, Reference reference)
        {
            var refDirection = XYZ.Zero;
            var view = document.ActiveView;
            if (reference.ElementId == ElementId.InvalidElementId) return refDirection;
            var element = document.GetElement(reference.ElementId);
            if (element == null) return refDirection;
            if (reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE
                || reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
            {
                var box1 = new XYZ(1, 1, 1);
                var box = element.get_BoundingBox(null);
                XYZ p = (box.Max + box.Min) / 2;
                box1 = p;

                var references = new ReferenceArray();
                references.Append(reference);

                Dimension dimension = null;
                using (var tt = new Transaction(document, "Transaction"))
                {
                    tt.Start();

                    using (var transaction = new SubTransaction(document))
                    {
                        transaction.Start();

                        document.Create.NewReferencePlane(XYZ.Zero, box1, (box1.CrossProduct(XYZ.BasisZ).Normalize() ), view);

                        var modelCurve = NewModelLine(document, p+XYZ.BasisX, p);
                        references.Append(modelCurve.GeometryCurve.GetEndPointReference(1));
                        dimension = document.Create.NewDimension(view, Line.CreateUnbound(XYZ.Zero, view.RightDirection), references);

                        document.Regenerate();
                        if (dimension.Curve is Line line)
                        {
                            refDirection = line.Direction;
                            Console.WriteLine($"{dimension.Origin} {dimension.LeaderEndPosition}");
                        }
                        transaction.RollBack();
                    }

                    tt.RollBack();
                }
            }
            return refDirection;
        }

        /// <summary>
        /// Creates a model line on a sketch plane built to contain it, so a transaction must be
        /// open.
        /// </summary>
        public static ModelCurve NewModelLine(Document document, XYZ point1, XYZ point2)
        {
            var line = Line.CreateBound(point1, point2);

            // Cria um vetor perpendicular ao vetor da linha
            var lineDirection = line.Direction;
            var tolerance = 1e-9;
            // If the direction has any X or Y part, Z is crossed with it; a purely vertical line
            // uses Y instead, because Z would give a zero cross product. For example, (1,0,0)×Z
            // gives (0,-1,0), and (0,0,1)×Y gives (-1,0,0).
            var vectorPerpendicular = (Math.Abs(lineDirection.X) + Math.Abs(lineDirection.Y)) > tolerance ? XYZ.BasisZ : XYZ.BasisY;

            var lineNormal = lineDirection.CrossProduct(vectorPerpendicular).Normalize();

            // Taking a normal perpendicular to the line and passing the plane through point1 keeps
            // both endpoints on the plane, which NewModelCurve needs.
            var plane = Plane.CreateByNormalAndOrigin(lineNormal, point1);

            var modelPlane = SketchPlane.Create(document, plane);

            return document.Create.NewModelCurve(line, modelPlane);
        }
    }
}
