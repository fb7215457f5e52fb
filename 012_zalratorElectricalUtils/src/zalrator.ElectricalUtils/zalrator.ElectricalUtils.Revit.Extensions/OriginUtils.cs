/*
 * Computes centre points from bounding boxes, and each centre's distance from the origin. A family
 * instance's centre is the midpoint of its model bounding box. A system's centre is the midpoint
 * of an outline grown to cover the boxes of all its member elements. Both fall back to XYZ.Zero,
 * which gives a length of 0, when no box exists or an exception occurs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Linq;

namespace zalrator.ElectricalUtils.Extensions
{
    public static class OriginUtils
    {
        public static double GetLength(this FamilyInstance familyInstance)
        {
            return GetCenter(familyInstance).GetLength();
        }
        public static double GetLength(ElectricalSystem electricalSystem)
        {
            return GetCenter(electricalSystem).GetLength();
        }

        public static XYZ GetCenter(FamilyInstance familyInstance)
        {
            try
            {
                var bb = familyInstance.get_BoundingBox(null);
                if (bb != null)
                    return (bb.Min + bb.Max) / 2;
            }
            catch { }
            return XYZ.Zero;
        }

        public static XYZ GetCenter(ElectricalSystem electricalSystem)
        {
            try
            {
                // Example: boxes (0,0,0)-(2,2,2) and (4,0,0)-(6,2,2) merge into (0,0,0)-(6,2,2),
                // with centre (3,1,1). Elements with no box are dropped. If no boxes remain,
                // Aggregate throws and the catch returns zero.
                var bb = electricalSystem.Elements.OfType<Element>().Select(e => e.get_BoundingBox(null))
                    .OfType<BoundingBoxXYZ>().Select(e => new Outline(e.Min, e.Max))
                    .Aggregate((x, y) => { x.AddPoint(y.MinimumPoint); x.AddPoint(y.MaximumPoint); return x; });
                return (bb.MinimumPoint + bb.MaximumPoint) / 2;
            }
            catch { }
            return XYZ.Zero;
        }
    }
}
