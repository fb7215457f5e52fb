/*
 * Tests whether a line or segment crosses an axis-aligned box using the slab method. For each axis
 * it finds the line parameters where the line meets the box's two bounding planes, then keeps the
 * overlap of those ranges. IsIntersectLine checks all three axes for an unbounded line.
 * Intersection checks only X and Y for the segment from p1 to p2.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Services
{
    public class CollisionService
    {
        /// <summary>
        /// dir need not be unit length, since only the order of the t values matters, and negative
        /// t means points behind orig still count.
        /// </summary>
        public bool IsIntersectLine(BoundingBoxXYZ box, XYZ orig, XYZ dir)
        {
            double t1 = (box.Min.X - orig.X) / dir.X;
            double t2 = (box.Max.X - orig.X) / dir.X;

            // Swapping makes t1 the entry and t2 the exit whatever the sign of dir.X.
            if (t1 > t2) (t1, t2) = (t2, t1);

            double t3 = (box.Min.Y - orig.Y) / dir.Y;
            double t4 = (box.Max.Y - orig.Y) / dir.Y;

            if (t3 > t4) (t3, t4) = (t4, t3);

            // Disjoint X and Y ranges mean the line misses the box.
            if ((t1 > t4) || (t3 > t2))
                return false;

            if (t3 > t1) t1 = t3;
            if (t4 < t2) t2 = t4;

            double t5 = (box.Min.Z - orig.Z) / dir.Z;
            double t6 = (box.Max.Z - orig.Z) / dir.Z;

            if (t5 > t6) (t5, t6) = (t6, t5);

            if ((t1 > t6) || (t5 > t2))
                return false;

            if (t5 > t1) t1 = t5;
            if (t6 < t2) t2 = t6;

            return true;
        }

        public bool Intersection(BoundingBoxXYZ b, XYZ p1, XYZ p2)
        {
            // Normalizing makes t a distance along the segment, which can then be compared with
            // DistanceTo.
            XYZ dir = (p2 - p1).Normalize();

            double t1 = (b.Min.X - p1.X) / dir.X;
            double t2 = (b.Max.X - p1.X) / dir.X;
            double tmin = Math.Min(t1, t2);
            double tmax = Math.Max(t1, t2);

            double t3 = (b.Min.Y - p1.Y) / dir.Y;
            double t4 = (b.Max.Y - p1.Y) / dir.Y;
            tmin = Math.Max(tmin, Math.Min(t3, t4));
            tmax = Math.Min(tmax, Math.Max(t3, t4));

            // The overlap must exist, must not lie wholly behind p1, and must start within the
            // segment length. Example: p1 (0,0,0), p2 (10,10,0), box 2..4 in X and Y gives tmin
            // 2.83 and tmax 5.66, both within the length of 14.14, so the result is true.
            return tmax >= tmin && tmax >= 0 && tmin <= p1.DistanceTo(p2);
        }
    }
}
