/*
 * Writes an element's placement to the console as lines prefixed "[INFO]": the rotation of a
 * point-located element in degrees and, for family instances, the transform's basis vectors, their
 * angles against the global axes, and in-plane headings after the instance's Z axis is turned
 * upright. PrintPlacement drives all output; the private helpers compute per-axis angles in
 * radians, and ToDegrees converts them for printing.
 */
using Autodesk.Revit.DB;
using System;

namespace App.ConnectorTools
{
    internal static class PlacementExtensions
    {
        /// <summary>
        /// Prints the placement and orientation of an element to the console.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="element">The element.</param>
        public static void PrintPlacement(this Document document, Element element)
        {
            new XYZ();
            double rotation = 0.5;
            LocationPoint locationPoint = element.Location as LocationPoint;
            if (locationPoint != null)
            {
                _ = locationPoint.Point;
                // C# % keeps the sign of the dividend, so a rotation of 7.0 rad prints about 41.07
                // degrees (0.7168 rad) and -7.0 rad prints about -41.07 degrees.
                rotation = locationPoint.Rotation % 6.283185307179586;
                Console.WriteLine($"{"[INFO]"} Rotation: {ToDegrees(rotation)}");
            }

            LocationCurve locationCurve = element.Location as LocationCurve;
            if (locationCurve != null)
            {
                _ = locationCurve.Curve.GetEndPoint(0);
            }

            FamilyInstance famInstance = element as FamilyInstance;
            if (famInstance != null)
            {
                Transform transform = famInstance.GetTransform();
                _ = famInstance.HandOrientation;
                _ = famInstance.FacingOrientation;
                XYZ origin = transform.Origin;
                Console.WriteLine($"{"[INFO]"} {transform.BasisX}");
                Console.WriteLine($"{"[INFO]"} {transform.BasisY}");
                Console.WriteLine($"{"[INFO]"} {transform.BasisZ}");
                // The receiver is a Transform, so this calls the Transform overload of Angles,
                // giving each basis vector's angle to its matching global axis.
                Console.WriteLine($"{"[INFO]"} {transform.Angles()}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(transform.Angles())}");
                // BasisZ × (-Z) equals Z × BasisZ, so rotating about this axis by the angle
                // between them carries global Z onto the instance's BasisZ.
                XYZ axis = transform.BasisZ.CrossProduct(-XYZ.BasisZ);
                // When BasisZ is parallel or antiparallel to global Z the cross product is zero
                // and no single rotation axis exists, so the alignment block is skipped.
                if (!axis.IsZeroLength())
                {
                    double angle = transform.BasisZ.AngleTo(XYZ.BasisZ);
                    // alignTransform maps global Z to the instance's Z; its inverse therefore
                    // brings the instance's basis back to a frame whose Z points up.
                    Transform alignTransform = Transform.CreateRotationAtPoint(axis, angle, XYZ.Zero);
                    Console.WriteLine($"{"[INFO]"} NewTransform BasisX {alignTransform.BasisX}");
                    Console.WriteLine($"{"[INFO]"} NewTransform BasisY {alignTransform.BasisY}");
                    Console.WriteLine($"{"[INFO]"} NewTransform BasisZ {alignTransform.BasisZ}");
                    Console.WriteLine($"{"[INFO]"} Transform BasisX {transform.BasisX}");
                    Console.WriteLine($"{"[INFO]"} Transform BasisY {transform.BasisY}");
                    Console.WriteLine($"{"[INFO]"} Transform BasisZ {transform.BasisZ}");
                    Console.WriteLine($"{"[INFO]"} {ToDegrees(alignTransform.BasisX.AngleTo(transform.BasisY))}");
                    Console.WriteLine($"{"[INFO]"} {ToDegrees(alignTransform.BasisX.AngleTo(transform.BasisX))}");
                    Console.WriteLine($"{"[INFO]"} {ToDegrees(alignTransform.BasisY.AngleTo(transform.BasisY))}");
                    Console.WriteLine($"{"[INFO]"} {alignTransform.Inverse.OfVector(transform.BasisX)}");
                    Console.WriteLine($"{"[INFO]"} {alignTransform.Inverse.OfVector(transform.BasisY)}");
                    Console.WriteLine($"{"[INFO]"} {alignTransform.Inverse.OfVector(transform.BasisZ)}");
                    // After the inverse alignment, BasisX lies in the global XY plane, so its X
                    // and Y components give a heading.
                    XYZ localBasisX = alignTransform.Inverse.OfVector(transform.BasisX);
                    XYZ localBasisY = alignTransform.Inverse.OfVector(transform.BasisY);
                    // Atan2 gives a signed heading in (-180, 180] degrees; for example, a local
                    // BasisX of (0, 1, 0) prints 90.
                    Console.WriteLine($"{"[INFO]"} {ToDegrees(Math.Atan2(localBasisX.Y, localBasisX.X))}");
                    Console.WriteLine($"{"[INFO]"} {ToDegrees(Math.Atan2(localBasisY.Y, localBasisY.X))}");
                }
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(transform.BasisX)}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(transform.BasisY)}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(transform.BasisZ)}");
                Console.WriteLine($"{"[INFO]"} {ToDegrees(XYZ.BasisX.AngleTo(transform.BasisX))}");
                Console.WriteLine($"{"[INFO]"} {ToDegrees(XYZ.BasisY.AngleTo(transform.BasisY))}");
                Console.WriteLine($"{"[INFO]"} {ToDegrees(XYZ.BasisZ.AngleTo(transform.BasisZ))}");
                new XYZ(1.0, 1.0, 0.0);
                Console.WriteLine($"{"[INFO]"} {XYZ.BasisZ.CrossProduct(transform.BasisZ)}");
                // BasisZ is an XYZ, so this resolves to the vector overload and prints the angles
                // between that single vector and each global axis.
                Console.WriteLine($"{"[INFO]"} {Angles(transform.BasisZ)}");
                Console.WriteLine($"{"[INFO]"} {transform.BasisZ}");
                Console.WriteLine($"{"[INFO]"} {XYZ.BasisZ}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(XYZ.BasisZ)}");
                Console.WriteLine($"{"[INFO]"} {transform.BasisY}");
                Console.WriteLine($"{"[INFO]"} {transform.BasisX}");
                Console.WriteLine($"{"[INFO]"} {XYZ.BasisX}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(XYZ.BasisX)}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(transform.BasisX)}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(transform.BasisY)}");
                Console.WriteLine($"{"[INFO]"} {transform.Inverse.OfVector(transform.BasisZ)}");
                Console.WriteLine($"{"[INFO]"} {AngleOfBasisX(transform)}");
                Console.WriteLine($"{"[INFO]"} {transform.Angles()}");
                // AngleOnPlaneTo measures the angle about the given normal, in the range 0 to 2π,
                // so it distinguishes turns that AngleTo reports with the same unsigned value.
                Console.WriteLine($"{"[INFO]"} {ToDegrees(XYZ.BasisX.AngleOnPlaneTo(transform.BasisX, transform.BasisZ))}");
                Console.WriteLine($"{"[INFO]"} {ToDegrees(XYZ.BasisY.AngleOnPlaneTo(transform.BasisY, transform.BasisZ))}");
                Console.WriteLine($"{"[INFO]"} {ToDegrees(XYZ.BasisZ.AngleOnPlaneTo(transform.BasisX, transform.BasisY))}");
                famInstance.HandOrientation.AngleOnPlaneTo(transform.BasisX, transform.BasisZ);
                Line.CreateUnbound(origin, transform.BasisZ);
            }
        }

        /// <summary>
        /// OfVector applies only the rotational part of the transform, so this is the angle between
        /// the image of global X and the transform's own BasisX, in radians.
        /// </summary>
        private static double AngleOfBasisX(this Transform transform)
        {
            return transform.OfVector(XYZ.BasisX).AngleTo(transform.BasisX);
        }

        /// <summary>
        /// Each component is an unsigned angle from 0 to π; an identity transform gives (0, 0, 0).
        /// </summary>
        private static XYZ Angles(this Transform transform)
        {
            double a = XYZ.BasisX.AngleTo(transform.BasisX);
            double b = XYZ.BasisY.AngleTo(transform.BasisY);
            double c = XYZ.BasisZ.AngleTo(transform.BasisZ);
            return new XYZ(a, b, c);
        }

        /// <summary>
        /// For the vector (0, 0, 1) this returns (π/2, π/2, 0), since the vector is perpendicular
        /// to X and Y and aligned with Z.
        /// </summary>
        private static XYZ Angles(this XYZ vector)
        {
            double a = XYZ.BasisX.AngleTo(vector);
            double b = XYZ.BasisY.AngleTo(vector);
            double c = XYZ.BasisZ.AngleTo(vector);
            return new XYZ(a, b, c);
        }

        /// <summary>
        /// Converts radians to degrees without normalising, so π/2 gives 90 and negative inputs
        /// stay negative.
        /// </summary>
        private static double ToDegrees(this double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
