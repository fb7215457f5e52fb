/*
 * Tests straight lines against axis-aligned boxes with the slab method. For each axis it computes
 * the parameter range where the line lies between the two box planes, then intersects those
 * ranges.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    public class CollisionService
    {
        /// <summary>
        /// Treats the line as infinite in both directions, since t is never clamped; the narrowed
        /// tmin and tmax after the Z test do not affect the result.
        /// </summary>
        public bool IsIntersectLine(BoundingBoxXYZ box, XYZ orig, XYZ dir)
        {
            // A zero direction component gives infinite t values when the origin is off the box
            // planes, so that slab accepts every t or none, depending on whether the origin lies
            // between them.
            double tmin = (box.Min.X - orig.X) / dir.X;
            double tmax = (box.Max.X - orig.X) / dir.X;

            if (tmin > tmax) 
            { 
                var temp = tmin; 
                tmin = tmax; 
                tmax = temp; 
            }

            double tymin = (box.Min.Y - orig.Y) / dir.Y;
            double tymax = (box.Max.Y - orig.Y) / dir.Y;

            if (tymin > tymax) 
            { 
                var temp = tymin;
                tymin = tymax; 
                tymax = temp; 
            }

            if ((tmin > tymax) || (tymin > tmax))
            {
                return false;
            }

            if (tymin > tmin)
                tmin = tymin;

            if (tymax < tmax)
                tmax = tymax;

            double tzmin = (box.Min.Z - orig.Z) / dir.Z;
            double tzmax = (box.Max.Z - orig.Z) / dir.Z;

            if (tzmin > tzmax) 
            { 
                var temp = tzmin;
                tzmin = tzmax;
                tzmax = temp; 
            }

            if ((tmin > tzmax) || (tzmin > tmax))
            {
                return false;
            }

            if (tzmin > tmin)
                tmin = tzmin;

            if (tzmax < tmax)
                tmax = tzmax;

            return true;
        }

        /// <summary>
        /// Tests the segment p1–p2 in X and Y only and ignores Z. Normalising makes t a distance,
        /// so the range is clamped to 0 through the segment length. Example: box 0..1 in X and Y,
        /// p1 (−1, 0.5), p2 (2, 0.5): X gives 1..2, Y gives −∞..∞, and clamping within length 3
        /// leaves 1..2, so the result is true.
        /// </summary>
        public bool Intersection(BoundingBoxXYZ b, XYZ p1, XYZ p2)
        {
            var dir = (p2 - p1).Normalize();

            var tx1 = (b.Min.X - p1.X) / dir.X;
            var tx2 = (b.Max.X - p1.X) / dir.X;

            var tmin = System.Math.Min(tx1, tx2);
            var tmax = System.Math.Max(tx1, tx2);

            var ty1 = (b.Min.Y - p1.Y) / dir.Y;
            var ty2 = (b.Max.Y - p1.Y) / dir.Y;

            tmin = System.Math.Max(tmin, System.Math.Min(ty1, ty2));
            tmax = System.Math.Min(tmax, System.Math.Max(ty1, ty2));

            tmin = System.Math.Max(tmin, 0.0);
            tmax = System.Math.Min(tmax, p1.DistanceTo(p2));

            return tmax >= tmin;
        }
    }
}
