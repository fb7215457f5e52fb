using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace App.ConnectorTools
{
    internal static class GeometryExtensions
    {
        /// <summary>
        /// Gets the geometry of an element in the active view.
        /// </summary>
        /// <param name="element">The element to get the geometry from.</param>
        /// <returns>The geometry element of the element.</returns>
        public static GeometryElement GetGeometry(this Element element)
        {
            Document document = element.Document;
            Options options = new Options();
            // Geometry is read as shown in the active view, so the visibility and detail settings
            // of that view decide what comes back.
            options.View = document.ActiveView;
            return element.get_Geometry(options);
        }

        /// <summary>
        /// Gets the solids from a geometry element.
        /// </summary>
        /// <param name="geometryElement">The geometry element to get the solids from.</param>
        /// <returns>A list of solid objects representing the geometry element's solids.</returns>
        public static List<Solid> GetSolids(this GeometryElement geometryElement)
        {
            List<Solid> solids = new List<Solid>();
            foreach (GeometryObject geometryObject in geometryElement)
            {
                Solid solid = geometryObject as Solid;
                // Solids with zero volume are dropped.
                if (solid != null && solid.Volume > 0.0)
                {
                    solids.Add(solid);
                }
                // Family geometry is nested in GeometryInstance objects. GetInstanceGeometry
                // returns it in model coordinates, and the recursion collects solids at any
                // nesting depth.
                GeometryInstance instance = geometryObject as GeometryInstance;
                if (instance != null)
                {
                    GeometryElement instanceGeometry = instance.GetInstanceGeometry();
                    if (instanceGeometry != null)
                    {
                        solids.AddRange(GetSolids(instanceGeometry));
                    }
                }
            }
            return solids;
        }

        /// <summary>
        /// Gets the lines from a geometry element.
        /// </summary>
        /// <param name="geometryElement">The geometry element to get the lines from.</param>
        /// <returns>A list of line objects representing the geometry element's lines.</returns>
        public static List<Line> GetLines(this GeometryElement geometryElement)
        {
            List<Line> lines = new List<Line>();
            foreach (GeometryObject geometryObject in geometryElement)
            {
                Line line = geometryObject as Line;
                // Only straight Line objects of nonzero length are kept. Arcs and other curves are
                // ignored.
                if (line != null && line.ApproximateLength > 0.0)
                {
                    lines.Add(line);
                }
                // Nested instances are searched the same way as in GetSolids.
                GeometryInstance instance = geometryObject as GeometryInstance;
                if (instance != null)
                {
                    GeometryElement instanceGeometry = instance.GetInstanceGeometry();
                    if (instanceGeometry != null)
                    {
                        lines.AddRange(GetLines(instanceGeometry));
                    }
                }
            }
            return lines;
        }

        private static void TransformSymbolPoints(Element element, Options options)
        {
            foreach (GeometryObject geometryObject in element.get_Geometry(options))
            {
                GeometryInstance instance = geometryObject as GeometryInstance;
                if (instance != null)
                {
                    foreach (var symbolObject in instance.SymbolGeometry)
                    {
                        Solid solid = symbolObject as Solid;
                        if (solid == null || solid.Faces.Size == 0 || solid.Edges.Size == 0)
                        {
                            continue;
                        }
                        Transform transform = instance.Transform;
                        foreach (Face face in solid.Faces)
                        {
                            Mesh mesh = face.Triangulate();
                            foreach (var vertex in mesh.Vertices)
                            {
                                transform.OfPoint(vertex);
                            }
                        }
                        foreach (Edge edge in solid.Edges)
                        {
                            IList<XYZ> points = edge.Tessellate();
                            foreach (var point in points)
                            {
                                transform.OfPoint(point);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves a list of solids from an element.
        /// </summary>
        /// <param name="element">The element for which to retrieve the solids.</param>
        /// <returns>A list of solids.</returns>
        public static List<Solid> GetElementSolids(this Element element)
        {
            // Only the first GeometryInstance is read, because the loop returns on its first pass.
            // The result is null when the element has no instance, and an empty list when it has
            // one with no solids. Unlike GetSolids, there is no volume filter and no recursion
            // into deeper instances.
            foreach (GeometryInstance instance in element.GetGeometryInstances())
            {
                var data = instance.GetInstanceGeometry();
                var dataWhere = data.Where(geometryObject => geometryObject is Solid);
                var dataCast = dataWhere.Cast<Solid>();
                List<Solid> dataToList = dataCast.ToList<Solid>();
                return dataToList;
            }
            return null;
        }

        /// <summary>
        /// Retrieves a list of lines from an element.
        /// </summary>
        /// <param name="element">The element from which to retrieve the lines.</param>
        /// <returns>A list of lines.</returns>
        public static List<Line> GetElementLines(this Element element)
        {
            // The rules of GetElementSolids apply here too: only the first instance is read, the
            // result is null without one, and there is no length filter.
            foreach (GeometryInstance instance in element.GetGeometryInstances())
            {
                var data = instance.GetInstanceGeometry();
                var dataWhere = data.Where(geometryObject => geometryObject is Line);
                var dataCast = dataWhere.Cast<Line>();
                List<Line> dataToList = dataCast.ToList<Line>();
                return dataToList;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the XYZ points from the given element.
        /// </summary>
        /// <param name="element">The element from which to retrieve the XYZ points.</param>
        /// <returns>A list of XYZ points.</returns>
        public static List<XYZ> GetPointCoordinates(this Element element)
        {
            // A null from GetElementPoints passes through, so callers can tell "no instance"
            // (null) from "no points" (empty list).
            List<Point> points = GetElementPoints(element);
            if (points == null)
                return null;

            return points.Select(point => point.Coord).ToList();
        }

        /// <summary>
        /// Retrieves a list of point from an element instance.
        /// </summary>
        /// <param name="element">The element from which to retrieve the points.</param>
        /// <returns>A list of points.</returns>
        public static List<Point> GetElementPoints(this Element element)
        {
            // Only the first instance is read, and the result is null without one, as in
            // GetElementSolids.
            foreach (GeometryInstance instance in element.GetGeometryInstances())
            {
                var data = instance.GetInstanceGeometry();
                var dataWhere = data.Where(geometryObject => geometryObject is Point);
                var dataCast = dataWhere.Cast<Point>();
                List<Point> dataToList = dataCast.ToList<Point>();
                return dataToList;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the instance geometries of the specified element.
        /// </summary>
        /// <param name="element">The element for which to retrieve the instance geometries.</param>
        /// <returns>An enumerable collection of GeometryInstance objects representing the instance geometries of the element.</returns>
        private static IEnumerable<GeometryInstance> GetGeometryInstances(this Element element)
        {
            // No view is set, so unlike GetGeometry the result does not follow the active view.
            Options options = new Options();
            // get_Geometry runs here, while the type filter runs lazily when the result is
            // enumerated. A null geometry makes the query throw ArgumentNullException.
            var geom = from x in element.get_Geometry(options)
                       where x is GeometryInstance
                       select x as GeometryInstance;
            return geom;
        }
    }
}
