/*
 * Places tee fittings where conduits meet cable trays in a Revit document, then reconnects fitting
 * and tray connectors that were left open. ConnectTees walks the given cable trays and gets their
 * terminals from TrayConnectorMapper. For each terminal with a family symbol it places, sizes and
 * orients a fitting, moves it onto the tray, trims and moves the conduit to it, and splits the
 * tray around it. All of one tray's work runs in a single SubTransaction, so the caller must
 * already hold an open Transaction. Each placed tee raises a shared ExternalEvent built from
 * Execute, which runs RemoveOverlappingTees on the active document in its own Transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CableTrayConduit
{
    /// <summary>
    /// Keeps no per-instance state; the event it raises is shared by every instance.
    /// </summary>
    internal class ConduitTeeConnector
    {
        public const string CommandName = "EasyConduit Connect Tee Conduit";
        /// <summary>
        /// Static, so it is created once and shared by all connectors; EnsureEvent must run before
        /// any Raise.
        /// </summary>
        private static ExternalEvent externalEvent;

        /// <summary>
        /// Processes the trays one at a time, so one failing tray rolls back only its own tees and
        /// the loop moves on to the next tray.
        /// </summary>
        public void ConnectTees(Document document, IEnumerable<ElementId> ids)
        {
            EnsureEvent();

            // These two helpers live for the whole call and are shared across all trays in ids.
            TrayConnectorMapper connections = new TrayConnectorMapper();
            ConnectorPairRegistry connect = new ConnectorPairRegistry();

            IEnumerable<CableTray> cableTrays = ids.ToElements<CableTray>(document);
            foreach (var cableTray in cableTrays)
            {
                // Declared outside the try so the catch can still reach the sub-transaction
                // started inside it.
                SubTransaction subTransaction = null;

                try
                {
                    // List of new generated CableTrays
                    List<CableTray> cableTraysTemp = new List<CableTray>();

                    // Get ConnectTee Data
                    IList<TrayTerminal> cableTrayConnects = connections.GetTerminals(cableTray);
                    // A tray is skipped, with no sub-transaction opened, when it has no terminals
                    // or when none of them resolves to a family symbol.
                    if (cableTrayConnects.Count == 0) continue;
                    if (!cableTrayConnects.Any(y => y.GetFamilySymbol() is not null)) continue;

                    using var subTransactionOuter = new SubTransaction(document);
                    subTransactionOuter.Start();
                    subTransaction = subTransactionOuter;

                    // Modify Branch
                    foreach (var conn in cableTrayConnects)
                    {
                        // Every branch is adjusted before any tee is placed, because placement
                        // below reads the conduit connector and the tray transform.
                        conn.AdjustBranch();
                    }

                    // Connect ConnectTee
                    foreach (var conn in cableTrayConnects)
                    {
                        if (conn.GetFamilySymbol() is not null)
                        {
                            // Get BasisZ and BasisY vector for the tee
                            XYZ basisZ = conn.GetConduitConnector().CoordinateSystem.BasisZ;
                            // The cross product is perpendicular to both the tray's Y axis and the
                            // conduit direction; both axes are normalized below because a cross
                            // product of non-perpendicular vectors is not unit length.
                            XYZ basisY = conn.GetTrayTransform().BasisY.CrossProduct(basisZ);

                            // Create Pipe Tap with orientation
                            FamilyInstance pipeTap = FamilyInstanceFactory.PlaceFamilyInstance(document.Create, conn.GetFamilySymbol(), conn.GetPoint(), basisZ.Normalize(), basisY.Normalize());

                            // Adjust size if conduit
                            IEnumerable<Connector> pipeTapConnectors = ConnectorExtensions.GetConnectors(pipeTap);
                            foreach (var conn0 in pipeTapConnectors)
                            {
                                // Round connectors take the conduit connector's radius; oval and
                                // rectangular ones take the tray's width and height.
                                if (conn0.Shape == ConnectorProfileType.Round)
                                    ConnectorSizeExtensions.SetRadius(conn0, conn.GetConduitConnector().Radius);
                                if (conn0.Shape == ConnectorProfileType.Oval || conn0.Shape == ConnectorProfileType.Rectangular)
                                {
                                    ConnectorSizeExtensions.SetWidth(conn0, conn.GetCableTray().Width);
                                    ConnectorSizeExtensions.SetHeight(conn0, conn.GetCableTray().Height);
                                }
                            }

                            // Invert Direction
                            Connector pipeTapPipeConnector = pipeTapConnectors.FirstOrDefault(c => c.Shape == ConnectorProfileType.Round);
                            // A zero-length difference means the fitting faces exactly along its
                            // round connector's direction, and the fitting is then flipped.
                            if (pipeTapPipeConnector != null && (pipeTap.FacingOrientation - pipeTapPipeConnector.CoordinateSystem.BasisZ).IsZeroLength())
                            {
                                pipeTap.flipFacing();
                            }

                            // Move using connector
                            Connector pipeTapCableTrayConnector = pipeTapConnectors.FirstOrDefault(c => c.Shape == ConnectorProfileType.Rectangular);
                            if (pipeTapCableTrayConnector != null)
                            {
                                // Project gives the nearest point on the tray's centerline, so the
                                // translation puts the rectangular connector on that line.
                                XYZ moveCableOrigin = (conn.GetCableTray().Location as LocationCurve).Curve.Project(pipeTapCableTrayConnector.Origin).XYZPoint - pipeTapCableTrayConnector.Origin;
                                ElementTransformUtils.MoveElement(document, pipeTap.Id, moveCableOrigin);
                            }

                            // Regeneration updates the connector origins after the moves; a
                            // fitting left with no connectors throws and rolls back the whole
                            // tray.
                            document.Regenerate();

                            if (ConnectorExtensions.GetConnectors(pipeTap).Count() == 0)
                                throw new Exception(string.Format(Resources.AppStrings.TeeMoveFailedFormat(), conn.GetCableTray().Id, conn.GetConduit().Id));

                            // Connect Now (Cable OK)
                            connect.Connect(conn.GetCableTray(), pipeTap);

                            // Connect Finish (Pipe OK)
                            Connector pipeTapPipeConnector2 = ConnectorExtensions.GetConnectors(pipeTap).FirstOrDefault(x => x.Shape == ConnectorProfileType.Round);
                            if (pipeTapPipeConnector2 != null)
                            {
                                // Only the offset's component along the tray direction is applied,
                                // so the fitting slides along the tray without leaving it; for
                                // example, an offset of (2,1,0) on a tray running along (1,0,0)
                                // gives a dot product of 2 and a move of (2,0,0).
                                XYZ pipeTapPoint = conn.GetPoint() - pipeTapPipeConnector2.Origin;
                                XYZ branchBasisY = ((conn.GetCableTray().Location as LocationCurve).Curve as Line).Direction;

                                // Project the offset on the branch direction
                                double toPipeDistance = pipeTapPoint.DotProduct(branchBasisY);
                                ElementTransformUtils.MoveElement(document, pipeTap.Id, toPipeDistance * branchBasisY);
                            }

                            // Releases every connection on the tray's rectangular connectors
                            // before the tray is split around the fitting.
                            foreach (var connAssigned in ConnectorExtensions.GetConnectors(conn.GetCableTray()).Where(x => x.Shape == ConnectorProfileType.Rectangular).ToArray())
                            {
                                ConnectorExtensions.DisconnectConnected(connAssigned);
                            }

                            document.Regenerate();

                            // Trim the conduit to the tee and split the CableTray
                            Connector pipeTapConduitConnector = ConnectorExtensions.GetConnectors(pipeTap).FirstOrDefault(c => c.Shape == ConnectorProfileType.Round);
                            LocationCurve conduitLocation = conn.GetConduit().Location as LocationCurve;
                            // Both the fitting's round connector and the terminal point are
                            // projected onto the conduit curve, so their curve parameters can be
                            // compared.
                            IntersectionResult tapResult = conduitLocation.Curve.Project(pipeTapConduitConnector.Origin);
                            IntersectionResult pointResult = conduitLocation.Curve.Project(conn.GetPoint());
                            double tapParameter = tapResult.Parameter;
                            double pointParameter = pointResult.Parameter;

                            LocationCurve conduitLocationCurve = conn.GetConduit().Location as LocationCurve;
                            Curve conduitCurve = conduitLocationCurve.Curve;
                            double startParameter = conduitCurve.GetEndParameter(0);
                            double endParameter = conduitCurve.GetEndParameter(1);
                            // Only the conduit end that sits at the terminal point is pulled back
                            // to the fitting; for example, with ends 0 and 10, a point at 10 and
                            // the fitting at 9.7, the curve becomes 0..9.7. A point at neither end
                            // leaves both bounds as they are.
                            if (DoubleExtensions.IsAlmostEqual(startParameter, pointParameter, 1e-9))
                                startParameter = tapParameter;
                            else if (DoubleExtensions.IsAlmostEqual(endParameter, pointParameter, 1e-9))
                                endParameter = tapParameter;
                            conduitCurve.MakeBound(startParameter, endParameter);
                            // The curve is assigned back to the location, so the element takes the
                            // new bounds.
                            conduitLocationCurve.Curve = conduitCurve;

                            // Moves the conduit by the gap between the fitting's round connector
                            // and the conduit connector, bringing the two origins together.
                            ElementTransformUtils.MoveElement(document, conn.GetConduit().Id, pipeTapConduitConnector.Origin - conn.GetConduitConnector().Origin);

                            IEnumerable<Connector> pipeTapCableTrayConnectors = ConnectorExtensions.GetConnectors(pipeTap).Where(c => c.Shape == ConnectorProfileType.Rectangular);
                            Connector firstCableTrayConnector = pipeTapCableTrayConnectors.FirstOrDefault();
                            Connector lastCableTrayConnector = pipeTapCableTrayConnectors.LastOrDefault();

                            // Cuts the tray between the fitting's first and last rectangular
                            // connectors.
                            CableTray newCableTray = ElementSplitExtensions.SplitCurveElement(conn.GetCableTray(), firstCableTrayConnector.Origin, lastCableTrayConnector.Origin);

                            if (newCableTray is null)
                            {
                                // If the original tray no longer spans the fitting, an earlier
                                // piece split off this same tray is tried instead; the list resets
                                // for each tray.
                                newCableTray = cableTraysTemp
                                    .Select(x => ElementSplitExtensions.SplitCurveElement(x, firstCableTrayConnector.Origin, lastCableTrayConnector.Origin))
                                    .FirstOrDefault(x => x is not null);
                            }

                            if (newCableTray is not null)
                            {
                                cableTraysTemp.Add(newCableTray);
                            }

                            // Raised once per placed tee, requesting the cleanup pass in Execute.
                            externalEvent.Raise();
                        }
                    }

                    subTransaction.Commit();
                }
                catch (Exception e)
                {
                    // Rollback errors are swallowed so the original exception is still logged.
                    try { subTransaction?.RollBack(); }
                    catch { }
                    Console.WriteLine(string.Format(Resources.AppStrings.ErrorFormat(), e));
                }
            }
        }

        /// <summary>
        /// Schedules the cleanup pass on its own, without placing any tees.
        /// </summary>
        public void RequestRun()
        {
            EnsureEvent();
            externalEvent.Raise();
        }

        internal void EnsureEvent()
        {
            // Creates the event only on first use and reuses it afterwards.
            externalEvent ??= RequestHandler.Create(Execute);
        }

        /// <summary>
        /// Works in three passes: it connects open tee fittings to each other, then to nearby trays
        /// and conduits, then ties open tray ends to nearby cable tray fittings. A null document
        /// does nothing.
        /// </summary>
        internal void RemoveOverlappingTees(Document document)
        {
            if (document is null) return;

            TrayConnectorMapper cableTrayConnect = new TrayConnectorMapper();

            IEnumerable<CableTrayType> cableTrayTypes = document.GetElementTypes<CableTrayType>();
            List<FamilyInstance> cableTrayPipeTaps = new List<FamilyInstance>();
            List<FamilyInstance> cableTrayPipeTapsOverlap = new List<FamilyInstance>();

            foreach (var cableTrayType in cableTrayTypes)
            {
                // Only fittings whose family symbol is mapped from some cable tray type are
                // considered.
                FamilySymbol familySymbol = cableTrayConnect.GetFamilySymbol(cableTrayType);
                if (familySymbol is not null)
                {
                    IEnumerable<FamilyInstance> cableTrayPipeTapsFound = document.GetElements<FamilyInstance>(
                        [FilterRuleBuiltInParameterExtension.Filter(BuiltInParameter.SYMBOL_ID_PARAM, familySymbol.Id)]
                    );
                    if (cableTrayPipeTapsFound.Any())
                    {
                        // All matching fittings are kept for the later passes; only those with at
                        // least one open connector take part in the pairwise pass.
                        List<FamilyInstance> cableTrayPipeTapsWithPipeConnector = cableTrayPipeTapsFound
                            .Where(x => ConnectorExtensions.GetConnectors(x).Any(y => !y.IsConnected))
                            .ToList();
                        cableTrayPipeTaps.AddRange(cableTrayPipeTapsFound);
                        cableTrayPipeTapsOverlap.AddRange(cableTrayPipeTapsWithPipeConnector);
                    }
                }
            }

            using Transaction transaction = new Transaction(document);
            // All three passes commit together in this one transaction.
            transaction.Start(Resources.AppStrings.TransactionName());
            TransactionNameExtensions.AppendSuffixToName(transaction);

            // Holds fittings already joined to a partner, so pairs made only of matched fittings
            // are skipped.
            HashSet<ElementId> ignore = new HashSet<ElementId>();

            for (int i = 0; i < cableTrayPipeTapsOverlap.Count; i++)
            {
                for (int j = i + 1; j < cableTrayPipeTapsOverlap.Count; j++)
                {
                    var cableTrayPipeTap = cableTrayPipeTapsOverlap[i];
                    var cableTrayPipeTap2 = cableTrayPipeTapsOverlap[j];
                    // A pair is skipped only when both fittings are already matched; one matched
                    // fitting can still pair with a new one.
                    if (ignore.Contains(cableTrayPipeTap.Id) && ignore.Contains(cableTrayPipeTap2.Id)) continue;
                    // Checking if connectors overlaps
                    var cableTrayPipeTapConnectors = ConnectorExtensions.GetConnectors(cableTrayPipeTap).Where(c => !c.IsConnected).ToList();
                    var cableTrayPipeTapIds = ConnectorExtensions.GetConnectors(cableTrayPipeTap).Where(c => c.IsConnected).Select(c => c.AllRefs.OfType<Connector>().FirstOrDefault()?.Owner?.Id).ToList();
                    // Skips the pair when fitting i already has a connection whose first
                    // referenced owner is fitting j.
                    if (cableTrayPipeTapIds.Contains(cableTrayPipeTap2.Id)) continue;
                    var cableTrayPipeTapConnectors2 = ConnectorExtensions.GetConnectors(cableTrayPipeTap2).Where(c => !c.IsConnected).ToList();
                    foreach (var item1 in cableTrayPipeTapConnectors)
                    {
                        // Stops at the first open connector of fitting i that joins any open
                        // connector of fitting j, and marks both fittings as matched.
                        if (ConnectorExtensions.ConnectFirstCompatible(item1, cableTrayPipeTapConnectors2))
                        {
                            ignore.Add(cableTrayPipeTap.Id);
                            ignore.Add(cableTrayPipeTap2.Id);
                            break;
                        }
                    }
                }
            }

            // Regenerates so the IsConnected checks below see the connections made by the pairwise
            // pass.
            document.Regenerate();

            HashSet<ElementId> cableTrayToCorrect = new HashSet<ElementId>();
            foreach (var cableTrayPipeTap in cableTrayPipeTaps)
            {
                IEnumerable<Connector> cableTrayPipeTapConnectors = ConnectorExtensions.GetConnectors(cableTrayPipeTap);

                // Only fittings that still have an open connector are searched for neighbours.
                if (cableTrayPipeTapConnectors.Any(c => !c.IsConnected))
                {
                    BoundingBoxXYZ bounding = cableTrayPipeTap.get_BoundingBox(null);
                    Outline outline = new Outline(bounding.Min, bounding.Max);

                    // Finds trays and conduits whose bounds meet the fitting's model bounding box
                    // widened by 0.1 feet.
                    IList<Element> boundingElements = new FilteredElementCollector(document)
                        .WherePasses(new BoundingBoxIntersectsFilter(outline, 0.1))
                        .OfClass(typeof(CableTrayConduitBase))
                        .ToElements();

                    foreach (var item in boundingElements)
                    {
                        // Trays found near a fitting with an open connector are queued for the
                        // final pass.
                        if (item is CableTray)
                            cableTrayToCorrect.Add(item.Id);
                    }

                    // The candidate connector list is built once, before any connection is made,
                    // for all of this fitting's open connectors.
                    List<Connector> boundingElementsConnectors = boundingElements.SelectMany(x => ConnectorExtensions.GetConnectors(x))
                        .Where(device => !device.IsConnected)
                        .ToList();
                    foreach (var item in cableTrayPipeTapConnectors.Where(c => !c.IsConnected))
                    {
                        ConnectorExtensions.ConnectFirstCompatible(item, boundingElementsConnectors);
                    }
                }
            }

            // Connect the open CableTray connectors to nearby fittings
            foreach (var item in cableTrayToCorrect)
            {
                // Each queued tray's open connectors are tried against cable tray fittings whose
                // bounds lie within 0.1 feet of that connector's origin.
                var conns = ConnectorExtensions.GetConnectors(item.ToElement<CableTray>(document)).Where(c => !c.IsConnected).ToList();
                foreach (var item2 in conns)
                {
                    Outline outline = new Outline(item2.Origin, item2.Origin);

                    IEnumerable<Connector> bounding = new FilteredElementCollector(document)
                        .WherePasses(new BoundingBoxIntersectsFilter(outline, 0.1))
                        .OfCategory(BuiltInCategory.OST_CableTrayFitting)
                        .OfClass(typeof(FamilyInstance))
                        .ToElements()
                        .SelectMany(x => ConnectorExtensions.GetConnectors(x)).Where(device => !device.IsConnected);

                    // Moves on to the next tray as soon as one of its connectors has been
                    // connected.
                    if (ConnectorExtensions.ConnectFirstCompatible(item2, bounding)) break;
                }
            }

            // Commits the connections from all three passes at once.
            transaction.Commit();
        }

        /// <summary>
        /// Handler behind the shared event; a missing UI document passes null, which
        /// RemoveOverlappingTees ignores.
        /// </summary>
        private void Execute(UIApplication uiApplication)
        {
            RemoveOverlappingTees(uiApplication?.ActiveUIDocument?.Document);
        }
    }
}
