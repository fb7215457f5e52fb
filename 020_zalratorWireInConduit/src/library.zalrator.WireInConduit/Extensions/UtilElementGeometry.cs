/*
 * Pulls solids, lines and points out of a Revit element's geometry. GetGeometryElement reads
 * geometry for the document's active view. GetSolids and GetLines then walk that result and
 * recurse through any nested GeometryInstance, collecting placed objects at every depth. The
 * GetGeometry* methods instead read geometry with default options through GetGeometryInstance and
 * look only at the first instance, returning null when the element has none.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions;

/// <summary>
/// Element geometry extensions.
/// </summary>
internal static class UtilElementGeometry
{
    public static GeometryElement GetGeometryElement(this Element element)
    {
        var doc = element.Document;
        // Setting View makes this the geometry shown in the active view, so that view's detail
        // level and visibility decide which objects come back.
        var geo_opt = new Options();
        geo_opt.View = doc.ActiveView;
        return element.get_Geometry(geo_opt);
    }

    public static List<Solid> GetSolids(this GeometryElement geometryElement)
    {
        var solids = new List<Solid>();
        foreach (GeometryObject geom in geometryElement)
        {
            // Solids with zero volume are dropped, so callers only get solids that enclose space.
            if (geom is Solid solid && solid.Volume > 0)
                solids.Add(solid);

            if (geom is GeometryInstance geometryInstance)
            {
                // GetInstanceGeometry returns the instance's geometry already moved into model
                // coordinates, so the recursion yields solids placed where the element stands.
                // Nesting depth is not limited.
                var instance = geometryInstance.GetInstanceGeometry();
                if(instance is not null)
                    solids.AddRange(instance.GetSolids());
            }
        }
        return solids;
    }

    public static List<Line> GetLines(this GeometryElement geometryElement)
    {
        var lines = new List<Line>();
        foreach (GeometryObject geom in geometryElement)
        {
            // Only Line objects of nonzero length are kept. Arcs and other curve types are
            // skipped, both here and in the nested walk.
            if (geom is Line line && line.ApproximateLength > 0)
                lines.Add(line);

            if (geom is GeometryInstance geometryInstance)
            {
                var instance = geometryInstance.GetInstanceGeometry();
                if (instance is not null)
                    lines.AddRange(instance.GetLines());
            }
        }
        return lines;
    }

    private static void GetAndTransformSolidInfo(Element element, Options geoOptions)
    {
        var geomElement = element.get_Geometry(geoOptions);
        foreach (var geomObj in geomElement)
        {
            if (geomObj is GeometryInstance geomInst)
            {
                foreach (var geom_ in geomInst.SymbolGeometry)
                {
                    if (geom_ is not Solid geom) continue;
                    if (null == geom || 0 == geom.Faces.Size || 0 == geom.Edges.Size) continue;

                    var trf = geomInst.Transform;

                    foreach (var face in geom.Faces)
                    {
                        var triangle = (face as Face).Triangulate();
                        foreach (var xyz in triangle.Vertices)
                        {
                            trf.OfPoint(xyz);
                        }
                    }

                    foreach (var edge in geom.Edges)
                    {
                        var points = (edge as Edge).Tessellate();
                        foreach (var xyz in points)
                        {
                            trf.OfPoint(xyz);
                        }
                    }
                }
            }
        }
    }

    public static List<Solid> GetGeometrySolids(this Element element)
    {
        // The loop returns on its first pass, so only the first GeometryInstance is read. Unlike
        // GetSolids, zero-volume solids are kept and nested instances are not searched. Null comes
        // back when no instance exists.
        foreach (var geo_inst in GetGeometryInstance(element))
        {
            return geo_inst.GetInstanceGeometry()
                .Where(g => g is Solid)
                .Cast<Solid>()
                .ToList();
        }
        return null;
    }

    public static List<Line> GetGeometryLines(this Element element)
    {
        foreach (var geo_inst in GetGeometryInstance(element))
        {
            return geo_inst.GetInstanceGeometry()
                .Where(g => g is Line)
                .Cast<Line>()
                .ToList();
        }
        return null;
    }

    public static List<XYZ> GetGeometryXYZPoints(this Element element)
    {
        var points = GetGeometryPoints(element);
        // A null from GetGeometryPoints means no GeometryInstance was found; it is passed through
        // rather than turned into an empty list.
        if (points is null) return null;

        return points
            .Select(p => p.Coord)
            .ToList();
    }

    public static List<Point> GetGeometryPoints(this Element element)
    {
        foreach (var geo_inst in GetGeometryInstance(element))
        {
            return geo_inst.GetInstanceGeometry()
                .Where(g => g is Point)
                .Cast<Point>()
                .ToList();
        }

        return null;
    }

    private static IEnumerable<GeometryInstance> GetGeometryInstance(this Element element)
    {
        // Default Options carry no view, so this geometry can differ from what GetGeometryElement
        // returns for the active view. The Where filter is deferred and runs when the caller
        // enumerates.
        var geo_ops = new Options();
        var geometryInstance = element.get_Geometry(geo_ops)
            .Where(g => g is GeometryInstance)
            .Cast<GeometryInstance>();
        return geometryInstance;
    }
}
