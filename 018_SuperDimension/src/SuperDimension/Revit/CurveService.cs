/*
 * Creates model lines on a sketch plane chosen so that it contains the line.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.SuperDimension.Services
{
    /// <summary>
    /// CurveService
    /// </summary>
    public class CurveService
    {
        /// <summary>
        /// Threshold below which a direction's horizontal part counts as zero.
        /// </summary>
        public const double tolerance = 1e-9;
        /// <summary>
        /// NewModelLine
        /// </summary>
        public ModelCurve NewModelLine(Document document, XYZ point1, XYZ point2)
        {
            Line line = Line.CreateBound(point1, point2);
            XYZ dir = line.Direction;
            // BasisZ is crossed with the direction unless the line is vertical, where that cross
            // product would vanish. For example, direction (1,0,0) gives normal (0,-1,0), while
            // vertical (0,0,1) uses BasisY and gives (-1,0,0).
            XYZ pickedDir = (Math.Abs(dir.X) + Math.Abs(dir.Y)) > tolerance
              ? XYZ.BasisZ : XYZ.BasisY;

            Plane plane = Plane.CreateByNormalAndOrigin(
              dir.CrossProduct(pickedDir).Normalize(), point1);

            SketchPlane sketch = SketchPlane.Create(document, plane);

            return document.Create.NewModelCurve(line, sketch) as ModelCurve;
        }

        /// <summary>
        /// NewModelLine
        /// </summary>
        public ModelCurve NewModelLine(Document document, XYZ origin, XYZ direction, double length)
        {
            // The line is centred on origin and spans twice the length: length 5 with a unit
            // direction gives a line of 10 from origin+5·direction to origin−5·direction.
            XYZ point1 = origin + direction * length;
            XYZ point2 = origin - direction * length;

            return NewModelLine(document, point1, point2);
        }
    }
}
