/*
 * Gives Revit bounding boxes a per-element cache and a set of geometric helpers. GetOrCompute
 * reads the static cache first. On a miss it measures the element in a remembered view, and some
 * independent tags go through GetViewBoundingBox, which measures a tag with its head moved to the
 * origin for the moment. SetActiveView replaces that remembered view and empties the cache, so
 * boxes measured in one view are not reused in another. The other helpers take finished boxes and
 * test overlap, containment or ray hits, move boxes between coordinate systems, or find the
 * shortest push that separates two boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resources;

namespace App.ConnectorTools
{
    internal static partial class BoundingBoxExtensions
    {
        public static class BoundingBoxCache
        {
            /// <summary>
            /// Keyed by element id and shared by every caller; entries stay until ClearCache or
            /// SetActiveView empties it.
            /// </summary>
            private static Dictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.BoundingBoxXYZ> cache = new Dictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.BoundingBoxXYZ>();
            /// <summary>
            /// The view used for every measurement. It stays null until SetActiveView runs or the
            /// first cache miss takes the element document's active view.
            /// </summary>
            private static Autodesk.Revit.DB.View activeView = null;

            public static void Store(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.BoundingBoxXYZ box)
            {
                StoreById(element.Id, box);
            }
            public static void StoreById(Autodesk.Revit.DB.ElementId elementId, Autodesk.Revit.DB.BoundingBoxXYZ box)
            {
                // Keeps the first box stored for an id, so a later Store with the same id is
                // ignored; GetOrCompute, by contrast, overwrites.
                if (!cache.ContainsKey(elementId))
                    cache.Add(elementId, box);
            }

            public static Autodesk.Revit.DB.BoundingBoxXYZ Lookup(Autodesk.Revit.DB.Element element)
            {
                return LookupById(element.Id);
            }

            public static Autodesk.Revit.DB.BoundingBoxXYZ LookupById(Autodesk.Revit.DB.ElementId elementId)
            {
                // Returns null on a miss, and GetOrCompute reads null as "not measured yet", so a
                // null box stored for an id also behaves as a miss.
                if (cache.ContainsKey(elementId))
                    return cache[elementId];
                return null;
            }

            public static Autodesk.Revit.DB.BoundingBoxXYZ GetOrCompute(Autodesk.Revit.DB.Element element)
            {
                var elementId = element.Id;

                Autodesk.Revit.DB.BoundingBoxXYZ box = LookupById(elementId);

                if (box != null)
                    return box;

                // The first miss fixes the view from this element's document. Later elements reuse
                // that view until SetActiveView changes it.
                activeView ??= element.Document.ActiveView;

                var view = activeView;
                box = element.get_BoundingBox(view);

                var independentTag = element as Autodesk.Revit.DB.IndependentTag;
                // For tags whose part type contains the table text, the tag type's box is scaled
                // by the view scale and placed at the tag head, padded one unit up and down in Z.
                // E.g. scale 100, a type Max of (0.01,0.005,0) and a head at (10,20,0) give a Max
                // of (11,20.5,1).
                if (independentTag != null && PartTypeResolver.GetPartType(independentTag).Contains(StringTable.Text105()))
                {
                    var id = element.GetTypeId();
                    if (id is not null)
                    {
                        var tagType = element.Document.GetElement(id) as Autodesk.Revit.DB.ElementType;
                        var box2 = tagType.get_BoundingBox(view);
                        if (box2 != null)
                        {
                            box2.Max *= view.Scale;
                            box2.Min *= view.Scale;
                            box2.Max += Autodesk.Revit.DB.XYZ.BasisZ + independentTag.TagHeadPosition;
                            box2.Min += -Autodesk.Revit.DB.XYZ.BasisZ + independentTag.TagHeadPosition;
                            box = box2;
                        }
                    }
                    // Whatever the type-based box held, the box kept for a tag in this branch
                    // comes from GetViewBoundingBox.
                    box = GetViewBoundingBox(element, view);
                }

                // Indexer assignment overwrites any entry, null results included; a stored null is
                // measured again on the next call because LookupById reports it as absent.
                cache[elementId] = box;
                return box;
            }

            /// <summary>
            /// Changing the view empties the cache, since each cached box was measured in the view
            /// that was current at the time.
            /// </summary>
            public static void SetActiveView(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.View view)
            {
                activeView = view;
                ClearCache();
            }

            public static void ClearCache()
            {
                cache.Clear();
            }

            public static int CachedCount => cache.Count;

        }

        /// <summary>
        /// Measures an independent tag as if its head sat at the origin, then shifts the box back
        /// by the head position; other elements get Revit's plain view box. Moving the tag changes
        /// the document, so this needs an open transaction. E.g. head (5,3,0) and a box at the
        /// origin of (-1,-0.5,0)..(1,0.5,0) give (4,2.5,0)..(6,3.5,0).
        /// </summary>
        public static Autodesk.Revit.DB.BoundingBoxXYZ GetViewBoundingBox(this Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.View view)
        {
            var independentTag = element as Autodesk.Revit.DB.IndependentTag;
            if (independentTag != null)
            {
                Autodesk.Revit.DB.XYZ point = Autodesk.Revit.DB.XYZ.Zero;
                Autodesk.Revit.DB.XYZ copy = independentTag.TagHeadPosition;
                independentTag.Location.Move(point - copy);
                var box = independentTag.get_BoundingBox(view);
                // The tag is moved back before the null check, so it ends where it started even
                // when Revit returns no box.
                independentTag.Location.Move(copy - point);
                if (box == null)
                    return null;

                box.Min += copy - point;
                box.Max += copy - point;
                return box;
            }
            return element.get_BoundingBox(view);
        }

        public static Autodesk.Revit.DB.XYZ GetCenter(this Autodesk.Revit.DB.BoundingBoxXYZ box)
        {
            return (box.Max + box.Min) / 2;
        }

        /// <summary>
        /// Expresses a box in toTransform's coordinates. The eight corners pass through the box's
        /// own Transform into model space, then through toTransform's inverse, and the result is
        /// the axis-aligned box around them. A rotated box therefore grows: a unit square turned 45
        /// degrees comes out about 1.414 wide. The new box keeps the default identity Transform.
        /// </summary>
        public static Autodesk.Revit.DB.BoundingBoxXYZ TransformBox(this Autodesk.Revit.DB.BoundingBoxXYZ box, Autodesk.Revit.DB.Transform toTransform)
        {
            var a = box.Min;
            var b = box.Max;
            var points = new Autodesk.Revit.DB.XYZ[]
            {
                // from one side
                new Autodesk.Revit.DB.XYZ(a.X, a.Y, a.Z),
                new Autodesk.Revit.DB.XYZ(b.X, a.Y, a.Z),
                new Autodesk.Revit.DB.XYZ(a.X, b.Y, a.Z),
                new Autodesk.Revit.DB.XYZ(b.X, b.Y, a.Z),
                // other side
                new Autodesk.Revit.DB.XYZ(b.X, b.Y, b.Z),
                new Autodesk.Revit.DB.XYZ(a.X, b.Y, b.Z),
                new Autodesk.Revit.DB.XYZ(b.X, a.Y, b.Z),
                new Autodesk.Revit.DB.XYZ(a.X, a.Y, b.Z),
            };

            for (int i = 0; i < points.Length; i++)
            {
                points[i] = box.Transform.OfPoint(points[i]);
                points[i] = toTransform.Inverse.OfPoint(points[i]);
            }

            return new Autodesk.Revit.DB.BoundingBoxXYZ()
            {
                Min = new Autodesk.Revit.DB.XYZ(
                    points.Min(e => e.X),
                    points.Min(e => e.Y),
                    points.Min(e => e.Z)),

                Max = new Autodesk.Revit.DB.XYZ(
                     points.Max(e => e.X),
                     points.Max(e => e.Y),
                     points.Max(e => e.Z)),
            };
        }

        /// <summary>
        /// Strict mode needs positive overlap on every axis, so boxes that only touch faces fail.
        /// E.g. X ranges 0..1 and 1..2 intersect only when strictly is false.
        /// </summary>
        public static bool Intersects(this Autodesk.Revit.DB.BoundingBoxXYZ boxA, Autodesk.Revit.DB.BoundingBoxXYZ boxB, bool strictly = true)
        {
            if(strictly)
                return boxA.Min.X < boxB.Max.X && boxA.Max.X > boxB.Min.X && boxA.Min.Y < boxB.Max.Y && boxA.Max.Y > boxB.Min.Y && boxA.Min.Z < boxB.Max.Z && boxA.Max.Z > boxB.Min.Z;
            else
                return boxA.Min.X <= boxB.Max.X && boxA.Max.X >= boxB.Min.X && boxA.Min.Y <= boxB.Max.Y && boxA.Max.Y >= boxB.Min.Y && boxA.Min.Z <= boxB.Max.Z && boxA.Max.Z >= boxB.Min.Z;
        }

        public static bool IntersectsXY(this Autodesk.Revit.DB.BoundingBoxXYZ boxA, Autodesk.Revit.DB.BoundingBoxXYZ boxB)
        {
            // Ignores Z, so boxes at different heights still intersect when their plan footprints
            // overlap.
            return boxA.Min.X < boxB.Max.X && boxA.Max.X > boxB.Min.X && boxA.Min.Y < boxB.Max.Y && boxA.Max.Y > boxB.Min.Y;
        }

        public static bool IntersectsWithMargin(this Autodesk.Revit.DB.BoundingBoxXYZ boxA, Autodesk.Revit.DB.BoundingBoxXYZ boxB, double distance)
        {
            // A positive distance demands at least that much overlap on each axis; a negative one
            // accepts gaps up to its size. E.g. X ranges 0..1 and 0.8..2 pass with 0.1 (0.9 ≥ 0.8)
            // but fail with 0.3 (0.7 < 0.8).
            return boxA.Min.X + distance <= boxB.Max.X && boxA.Max.X - distance >= boxB.Min.X && boxA.Min.Y + distance <= boxB.Max.Y && boxA.Max.Y - distance >= boxB.Min.Y && boxA.Min.Z + distance <= boxB.Max.Z && boxA.Max.Z - distance >= boxB.Min.Z;
        }

        public static bool Contains2(this Autodesk.Revit.DB.BoundingBoxXYZ boxA, Autodesk.Revit.DB.XYZ point)
        {
            // Inclusive on all six faces, so points on the boundary count as inside.
            return (point.X >= boxA.Min.X) && (point.X <= boxA.Max.X) &&
                   (point.Y >= boxA.Min.Y) && (point.Y <= boxA.Max.Y) &&
                   (point.Z >= boxA.Min.Z) && (point.Z <= boxA.Max.Z);
        }

        /// <summary>
        /// Builds each box from a min corner plus a size, and uses the default planar mode, so only
        /// X and Y moves are considered.
        /// </summary>
        public static Autodesk.Revit.DB.XYZ GetOverlapVector(Autodesk.Revit.DB.XYZ boxAmin, Autodesk.Revit.DB.XYZ boxAsize, Autodesk.Revit.DB.XYZ boxBmin, Autodesk.Revit.DB.XYZ boxBsize)
        {
            var boundingBoxXYZ = new Autodesk.Revit.DB.BoundingBoxXYZ();
            boundingBoxXYZ.Min = boxAmin;
            boundingBoxXYZ.Max = boxAmin + boxAsize;
            var boundingBoxXYZ2 = new Autodesk.Revit.DB.BoundingBoxXYZ();
            boundingBoxXYZ2.Min = boxBmin;
            boundingBoxXYZ2.Max = boxBmin + boxBsize;
            return boundingBoxXYZ.GetPenetrationVector(boundingBoxXYZ2);
        }

        /// <summary>
        /// Each entry of array2 is how far box2 must travel along the matching direction in array
        /// to clear box. The smallest entry wins, and planar mode stops after the four X and Y
        /// entries; negate the result to move box instead. E.g. box X 0..2 and box2 X 1..5 give +X
        /// times 1, which moves box2 to 2..6.
        /// </summary>
        public static Autodesk.Revit.DB.XYZ GetPenetrationVector(this Autodesk.Revit.DB.BoundingBoxXYZ box, Autodesk.Revit.DB.BoundingBoxXYZ box2, bool planar = true)
        {
            Autodesk.Revit.DB.XYZ[] array = new Autodesk.Revit.DB.XYZ[]
            {
            -Autodesk.Revit.DB.XYZ.BasisX,
            Autodesk.Revit.DB.XYZ.BasisX,
            -Autodesk.Revit.DB.XYZ.BasisY,
            Autodesk.Revit.DB.XYZ.BasisY,
            -Autodesk.Revit.DB.XYZ.BasisZ,
            Autodesk.Revit.DB.XYZ.BasisZ
            };
            Autodesk.Revit.DB.XYZ max = box.Max;
            Autodesk.Revit.DB.XYZ min = box.Min;
            Autodesk.Revit.DB.XYZ max2 = box2.Max;
            Autodesk.Revit.DB.XYZ min2 = box2.Min;
            double[] array2 = new double[]
            {
            max2.X - min.X,
            max.X - min2.X,
            max2.Y - min.Y,
            max.Y - min2.Y,
            max2.Z - min.Z,
            max.Z - min2.Z
            };
            double num = double.MaxValue;
            Autodesk.Revit.DB.XYZ result = Autodesk.Revit.DB.XYZ.Zero;
            int num2 = planar ? 4 : 6;
            for (int i = 0; i < num2; i++)
            {
                if (array2[i] < num)
                {
                    num = array2[i];
                    result = array[i];
                }
            }
            return result * num;
        }

        /// <summary>
        /// Slab test. For each axis it finds where the line crosses the two faces, orders the two
        /// parameters, and returns false once the intervals found so far stop overlapping. A zero
        /// direction component divides to an infinity, which leaves that slab unbounded when the
        /// origin lies between its faces. Negative parameters are accepted, so boxes behind the
        /// origin also count. E.g. origin (-1,0.5,0.5) with direction (1,0,0) against the unit box
        /// gives X 1..2, Y and Z unbounded, so the result is true.
        /// </summary>
        public static bool IntersectsRay(this Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXYZ, Autodesk.Revit.DB.XYZ origin, Autodesk.Revit.DB.XYZ direction)
        {
            double num = (boundingBoxXYZ.Min.X - origin.X) / direction.X;
            double num2 = (boundingBoxXYZ.Max.X - origin.X) / direction.X;
            if (num > num2)
            {
                double num3 = num;
                num = num2;
                num2 = num3;
            }

            double num4 = (boundingBoxXYZ.Min.Y - origin.Y) / direction.Y;
            double num5 = (boundingBoxXYZ.Max.Y - origin.Y) / direction.Y;
            if (num4 > num5)
            {
                /* Swap */
                double num6 = num4;
                num4 = num5;
                num5 = num6;
            }

            // Disjoint X and Y intervals mean the line passes beside the box without entering it.
            if (num > num5 || num4 > num2)
            {
                return false;
            }

            // Narrowing to the shared interval makes the Z test compare against both earlier axes
            // at once.
            if (num4 > num)
            {
                num = num4;
            }

            if (num5 < num2)
            {
                num2 = num5;
            }

            double num7 = (boundingBoxXYZ.Min.Z - origin.Z) / direction.Z;
            double num8 = (boundingBoxXYZ.Max.Z - origin.Z) / direction.Z;
            if (num7 > num8)
            {
                /* Swap */
                double num9 = num7;
                num7 = num8;
                num8 = num9;
            }

            if (num > num8 || num7 > num2)
            {
                return false;
            }

            if (num7 > num)
            {
                num = num7;
            }

            if (num8 < num2)
            {
                num2 = num8;
            }
            return true;
        }

        /// <summary>
        /// Checks that a point already on a face plane lies strictly inside that face. Axis 1 is an
        /// X face, so Y and Z are tested; axis 2 is a Y face and axis 3 a Z face. Points on an edge
        /// fail because the comparisons are strict.
        /// </summary>
        private static bool BoxIntersect(Autodesk.Revit.DB.XYZ point1, Autodesk.Revit.DB.XYZ point2, Autodesk.Revit.DB.XYZ collisionPoint, int axis)
        {
            if (axis == 1 && collisionPoint.Z > point1.Z && collisionPoint.Z < point2.Z && collisionPoint.Y > point1.Y && collisionPoint.Y < point2.Y)
            {
                return true;
            }
            if (axis == 2 && collisionPoint.Z > point1.Z && collisionPoint.Z < point2.Z && collisionPoint.X > point1.X && collisionPoint.X < point2.X)
            {
                return true;
            }
            if (axis == 3 && collisionPoint.X > point1.X && collisionPoint.X < point2.X && collisionPoint.Y > point1.Y && collisionPoint.Y < point2.Y)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds where the segment from point1 to point2 meets the box. It first rejects segments
        /// lying wholly beyond one face on any axis, then returns point1 itself when it is strictly
        /// inside.
        /// </summary>
        private static bool GetBoxIntersection(Autodesk.Revit.DB.XYZ boxMinPoint, Autodesk.Revit.DB.XYZ boxMaxPoint, Autodesk.Revit.DB.XYZ point1, Autodesk.Revit.DB.XYZ point2, out Autodesk.Revit.DB.XYZ result)
        {
            result = Autodesk.Revit.DB.XYZ.Zero;
            if (point2.X < boxMinPoint.X && point1.X < boxMinPoint.X)
            {
                return false;
            }
            if (point2.X > boxMaxPoint.X && point1.X > boxMaxPoint.X)
            {
                return false;
            }
            if (point2.Y < boxMinPoint.Y && point1.Y < boxMinPoint.Y)
            {
                return false;
            }
            if (point2.Y > boxMaxPoint.Y && point1.Y > boxMaxPoint.Y)
            {
                return false;
            }

            if (point2.Z < boxMinPoint.Z && point1.Z < boxMinPoint.Z)
            {
                return false;
            }
            if (point2.Z > boxMaxPoint.Z && point1.Z > boxMaxPoint.Z)
            {
                return false;
            }

            if (point1.X > boxMinPoint.X && point1.X < boxMaxPoint.X && point1.Y > boxMinPoint.Y && point1.Y < boxMaxPoint.Y && point1.Z > boxMinPoint.Z && point1.Z < boxMaxPoint.Z)
            {
                result = point1;
                return true;
            }

            // Otherwise it tries the six face planes, min faces first, through the overload that
            // takes both endpoints' signed offsets from that plane. The first point that
            // BoxIntersect places inside its face wins and stays in result.
            if ((GetBoxIntersection(point1.X - boxMinPoint.X, point2.X - boxMinPoint.X, point1, point2, out result) && BoxIntersect(boxMinPoint, boxMaxPoint, result, 1)) || (GetBoxIntersection(point1.Y - boxMinPoint.Y, point2.Y - boxMinPoint.Y, point1, point2, out result) && BoxIntersect(boxMinPoint, boxMaxPoint, result, 2)) || (GetBoxIntersection(point1.Z - boxMinPoint.Z, point2.Z - boxMinPoint.Z, point1, point2, out result) && BoxIntersect(boxMinPoint, boxMaxPoint, result, 3)) || (GetBoxIntersection(point1.X - boxMaxPoint.X, point2.X - boxMaxPoint.X, point1, point2, out result) && BoxIntersect(boxMinPoint, boxMaxPoint, result, 1)) || (GetBoxIntersection(point1.Y - boxMaxPoint.Y, point2.Y - boxMaxPoint.Y, point1, point2, out result) && BoxIntersect(boxMinPoint, boxMaxPoint, result, 2)) || (GetBoxIntersection(point1.Z - boxMaxPoint.Z, point2.Z - boxMaxPoint.Z, point1, point2, out result) && BoxIntersect(boxMinPoint, boxMaxPoint, result, 3)))
            {
                return true;
            }
            return false;
        }
    }
}
