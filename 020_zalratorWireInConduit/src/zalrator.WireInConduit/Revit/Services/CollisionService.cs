/*
 * Tests whether a straight path meets an axis-aligned bounding box with the slab method. For each
 * axis it computes the parameters where the path crosses the box's two planes, orders them and
 * narrows a shared interval; an empty interval means no hit. IsIntersectLine tests an unbounded
 * line on all three axes. Intersection limits the test to the segment between two points and
 * checks only X and Y. Neither applies the box's Transform, so Min and Max are used as given.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class CollisionService
    {
        public bool IsIntersectLine(BoundingBoxXYZ box, XYZ orig, XYZ dir)
        {
            // A zero direction component gives ±infinity here, so along an axis the line does not
            // move on, either every parameter is accepted or none is.
            double tx1 = (box.Min.X - orig.X) / dir.X;
            double tx2 = (box.Max.X - orig.X) / dir.X;
            
            // Swapping makes tx1 the entry and tx2 the exit, even when the direction is negative.
            if (tx1 > tx2)
            {
                double rap = tx1;
                tx1 = tx2;
                tx2 = rap;
            }
            double ty1 = (box.Min.Y - orig.Y) / dir.Y;
            double ty2 = (box.Max.Y - orig.Y) / dir.Y;
            if (ty1 > ty2)
            {
                double rap = ty1;
                ty1 = ty2;
                ty2 = rap;
            }

            // Disjoint intervals on X and Y mean the line misses the box. Example: origin (0,0,0),
            // direction (1,1,1), box (2,0,0)–(3,1,1): X gives [2,3] and Y gives [0,1], so the
            // result is false.
            if ((tx1 > ty2) || (ty1 > tx2))
            {
                return false;
            }

            // The interval is narrowed to the X–Y overlap before it is compared with Z.
            if (ty1 > tx1)
            {
                tx1 = ty1;
            }

            if (ty2 < tx2)
            {
                tx2 = ty2;
            }
            double tz1 = (box.Min.Z - orig.Z) / dir.Z;
            double tz2 = (box.Max.Z - orig.Z) / dir.Z;

            if (tz1 > tz2)
            {
                double rap = tz1;
                tz1 = tz2;
                tz2 = rap;
            }
            if ((tx1 > tz2) || (tz1 > tx2))
            {
                return false;
            }

            if (tz1 > tx1)
            {
                tx1 = tz1;
            }

            if (tz2 < tx2)
            {
                tx2 = tz2;
            }
            return true;
        }

        public bool Intersection(BoundingBoxXYZ b, XYZ p1, XYZ p2)
        {
            // Normalizing makes t a distance along the segment, so tmin can be compared directly
            // with the segment length.
            var d = (p2 - p1).Normalize();

            double t1 = (b.Min.X - p1.X) / d.X;
            double t2 = (b.Max.X - p1.X) / d.X;
            double t3 = (b.Min.Y - p1.Y) / d.Y;
            double t4 = (b.Max.Y - p1.Y) / d.Y;

            var tmin = Math.Min(t1, t2);
            var tmax = Math.Max(t1, t2);

            tmin = Math.Max(tmin, Math.Min(t3, t4));
            tmax = Math.Min(tmax, Math.Max(t3, t4));

            // The intervals must overlap, end no earlier than p1 and start no later than p2.
            // Example: p1 (0,0), p2 (10,0), box X 4..6, Y -1..1: X gives [4,6], Y gives (-∞,∞), so
            // the result is true.
            return tmax >= tmin && tmax >= 0 && tmin <= p1.DistanceTo(p2);
        }

        public CollisionService()
        {

        }
    }
}
