/*
 * Builds a circuit diagram in a drafting view by placing generic annotation family instances in
 * rows: a few header rows, then one row per electrical circuit. Each row is a DiagramCode array.
 * PlaceSymbols walks the array left to right, placing the family named FamilyNamePrefix plus the
 * code name, and a Null code only advances the cursor. DrawCircuitDiagrams chooses a pattern for
 * each circuit from its DR grouping. Once all rows are placed, it joins Point symbols that share
 * an X column with detail lines and draws a frame around them. Symbols whose family is not loaded
 * are skipped, so LoadDiagramFamilies has to run before drawing.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;
using zalrator.WireInConduit.Revit.Core.Circuit;
using zalrator.WireInConduit.Revit.Core.Diagram;
using zalrator.WireInConduit.Revit.Core.ViewFinder;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal class DiagramBuilder
    {
        /// <summary>
        /// This is the vertical pitch between rows, before scaling. Callers multiply it by
        /// view.Scale, so the printed spacing stays the same at any view scale.
        /// </summary>
        public static double BaseSpacing = UnitConversion.ToFeet(16);
        /// <summary>
        /// This is the width of one pattern cell. Scaled by view.Scale, it is the horizontal step
        /// in PlaceSymbols. Unscaled, it is the threshold that decides whether a symbol counts as
        /// wide.
        /// </summary>
        public static double SymbolWidth = UnitConversion.ToFeet(20);

        /// <summary>
        /// GetFamilyName joins this prefix with a DiagramCode name. The EndsWith(code) filters
        /// further down rely on the resulting names ending with the code.
        /// </summary>
        public static string FamilyNamePrefix = StringTable.DiagramFamilyPrefix();
        public static string LinePatternName = StringTable.DiagramLinePatternName();
        public static string GraphicsStyleName = StringTable.DiagramGraphicsStyleName();

        /// <summary>
        /// Each entry is one cell of a row. Null leaves the cell empty, so here the Info symbol
        /// lands in the third cell.
        /// </summary>
        public static DiagramCode[] InfoSymbolPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Info };

        public static DiagramCode[] InputSymbolPattern = new DiagramCode[] { DiagramCode.In, DiagramCode.Wire, DiagramCode.Dash, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Point };

        public static DiagramCode[] DpsSymbolPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Ground, DiagramCode.Dps, DiagramCode.DpsWire, DiagramCode.Point };

        /// <summary>
        /// The circuit-row patterns all begin with empty cells so that their Point symbols fall
        /// into shared X columns. Narrow symbols do not move the cursor (see PlaceSymbols), so the
        /// Point after five Nulls, Dash and Dr in FirstCircuitPattern sits at 7 cell widths. The
        /// Point after seven Nulls in NextCircuitPattern also sits at 7 cell widths, which lets
        /// DrawConnectionLines join them.
        /// </summary>
        public static DiagramCode[] UngroupedPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out };

        public static DiagramCode[] SingleCircuitPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dr, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out };

        public static DiagramCode[] FirstCircuitPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Dash, DiagramCode.Dr, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out };

        public static DiagramCode[] NextCircuitPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out };

        public static DiagramCode[] FirstDrDiPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.DrDi, DiagramCode.Dr, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out };

        /// <summary>
        /// This pattern holds the same cells as NextCircuitPattern. It is used for the later
        /// members of a group whose circuits pass Parameters.IsDIDR.
        /// </summary>
        public static DiagramCode[] NextDpsPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out };

        public static DiagramCode[] SpareSymbolPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Spare, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Out };

        public static DiagramCode[] SpaceSymbolPattern = new DiagramCode[] { DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Space, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Out };

        /// <summary>
        /// Get or create View
        /// </summary>
        public static List<View> EnsureDiagramViews(Document doc, ElementId graphidId)
        {
            // ViewFinderService returns the views stored earlier for this element. Save further
            // down stamps each view so that a later Find returns it again.
            var viewFinderService = new ViewFinderService();
            var graphicsViews = viewFinderService.Find(doc, graphidId);

            if (!graphicsViews.Any())
            {
                // A new drafting view is only created when no stored view exists. Its name is the
                // element name with forbidden characters removed.
                var name = StringExtensions.RemoveForbiddenChars(doc.GetElement(graphidId).Name);
                View view;
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(StringTable.CreateViewTransactionName() + name);
                    view = ViewHelpers.GetOrCreateDraftingView(doc, name);
                    transaction.Commit();
                }

                graphicsViews.Add(view);
            }

            // Every view, found or new, is cleared of generic annotations and detail lines in its
            // own transaction, so redrawing starts from an empty view.
            foreach (var iter in graphicsViews)
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(StringTable.UpdateViewTransactionName());
                    ViewHelpers.DeleteElementsOfCategory(iter, BuiltInCategory.OST_GenericAnnotation);
                    ViewHelpers.DeleteElementsOfCategory(iter, BuiltInCategory.OST_Lines);
                    viewFinderService.Save(iter, graphidId);
                    transaction.Commit();
                }
            }
            return graphicsViews;
        }

        /// <summary>
        /// This returns a map from each drawn element to the instances placed for it. When
        /// electricalSystems is empty, nothing is drawn and the map comes back empty.
        /// </summary>
        public static Dictionary<Element, List<FamilyInstance>> DrawCircuitDiagrams(Document doc, View view, ElementId graphidId, List<ElectricalSystem> electricalSystems)
        {
            var result = new Dictionary<Element, List<FamilyInstance>>();

            XYZ targetPoint = XYZ.Zero;
            double space = BaseSpacing;

            var graphic = doc.GetElement(graphidId);
            // This picks the first ElectricalSystem connected to the graphic that is not among the
            // circuits being drawn. It is null when there is none, and the header rows are then
            // keyed under the graphic itself.
            var element = ConnectorExtensions.GetPipingNeighbors(graphic).OfType<ElectricalSystem>().FirstOrDefault(e => !electricalSystems.Contains(e));
            var name = StringExtensions.RemoveForbiddenChars(graphic.Name);

            List<FamilyInstance> allDrawing = new List<FamilyInstance>();

            if (electricalSystems.Any())
            {
                // With no view supplied, a drafting view named after the graphic is created or
                // reused and cleared here. This happens without saving it through
                // ViewFinderService.
                if (view == null)
                {
                    using (Transaction transaction = new Transaction(doc))
                    {
                        transaction.Start(StringTable.CreateViewTransactionName() + name);
                        view = ViewHelpers.GetOrCreateDraftingView(doc, name);
                        ViewHelpers.DeleteElementsOfCategory(view, BuiltInCategory.OST_GenericAnnotation);
                        ViewHelpers.DeleteElementsOfCategory(view, BuiltInCategory.OST_Lines);
                        transaction.Commit();
                    }
                    targetPoint = XYZ.Zero;
                }

                int viewScale = view.Scale;
                // t is the scaled row pitch. At scale 50 it is 50 times BaseSpacing.
                double t = space * viewScale;

                List<FamilyInstance> instances = new List<FamilyInstance>();
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(instances.GetType().Name);

                    // The header rows are placed relative to the copy p: Info at +t, Input at the
                    // origin and the optional DPS row at -t. targetPoint stays at the origin, so
                    // the first circuit row shares the Input row's Y, and its leading Null cells
                    // leave the Input cells free.
                    var p = targetPoint;
                    p += t * XYZ.BasisY;

                    instances.AddRange(PlaceSymbols(doc, view, p, InfoSymbolPattern));
                    p -= t * XYZ.BasisY;

                    instances.AddRange(PlaceSymbols(doc, view, p, InputSymbolPattern));
                    p -= t * XYZ.BasisY;

                    // The DPS row is only drawn when Parameters.IsDPS accepts the neighbouring
                    // system found above.
                    if (Parameters.IsDPS(element))
                    {
                        instances.AddRange(PlaceSymbols(doc, view, p, DpsSymbolPattern));
                    }

                    transaction.Commit();
                }

                if (element != null)
                {
                    result.Add(element, instances);
                }
                else
                {
                    result.Add(graphic, instances);
                }

                allDrawing.AddRange(instances);

                // GroupDRs yields groups keyed by a value used below as maxDRS. A key of zero or
                // less means the circuits are drawn with the ungrouped pattern.
                var electricalSystemsGrouped = Parameters.GroupDRs(electricalSystems);

                foreach (var electricalSystemGrouped in electricalSystemsGrouped)
                {
                    var maxDRS = electricalSystemGrouped.Key;
                    var countDRS = electricalSystemGrouped.Value.Count;
                    // countDRSAll counts the circuits already drawn within the current group. It
                    // resets for each group and picks the First pattern for the member at position
                    // 0 and the Next pattern for later ones.
                    var countDRSAll = 0;

                    foreach (var electricalSystem in electricalSystemGrouped.Value)
                    {
                        List<FamilyInstance> instancesElectricalSystem = new List<FamilyInstance>();

                        using (Transaction transaction = new Transaction(doc))
                        {
                            transaction.Start(electricalSystem.Name);

                            // Spare and Space circuits in this category get their own patterns. A
                            // circuit of any other type here places nothing, yet still moves the
                            // row down.
                            if (CategoryChecks.IsCategoryEleven(electricalSystem))
                            {
                                if (electricalSystem.CircuitType.Equals(CircuitType.Spare))
                                {
                                    instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, SpareSymbolPattern));
                                }
                                if (electricalSystem.CircuitType.Equals(CircuitType.Space))
                                {
                                    instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, SpaceSymbolPattern));
                                }
                            }
                            else if (maxDRS <= 0)
                            {
                                instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, UngroupedPattern));
                            }
                            else
                            {
                                // A group of one uses SingleCircuitPattern. In larger groups the
                                // first member draws the shared Dr cell and the later members only
                                // draw their own branch, starting at the Point column.
                                if (countDRS == 1)
                                {
                                    instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, SingleCircuitPattern));
                                }
                                else
                                {
                                    if (Parameters.IsDIDR(electricalSystem))
                                    {
                                        if (countDRSAll == 0)
                                        {
                                            instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, FirstDrDiPattern));
                                        }
                                        else
                                        {
                                            instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, NextDpsPattern));
                                        }
                                    }
                                    else
                                    {
                                        if (countDRSAll == 0)
                                        {
                                            instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, FirstCircuitPattern));
                                        }
                                        else
                                        {
                                            instancesElectricalSystem.AddRange(PlaceSymbols(doc, view, targetPoint, NextCircuitPattern));
                                        }
                                    }
                                    countDRSAll++;
                                }
                            }
                            // Every circuit moves targetPoint down by one row, whatever was
                            // placed, so rows keep a fixed pitch.
                            targetPoint -= t * XYZ.BasisY;
                            transaction.Commit();
                        }

                        // Dictionary.Add throws on a repeated key, so each system may only reach
                        // this point once.
                        result.Add(electricalSystem, instancesElectricalSystem);
                        allDrawing.AddRange(instancesElectricalSystem);
                    }
                }

                // Lines and the frame are drawn after all rows exist, because both look at every
                // placed instance, header rows included.
                DrawConnectionLines(doc, view, allDrawing);
                DrawFrame(doc, view, allDrawing);
            }
            return result;
        }

        private static void DrawFrame(Document doc, View view, List<FamilyInstance> allDrawing)
        {
            int scaleView = view.Scale;
            double t = BaseSpacing * scaleView;
            double tWidth = SymbolWidth * scaleView;

            // The pattern and style are fetched or created before the empty check, so they exist
            // in the document even when nothing is framed. The style is named with
            // LinePatternName, is green and has line weight 1.
            var linePatternElement = LineStyleCommand.GetOrCreateDefaultLinePattern(doc, LinePatternName);
            var lineStyle = LineStyleCommand.GetOrCreateGraphicsStyle(doc, LinePatternName, 1, new Color(0, 128, 0), linePatternElement.Id);

            if (allDrawing.Count == 0)
                return;

            // The frame is worked out from instance centres, not bounding boxes.
            var allPoints = allDrawing.Select(e => ElementPlacement.GetCenterPoint(e)).ToList();

            var maxX = allPoints.Max(p => p.X);
            var minX = allPoints.Min(p => p.X);
            var maxY = allPoints.Max(p => p.Y);
            var minY = allPoints.Min(p => p.Y);

            XYZ p1 = new XYZ(minX, minY, 0);
            XYZ p2 = new XYZ(maxX, maxY, 0);

            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start(tWidth.GetType().Name);

                // The corners move inward by two cell widths on each side, and the lower edge
                // drops by half a row. With unit scale, centres spanning X from 0 to 11 cells give
                // a frame from 2 to 9 cells.
                var b = p1;
                var a = p2;
                b += (tWidth * 2) * XYZ.BasisX;
                a -= (tWidth * 2) * XYZ.BasisX;

                b -= (t * 0.5) * XYZ.BasisY;

                var linesCreated = doc.Create.NewDetailCurveArray(view, CurveGeometry.CreateRectangleCurves(b, a));

                foreach (CurveElement item in linesCreated)
                {
                    item.LineStyle = lineStyle;
                }

                transaction.Commit();
            }
        }

        private static void DrawConnectionLines(Document doc, View view, List<FamilyInstance> allDrawing)
        {
            // The connector style has line weight 3, with no colour or pattern given.
            var graphicsStyle = LineStyleCommand.GetOrCreateGraphicsStyle(doc, GraphicsStyleName, 3, null, null);

            int scaleView = view.Scale;
            double tWidth = SymbolWidth * scaleView;

            // Only Point symbols are joined. Points at the same centre are collapsed first, such
            // as the Input row's Point and the first circuit row's Point when they coincide. The
            // rest are grouped by X rounded to four decimals, so tiny drift still shares a column.
            var allPointAtX = allDrawing.Where(e => e.Name.EndsWith(DiagramCode.Point.ToString()))
                .Distinct(new InstancePositionComparer())
                .GroupBy(e =>
                {
                    var location = XYZ.Zero;
                    if (e.Location is LocationPoint locationPoint)
                        location = locationPoint.Point;
                    return Math.Round(location.X, 4);
                })
                .ToDictionary(g => g.Key, g => g.ToList());

            foreach (var item in allPointAtX)
            {
                var list = item.Value;

                // Within a column the Points keep placement order, which runs top to bottom. Each
                // consecutive pair is joined, so n Points give up to n-1 segments.
                for (int i = 0; i < list.Count - 1; i++)
                {
                    var p2 = ElementPlacement.GetCenterPoint(list[i]);
                    var p1 = ElementPlacement.GetCenterPoint(list[i + 1]);

                    // Wide symbols are centred half a cell to the left of a cell boundary. These
                    // probes check whether a symbol sits directly left of the lower Point
                    // (startPoint) or of the upper Point (endPoint).
                    var startPoint = p1 - (tWidth / 2) * XYZ.BasisX;
                    var endPoint = p2 - (tWidth / 2) * XYZ.BasisX;

                    var containedParts = allDrawing.Where(e => UnitConversion.IsNearZero(ElementPlacement.GetCenterPoint(e).DistanceTo(startPoint), 1e-9));
                    var containedPartsB = allDrawing.Where(e => UnitConversion.IsNearZero(ElementPlacement.GetCenterPoint(e).DistanceTo(endPoint), 1e-9));

                    // A segment is drawn when nothing sits directly left of the lower Point, or
                    // when something sits directly left of the upper Point.
                    if (!containedParts.Any() || containedPartsB.Any())
                    {
                        // If creating a segment throws, that segment alone is skipped. The using
                        // block disposes the unfinished transaction, which rolls it back.
                        try
                        {
                            using (Transaction transaction = new Transaction(doc))
                            {
                                transaction.Start(graphicsStyle.GetType().Name);
                                doc.Create.NewDetailCurve(view, CurveGeometry.CreateLine(p2, p1)).LineStyle = graphicsStyle;
                                transaction.Commit();
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// This places one row starting at targetPoint and returns the created instances in pattern
        /// order. The caller must already have a transaction open.
        /// </summary>
        private static List<FamilyInstance> PlaceSymbols(Document doc, View view, XYZ targetPoint, DiagramCode[] diagramCodes)
        {
            List<FamilyInstance> result = new List<FamilyInstance>();

            int viewScale = view.Scale;
            double scanWidth = SymbolWidth * viewScale;

            diagramCodes = diagramCodes.ToArray();

            foreach (var diagramCode in diagramCodes)
            {
                // A Null code is not a missing symbol. It advances the cursor by a full cell to
                // leave a gap.
                var familyName = GetFamilyName(diagramCode);

                if (familyName == null)
                {
                    targetPoint += scanWidth * XYZ.BasisX;
                    continue;
                }

                // A missing family or symbol is skipped without moving the cursor, so every
                // following symbol in the row shifts left by that cell's width.
                var family = PartTypeResolver.FindFamily(doc, BuiltInCategory.OST_GenericAnnotation, familyName);
                if (family == null)
                {
                    continue;
                }

                var symbolId = family.GetFamilySymbolIds().FirstOrDefault();
                if (symbolId == null)
                {
                    continue;
                }

                var symbol = doc.GetElement(symbolId) as FamilySymbol;
                if (symbol == null)
                {
                    continue;
                }

                // The type's bounding box is compared with half the unscaled cell width. Symbols
                // at least that wide are centred in a cell: the cursor moves half a cell before
                // placement and half a cell after. Narrower symbols are placed at the cursor and
                // do not move it. For example, at cursor 5 cells a narrow Point goes at 5 and a
                // following Dash at 5.5, leaving the cursor at 6.
                var boundingBoxXYZ = symbol.get_BoundingBox(null);

                var scale = boundingBoxXYZ.Max - boundingBoxXYZ.Min;

                var refSpace = scale.X >= SymbolWidth / 2;

                if (refSpace)
                {
                    targetPoint += (scanWidth / 2) * XYZ.BasisX;
                }

                // Revit requires a symbol to be active before NewFamilyInstance can use it.
                if (!symbol.IsActive)
                {
                    symbol.Activate();
                }

                var item = doc.Create.NewFamilyInstance(targetPoint, symbol, view);

                result.Add(item);

                if (refSpace)
                {
                    targetPoint += (scanWidth / 2) * XYZ.BasisX;
                }

            }

            return result;
        }

        /// <summary>
        /// Delete Elements
        /// </summary>
        public static void RemoveOverlappingInstances(Document doc, View view, List<FamilyInstance> allrams)
        {
            // The intersect service is built once from the full list, before any deletion in this
            // method.
            var boundingBoxViewIntersectsService = new BoundingBoxViewIntersectsService(doc, view, allrams);

            // The Dash instances are copied with ToList before deletion starts. A Dash is removed
            // when its centre falls inside the box of any other instance in the view, its own box
            // excluded, which clears filler that a real symbol overlaps.
            foreach (var item in allrams.Where(e => e.Name.EndsWith(DiagramCode.Dash.ToString())).ToList())
            {
                var contains = ElementPlacement.GetCenterPoint(item);

                if (boundingBoxViewIntersectsService.Contains(contains, 0).Any(e => e != item.Id))
                {
                    using (Transaction transaction = new Transaction(doc))
                    {
                        transaction.Start(StringTable.DeleteTransactionName());
                        doc.Delete(item.Id);
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Load the diagram families.
        /// </summary>
        public static void LoadDiagramFamilies(Document doc)
        {
            var familyLoadService = new FamilyLoadService();

            var name = StringTable.LoadFamilyTransactionName();

            // The family loads run inside a transaction group, and Assimilate merges them into a
            // single undo step.
            using (TransactionGroup transaction = new TransactionGroup(doc))
            {
                transaction.Start(name);

                var resources = GetDiagramFamilyNames();
                var count = resources.Count;

                using (UpdaterDisposable progress = new UpdaterDisposable(name, count, false))
                {
                    // The progress display counts one step per family name and is updated by the
                    // load callback.
                    familyLoadService.LoadFamilyFromDocument(doc, (family) => { progress.Update(); }, resources);
                }

                // Only the first name in the list is checked after loading. A message is shown if
                // that family cannot be found.
                var resourceName = resources.FirstOrDefault();
                if (familyLoadService.SelectFamily(doc, resourceName) == null)
                {
                    zalrator.WireInConduit.Log.Show(StringTable.FamilyNotFoundPrefix() + resourceName + StringTable.FamilyNotFoundSuffix(), StringTable.Text48(), false);
                }

                transaction.Assimilate();
            }
        }

        /// <summary>
        /// Generates the names of used families.
        /// </summary>
        public static IList<string> GetDiagramFamilyNames()
        {
            // The names come in DiagramCode enum order with Null left out, so every code that
            // PlaceSymbols can place has a family name here.
            var resources = new List<String>();
            var diagramCodes = Enum.GetValues(typeof(DiagramCode));
            foreach (var diagramCode in diagramCodes)
            {
                var resource = GetFamilyName((DiagramCode)diagramCode);
                if (resource != null)
                    resources.Add(resource);
            }
            return resources;
        }

        /// <summary>
        /// Generates the name of a used family.
        /// </summary>
        private static string GetFamilyName(DiagramCode diagramCode)
        {
            // For a Dash code the name is FamilyNamePrefix followed by "Dash". Null has no family
            // and returns null, which PlaceSymbols treats as an empty cell.
            if (diagramCode != DiagramCode.Null)
                return FamilyNamePrefix + diagramCode.ToString();
            else
                return null;
        }

        /// <summary>
        /// Two instances count as the same when their centres lie within 1e-9 of each other. This
        /// is what lets Distinct drop Points placed on top of one another.
        /// </summary>
        public class InstancePositionComparer : IEqualityComparer<FamilyInstance>
        {
            public bool Equals(FamilyInstance x, FamilyInstance y)
            {
                XYZ xCenter = ElementPlacement.GetCenterPoint(x);
                XYZ yCenter = ElementPlacement.GetCenterPoint(y);
                return UnitConversion.IsNearZero(xCenter.DistanceTo(yCenter), 1e-9);
            }

            /// <summary>
            /// The hash is the centre's distance from the origin, truncated to an integer. Equal
            /// centres give equal lengths and so equal hashes.
            /// </summary>
            public int GetHashCode(FamilyInstance x)
            {
                return (int)ElementPlacement.GetCenterPoint(x).GetLength();
            }
        }
    }
}
