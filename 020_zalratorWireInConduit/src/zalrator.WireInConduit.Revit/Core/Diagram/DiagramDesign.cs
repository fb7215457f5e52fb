/*
 * Builds a circuit diagram for one electrical panel in a Revit drafting view, using
 * detail-component families named after `DiagramCode` values. `PanelViews` finds or creates the
 * panel's views and clears their detail components and lines. `CreatePanel` then places one row of
 * symbols per panel section and per circuit, each row one scaled `Height` below the last, with
 * `AddFamily` laying symbols left to right by column. Afterwards `ConnectPoints` joins `Point`
 * symbols that share an X with detail lines, and `CreateBox` draws a hidden-pattern rectangle
 * around the placed symbols. `LoadAllFamilys` loads every family these names refer to.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Core.Circuit;
using zalrator.WireInConduit.Revit.Core.ViewFinder;
using zalrator.WireInConduit.Revit.Services;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Diagram
{
    /// <summary>
    /// Sizes are paper sizes in feet; each method multiplies them by `view.Scale` to get model
    /// distances in the drafting view.
    /// </summary>
    internal class DiagramDesign
    {
        /// <summary>
        /// Row pitch and column pitch. At a view scale of 100, a row is 16 mm × 100 ≈ 5.25 ft and a
        /// column is 20 mm × 100 ≈ 6.56 ft.
        /// </summary>
        public static double Height = UtilDouble.MmToFoot(16);
        public static double Width = UtilDouble.MmToFoot(20);

        /// <summary>
        /// Prefix for every diagram family name. The trailing space means
        /// `GetName(DiagramCode.Point)` gives "WireInConduit Diagram Point".
        /// </summary>
        public static string familyName = "WireInConduit Diagram ";
        public static string diagramNameHidden = "WireInConduit Diagram Hidden";
        public static string diagramNameLine = "WireInConduit Diagram Line";

        /// <summary>
        /// Returns the views to draw the panel in, making one drafting view named after the panel
        /// when the finder returns none. Each view is then emptied of detail components and lines
        /// and recorded against the panel in its own transaction.
        /// </summary>
        public static List<View> PanelViews(Document doc, ElementId panelId)
        {
            ViewFinderService viewFinderSetting = new ViewFinderService(doc);

            var views = viewFinderSetting.Find(panelId);

            // The name goes through `RemoveNotAllowCharacter` before it is used as a view name.
            if (!views.Any())
            {
                string name = UtilString.RemoveNotAllowCharacter(doc.GetElement(panelId).Name);
                View view;
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start("Create " + name);
                    view = doc.CreateViewDraftingElectrical(name);
                    transaction.Commit();
                }
                views.Add(view);
            }

            foreach (View view in views)
            {
                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start("Clear View");
                    // Both categories are cleared because `CreatePanel` adds detail components,
                    // and `ConnectPoints`/`CreateBox` add detail lines.
                    view.DeleteAll(BuiltInCategory.OST_DetailComponents);
                    view.DeleteAll(BuiltInCategory.OST_Lines);
                    viewFinderSetting.Save(view, panelId);
                    transaction.Commit();
                }
            }

            return views;
        }

        /// <summary>
        /// Draws the panel's diagram into `view`, or into a new drafting view when `view` is null.
        /// Returns each drawn element mapped to the instances placed for it. If `circuits` is
        /// empty, nothing is created and the dictionary is empty.
        /// </summary>
        public static Dictionary<Element, List<FamilyInstance>> CreatePanel(Document doc, View view, ElementId panelId, List<ElectricalSystem> circuits)
        {
            Dictionary<Element, List<FamilyInstance>> keyValuePairs = new Dictionary<Element, List<FamilyInstance>>();

            XYZ origin = XYZ.Zero;

            double heightFootView = Height;

            Element panel = doc.GetElement(panelId);
            ElectricalSystem panelElectricalSystem = panel.GetConnectorElectricalElements().FirstOrDefault() as ElectricalSystem;
            string name = UtilString.RemoveNotAllowCharacter(panel.Name);

            List<FamilyInstance> familyInstancesPanel = new List<FamilyInstance>();

            if (circuits.Any())
            {
                if (view == null)
                {
                    using (Transaction transaction = new Transaction(doc))
                    {
                        transaction.Start("Create " + name);
                        view = doc.CreateViewDraftingElectrical(name);
                        view.DeleteAll(BuiltInCategory.OST_DetailComponents);
                        view.DeleteAll(BuiltInCategory.OST_Lines);
                        transaction.Commit();
                    }
                    origin = XYZ.Zero;
                }

                // Converts the paper row height to model units for this view's scale.
                int scale = view.Scale;
                double height = heightFootView * scale;

                List<FamilyInstance> familyInstances = new List<FamilyInstance>();

                using (Transaction transaction = new Transaction(doc))
                {
                    transaction.Start(familyInstances.GetType().Name);

                    // The panel's header rows use a separate cursor. The Info row goes one row
                    // above `origin`, the incoming row at `origin`, and the optional DPS row one
                    // row below.
                    XYZ _origin = origin;
                    _origin += height * XYZ.BasisY;
                    familyInstances.AddRange(AddFamily(doc, view, _origin, Info));
                    _origin -= height * XYZ.BasisY;
                    familyInstances.AddRange(AddFamily(doc, view, _origin, In));

                    _origin -= height * XYZ.BasisY;
                    // The DPS row is added only when `IsDPS` accepts the panel's electrical
                    // system.
                    if (Parameters.IsDPS(panelElectricalSystem))
                    {
                        familyInstances.AddRange(AddFamily(doc, view, _origin, Dps));
                    }

                    transaction.Commit();
                }

                // The header instances are keyed by the panel's electrical system when there is
                // one, otherwise by the panel element itself.
                if (panelElectricalSystem != null)
                {
                    keyValuePairs.Add(panelElectricalSystem, familyInstances);
                }
                else
                {
                    keyValuePairs.Add(panel, familyInstances);
                }

                familyInstancesPanel.AddRange(familyInstances);

                // Circuits are drawn group by group. The key and group size choose the row
                // pattern, and `indexDR` marks the first row within a multi-circuit group.
                var drGroupBy = Parameters.GroupDRs(circuits);
                foreach (var group in drGroupBy)
                {
                    int key = group.Key;
                    int count = group.Value.Count;
                    int indexDR = 0;
                    foreach (ElectricalSystem circuit in group.Value)
                    {
                        List<FamilyInstance> familyInstancesCircuit = new List<FamilyInstance>();
                        using (Transaction transaction = new Transaction(doc))
                        {
                            transaction.Start(circuit.Name);

                            // Internal circuits get a Spare or Space row by circuit type, and
                            // other internal types get no symbols. A key of 0 or less gives a
                            // plain `Di` row, and a group of one gives `DiDr`. Larger groups use
                            // `DiDrDi` or `DrDi` for their first row and the "2" variants for the
                            // rows after it.
                            if (UtilElementCategory.IsCategoryElectricalInternalCircuits(circuit))
                            {
                                if (circuit.CircuitType.Equals(CircuitType.Spare))
                                {
                                    familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, DiSpare));
                                }
                                if (circuit.CircuitType.Equals(CircuitType.Space))
                                {
                                    familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, DiSpace));
                                }
                            }
                            else if (key <= 0)
                            {
                                familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, Di));
                            }
                            else if (count == 1)
                            {
                                familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, DiDr));
                            }
                            else
                            {
                                if (Parameters.IsDIDR(circuit))
                                {
                                    if (indexDR == 0)
                                    {
                                        familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, DiDrDi));
                                    }
                                    else
                                    {
                                        familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, DiDrDi2));
                                    }
                                }
                                else
                                {
                                    if (indexDR == 0)
                                    {
                                        familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, DrDi));
                                    }
                                    else
                                    {
                                        familyInstancesCircuit.AddRange(AddFamily(doc, view, origin, DrDi2));
                                    }
                                }
                                // Counts only circuits in groups of two or more, so in a group of
                                // three the rows are first, second, second.
                                indexDR++;
                            }

                            // `origin` steps down one row for every circuit, even one that got no
                            // symbols. Because `origin` was not moved by the header rows, the
                            // first circuit row shares the Y of the incoming row.
                            origin -= height * XYZ.BasisY;

                            transaction.Commit();
                        }

                        keyValuePairs.Add(circuit, familyInstancesCircuit);
                        familyInstancesPanel.AddRange(familyInstancesCircuit);
                    }
                }

                // Lines and the box are drawn only after every row exists, since both work from
                // the positions of all placed instances together.
                ConnectPoints(doc, view, familyInstancesPanel);
                CreateBox(doc, view, familyInstancesPanel);
            }

            return keyValuePairs;
        }

        /// <summary>
        /// Treats two instances as equal when their locations are almost the same point.
        /// `ConnectPoints` uses it to keep one `Point` symbol where two rows place one at the same
        /// spot.
        /// </summary>
        public class FamilyInstanceNearPositon : IEqualityComparer<FamilyInstance>
        {
            public bool Equals(FamilyInstance x, FamilyInstance y)
            {
                XYZ point1 = x.GetLocation();
                XYZ point2 = y.GetLocation();
                return point1.DistanceTo(point2).IsAlmostZero();
            }

            /// <summary>
            /// Hashes the truncated distance from the model origin, so instances at the same
            /// location always share a hash.
            /// </summary>
            public int GetHashCode(FamilyInstance obj)
            {
                return (int)obj.GetLocation().GetLength();
            }
        }

        /// <summary>
        /// Draws one rectangle around all instance locations with a green, weight-1 style on a
        /// hidden line pattern.
        /// </summary>
        private static void CreateBox(Document doc, View view, List<FamilyInstance> instances)
        {
            int scale = view.Scale;
            double heightFootView = Height * scale;
            double widthFootView = Width * scale;

            var e = LineStyleController.CreateLinePatternElementHidden(doc, diagramNameHidden);
            var s = LineStyleController.CreateDetailLineStyle(doc, diagramNameHidden, 1, new Color(0, 128, 0), e.Id);

            // The pattern and style are set up before this check, so an empty list still creates
            // them.
            if (instances.Count == 0) return;

            List<XYZ> locations = new List<XYZ>(instances.Select(_ => _.GetLocation()));
            double maxX = locations.Max(_ => _.X);
            double minX = locations.Min(_ => _.X);

            double maxY = locations.Max(_ => _.Y);
            double minY = locations.Min(_ => _.Y);

            var min = new XYZ(minX, minY, 0);
            var max = new XYZ(maxX, maxY, 0);

            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start(widthFootView.GetType().Name);

                var origin2 = min;
                var origin1 = max;
                // The rectangle is narrowed by two columns on each side. At scale 100, with
                // symbols spanning X 0 to 50 ft, it runs from about 13.1 ft to 36.9 ft.
                origin2 += 2 * widthFootView * XYZ.BasisX;
                origin1 -= 2 * widthFootView * XYZ.BasisX;

                // Only the lower edge is extended, by half a row, so it sits below the last row's
                // symbols.
                origin2 -= 0.5 * heightFootView * XYZ.BasisY;

                foreach (var curveElement in doc.Create.NewDetailCurveArray(view, UtilCurve.CreateRectangle(origin2, origin1)))
                {
                    (curveElement as CurveElement).LineStyle = s;
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Draws a weight-3 line between consecutive `Point` symbols that share the same X, in the
        /// order they were placed, which is top to bottom.
        /// </summary>
        private static void ConnectPoints(Document doc, View view, List<FamilyInstance> instances)
        {
            var s = LineStyleController.CreateDetailLineStyle(doc, diagramNameLine, 3);

            int scale = view.Scale;
            double widthFootView = Width * scale;

            // Points are matched by type name suffix, de-duplicated by position, and grouped by X
            // rounded to four decimals so that tiny float differences still fall in one column.
            var pointsXY = instances
                .Where(_ => _.Name.EndsWith(DiagramCode.Point.ToString()))
                .Distinct(new FamilyInstanceNearPositon())
                .GroupBy(_ => 
                {
                    var point = XYZ.Zero;
                    LocationPoint locationPoint = _.Location as LocationPoint;
                    if (locationPoint != null)
                    {
                        point = locationPoint.Point;
                    }

                    return System.Math.Round(point.X, 4);
                })
                .ToDictionary(_ => _.Key, _=>_.ToList());

            foreach (var points in pointsXY)
            {
                var pointsList = points.Value;
                for (int i = 0; i < pointsList.Count - 1; i++)
                {
                    var point1 = pointsList[i].GetLocation();
                    var point2 = pointsList[i + 1].GetLocation();
                    // The positions half a column left of each point. An instance found there
                    // shows that a symbol sits directly left of that point.
                    XYZ pointOffset1 = point2 - widthFootView / 2 * XYZ.BasisX;
                    XYZ pointOffset2 = point1 - widthFootView / 2 * XYZ.BasisX;
                    var exits = instances.Where(_ => _.GetLocation().DistanceTo(pointOffset1).IsAlmostZero()).Any();
                    var exits2 = instances.Where(_ => _.GetLocation().DistanceTo(pointOffset2).IsAlmostZero()).Any();
                    // A pair is skipped only when the lower point has a symbol to its left and the
                    // upper point does not. Every other case is connected.
                    if (!exits || exits2)
                    {
                        // A failed line creation is discarded, so that one pair is left
                        // unconnected while the other pairs are still drawn.
                        try
                        {
                            using (Transaction transaction = new Transaction(doc))
                            {
                                transaction.Start(s.GetType().Name);

                                var line = doc.Create.NewDetailCurve(view, UtilCurve.CreateCurve(point1, point2));
                                (line as CurveElement).LineStyle = s;

                                transaction.Commit();
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the symbols for one row starting at `point` and returns them in order. It needs
        /// an open transaction, since it activates symbols and creates instances.
        /// </summary>
        private static List<FamilyInstance> AddFamily(Document document, View view, XYZ point, DiagramCode[] diagramCodes)
        {
            List<FamilyInstance> instances = new List<FamilyInstance>();

            int scale = view.Scale;
            double widthFootView = Width * scale;

            foreach (DiagramCode diagramCode in diagramCodes)
            {
                var familyName = GetName(diagramCode);
                // A `Null` code leaves one empty column.
                if (familyName == null)
                {
                    point += widthFootView * XYZ.BasisX;
                    continue;
                }
                var family = document.GetFamily(BuiltInCategory.OST_DetailComponents, familyName);
                // If a family or symbol is not found, the code is skipped without moving the
                // cursor, so the next symbol takes its place.
                if (family == null) continue;

                var id = family.GetFamilySymbolIds().FirstOrDefault();
                if (id == null) continue;

                var familySymbol = document.GetElement(id) as FamilySymbol;
                if (familySymbol != null)
                {
                    // The symbol's width is compared against half of the unscaled `Width`.
                    var boundingX = familySymbol.get_BoundingBox(null).Max - familySymbol.get_BoundingBox(null).Min;
                    // A wide symbol is centred in a column by moving half a column before and
                    // after placing it. A narrow one is placed at the cursor without moving it, so
                    // the next code lands at the same X.
                    var offsetHalf = boundingX.X >= Width / 2;
                    if (offsetHalf)
                    {
                        point += widthFootView / 2 * XYZ.BasisX;
                    }
                    if (!familySymbol.IsActive)
                        familySymbol.Activate();
                    var familyInstance = document.Create.NewFamilyInstance(point, familySymbol, view);
                    instances.Add(familyInstance);
                    if (offsetHalf)
                    {
                        point += widthFootView / 2 * XYZ.BasisX;
                    }
                }
            }

            return instances;
        }

        /// <summary>
        /// Each array lists one row's codes from left to right. `Null` entries fill columns so that
        /// the `Point` entries in different rows can line up for `ConnectPoints`.
        /// </summary>
        public static DiagramCode[] Info = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Info,];
        public static DiagramCode[] In = [DiagramCode.In, DiagramCode.Wire, DiagramCode.Dash, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Point,];
        public static DiagramCode[] Dps = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Ground, DiagramCode.Dps, DiagramCode.DpsWire, DiagramCode.Point,];

        /// <summary>
        /// Circuit rows start with five empty columns, so their symbols begin to the right of the
        /// panel's header columns.
        /// </summary>
        public static DiagramCode[] Di = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out,];
        public static DiagramCode[] DiDr = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dr, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out,];
        public static DiagramCode[] DrDi = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Dash, DiagramCode.Dr, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out,];
        /// <summary>
        /// The continuation rows of a group have seven leading empty columns instead of five.
        /// </summary>
        public static DiagramCode[] DrDi2 = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out,];
        public static DiagramCode[] DiDrDi = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.DrDi, DiagramCode.Dr, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out,];
        public static DiagramCode[] DiDrDi2 = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Di, DiagramCode.Dash, DiagramCode.Wire, DiagramCode.Out,];
        public static DiagramCode[] DiSpare = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Spare, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Out,];
        public static DiagramCode[] DiSpace = [DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Null, DiagramCode.Point, DiagramCode.Space, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Dash, DiagramCode.Out,];

        /// <summary>
        /// Loads one family per non-`Null` `DiagramCode`, from "Family/&lt;family name&gt;.rfa"
        /// resolved by the file service.
        /// </summary>
        public static void LoadAllFamilys(Document doc)
        {
            var familyLoadOpenDocumentService = new FamilyLoadOpenDocumentService();

            using (TransactionGroup transactiongp = new TransactionGroup(doc))
            {
                transactiongp.Start("DiagramLoadFamilys");
                List<string> names = new List<string>();
                foreach (DiagramCode diagramCode in System.Enum.GetValues(typeof(DiagramCode)))
                {
                    var name = GetName(diagramCode);
                    if (name != null)
                    {
                        names.Add(name);
                    }
                }
                foreach (var name in names)
                {
                    var path = "Family" + "/" + name + ".rfa";
                    var filePath = Api.FileService.GetFilePath(path);
                    doc.LoadFamilyTransaction(name, filePath);
                }
                // `Assimilate` merges all the loads into a single undo step.
                transactiongp.Assimilate();
            }
        }

        /// <summary>
        /// Returns null for `Null`, which `AddFamily` takes as an empty column and `LoadAllFamilys`
        /// skips.
        /// </summary>
        private static string GetName(DiagramCode diagramCode)
        {
            return diagramCode == DiagramCode.Null ? null : familyName + diagramCode.ToString();
        }
    }
}
