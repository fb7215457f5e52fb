/*
 * Examines how a Revit element is placed and oriented, and prints what it finds to the console.
 * RotateElement reads a point location's rotation. For a family instance, it then compares the
 * instance transform's basis vectors with the world axes in several ways, including levelling its
 * Z axis onto world Z and measuring the X axis in that plane. The private helpers turn a transform
 * or a vector into per-axis angles and convert radians to degrees for the printed output.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Extensions;

internal static class UtilElementTransform
{
    public static void RotateElement(this Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Element element)
    {
        var pointRotation = new XYZ();
        double rotationAngle = .5;

        if (element.Location is LocationPoint locationPoint)
        {
            pointRotation = locationPoint.Point;
            // The remainder keeps the angle inside (-2π, 2π). A stored rotation of 7.0 rad leaves
            // 7.0 − 6.283 ≈ 0.717 rad, printed as about 41.1°.
            rotationAngle = locationPoint.Rotation % (2 * Math.PI);
            Console.WriteLine($"rotation {rotationAngle.AngleToDeg()}");
        }

        if (element.Location is LocationCurve locationCurve)
        {
            var point = locationCurve.Curve.GetEndPoint(0);
        }

        if (element is FamilyInstance familyInstance)
        {
            var transform = familyInstance.GetTransform();
            var hand = familyInstance.HandOrientation;
            var facing = familyInstance.FacingOrientation;
            var point = transform.Origin;

            Console.WriteLine($"transform {transform.BasisX}");
            Console.WriteLine($"transform {transform.BasisY}");
            Console.WriteLine($"transform {transform.BasisZ}");


            Console.WriteLine($"angle {transform.BasisAngle()}");
            Console.WriteLine($"angle2 {transform.Inverse.OfVector(transform.BasisAngle())}");

            // The cross product with -Z gives an axis perpendicular to both the instance's Z axis
            // and world Z. For BasisZ = (1,0,0) it is (0,1,0), and the angle is π/2.
            var cross = transform.BasisZ.CrossProduct(-XYZ.BasisZ);
            var angle = transform.BasisZ.AngleTo(XYZ.BasisZ);

            // When BasisZ is parallel to world Z, pointing up or down, the cross product has zero
            // length and there is no rotation axis, so this whole comparison is skipped.
            if (cross.IsZeroLength() == false)
            {
                // Rotating by that angle about that axis turns BasisZ onto -Z. In the (1,0,0)
                // example, a quarter turn about +Y sends (1,0,0) to (0,0,-1), so the inverse sends
                // BasisZ onto +Z.
                var transformT = Transform.CreateRotationAtPoint(cross, angle, XYZ.Zero);

                Console.WriteLine($"transformT {transformT.BasisX}");
                Console.WriteLine($"transformT {transformT.BasisY}");
                Console.WriteLine($"transformT {transformT.BasisZ}");

                Console.WriteLine($"transform {transform.BasisX}");
                Console.WriteLine($"transform {transform.BasisY}");
                Console.WriteLine($"transform {transform.BasisZ}");


                Console.WriteLine($"transformT Angle {transformT.BasisX.AngleTo(transform.BasisY).AngleToDeg()}");
                Console.WriteLine($"transformT Angle2 {transformT.BasisX.AngleTo(transform.BasisX).AngleToDeg()}");
                Console.WriteLine($"transformT Angle2 {transformT.BasisY.AngleTo(transform.BasisY).AngleToDeg()}");

                Console.WriteLine($"Inverse X {transformT.Inverse.OfVector(transform.BasisX)}");
                Console.WriteLine($"Inverse Y {transformT.Inverse.OfVector(transform.BasisY)}");
                Console.WriteLine($"Inverse Z {transformT.Inverse.OfVector(transform.BasisZ)}");

                // Mapping the basis through the inverse rotation lays the instance's X and Y axes
                // into the world XY plane, where Atan2 can read their heading.
                var inverseX = transformT.Inverse.OfVector(transform.BasisX);
                var inverseY = transformT.Inverse.OfVector(transform.BasisY);
                // Atan2(y, x) gives a signed heading in (-π, π]. An inverseX of (0,1,0) prints 90,
                // and (0,-1,0) prints -90.
                Console.WriteLine($"AngleTo X {Math.Atan2(inverseX.Y, inverseX.X).AngleToDeg()}");
                Console.WriteLine($"AngleTo Y {Math.Atan2(inverseY.Y, inverseY.X).AngleToDeg()}");

            }

            Console.WriteLine($"Inverse X {transform.Inverse.OfVector(transform.BasisX)}");
            Console.WriteLine($"Inverse Y {transform.Inverse.OfVector(transform.BasisY)}");
            Console.WriteLine($"Inverse Z {transform.Inverse.OfVector(transform.BasisZ)}");

            Console.WriteLine($"X {XYZ.BasisX.AngleTo(transform.BasisX).AngleToDeg()}");
            Console.WriteLine($"Y {XYZ.BasisY.AngleTo(transform.BasisY).AngleToDeg()}");
            Console.WriteLine($"Z {XYZ.BasisZ.AngleTo(transform.BasisZ).AngleToDeg()}");

            
            var sizeVector = new XYZ(1, 1, 0);

            Console.WriteLine($"CrossProduct {XYZ.BasisZ.CrossProduct(transform.BasisZ)}");
            Console.WriteLine($"angleee {transform.BasisZ.BasisAngle()}");

            Console.WriteLine($"BasisZ T {transform.BasisZ}");
            Console.WriteLine($"BasisZ B {XYZ.BasisZ}");
            Console.WriteLine($"BasisZ V {transform.Inverse.OfVector(XYZ.BasisZ)}");

            Console.WriteLine($"BasisY T {transform.BasisY}");
            Console.WriteLine($"BasisX T {transform.BasisX}");

            Console.WriteLine($"BasisX B {XYZ.BasisX}");
            Console.WriteLine($"BasisX V {transform.Inverse.OfVector(XYZ.BasisX)}");

            Console.WriteLine($"Inverse X {transform.Inverse.OfVector(transform.BasisX)}");
            Console.WriteLine($"Inverse Y {transform.Inverse.OfVector(transform.BasisY)}");
            Console.WriteLine($"Inverse Z {transform.Inverse.OfVector(transform.BasisZ)}");

            Console.WriteLine($"Rotation {transform.Rotation()}");
            Console.WriteLine($"BasisAngle {transform.BasisAngle()}");

            // AngleOnPlaneTo measures counterclockwise about the given normal and spans [0, 2π).
            // AngleTo only spans [0, π] and loses the turning direction.
            Console.WriteLine($"Az-- {XYZ.BasisX.AngleOnPlaneTo(transform.BasisX, transform.BasisZ).AngleToDeg()}");
            Console.WriteLine($"Az-2 {XYZ.BasisY.AngleOnPlaneTo(transform.BasisY, transform.BasisZ).AngleToDeg()}");
            Console.WriteLine($"zzz {XYZ.BasisZ.AngleOnPlaneTo(transform.BasisX, transform.BasisY).AngleToDeg()}");

            var xxx = familyInstance.HandOrientation.AngleOnPlaneTo(transform.BasisX, transform.BasisZ);

            Line.CreateUnbound(point, transform.BasisZ);
        }
    }

    private static double Rotation(this Transform transform)
    {
        return transform.OfVector(XYZ.BasisX).AngleTo(transform.BasisX);
    }

    /// <summary>
    /// The result packs three angles into an XYZ, not a point. The identity gives (0,0,0). A
    /// quarter turn about Z, with BasisX = (0,1,0) and BasisY = (-1,0,0), gives (π/2, π/2, 0).
    /// </summary>
    private static XYZ BasisAngle(this Transform transform)
    {
        var x = XYZ.BasisX.AngleTo(transform.BasisX);
        var y = XYZ.BasisY.AngleTo(transform.BasisY);
        var z = XYZ.BasisZ.AngleTo(transform.BasisZ);
        return new XYZ(x, y, z);
    }

    /// <summary>
    /// Returns the vector's angles to each world axis. Length does not matter, so (1,1,0) and
    /// (2,2,0) both give (π/4, π/4, π/2).
    /// </summary>
    private static XYZ BasisAngle(this XYZ transform)
    {
        var x = XYZ.BasisX.AngleTo(transform);
        var y = XYZ.BasisY.AngleTo(transform);
        var z = XYZ.BasisZ.AngleTo(transform);
        return new XYZ(x, y, z);
    }

    /// <summary>
    /// Plain radians-to-degrees scaling with no wrapping: π/2 gives 90 and -π gives -180.
    /// </summary>
    private static double AngleToDeg(this double angle)
        => angle * 180 / Math.PI;
}
