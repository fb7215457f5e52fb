/*
 * Resizes connected runs of conduits and conduit fittings in a Revit document to one diameter.
 * ChangeSize expands its input through the recursive SelectRun walk. It then works inside one
 * Transaction object that is committed and restarted between phases. In order, it clears a stored
 * id on each conduit type, resizes fitting connectors and pulls the adjoining conduit ends onto
 * them, restores the ids and sets the conduit diameters. Calls must go TransactionStart, then any
 * number of TransactionCommit, then TransactionEnd.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Conduits
{
    class ConduitModify
    {
        /// <summary>
        /// Connectors recorded per conduit id, each at most once per conduit;
        /// CommitConduitConnector reads it to move conduit ends.
        /// </summary>
        Dictionary<ElementId, List<Connector>> internalDictionary = new Dictionary<ElementId, List<Connector>>();

        List<Conduit> conduits = new List<Conduit>();
        List<Connector> connectors = new List<Connector>();

        public Document document { get; }

        public ConduitModify(Document document)
        {
            this.document = document;
        }

        Transaction transaction { get; set; }

        void TransactionStart()
        {
            transaction = new Transaction(document);
            transaction.Start(GetType().Name);
        }

        /// <summary>
        /// Commits so Revit regenerates the model, then restarts the same Transaction object so
        /// later edits stay inside an open transaction.
        /// </summary>
        void TransactionCommit()
        {
            transaction.Commit();
            transaction.Start(GetType().Name);
        }

        void TransactionEnd()
        {
            transaction.Commit();
        }

        public void ChangeSize(List<Element> elements, double diameter)
        {
            // Replaces the input with its full runs, so one selected conduit also resizes its
            // neighbours up to the first branch or size change.
            elements = SelectRun(elements);
            TransactionStart();

            List<ConduitType> conduitTypes = elements.Where(e => e.IsCategoryConduit())
                .Select(e => e.GetTypeId()).Distinct().Select(e => document.GetElement(e) as ConduitType).ToList();

            // Captured before any id is cleared and kept index-aligned with conduitTypes, so the
            // restore loop puts each type's own id back.
            List<ElementId> conduitTypeTransactions = conduitTypes.Select(e => e.GetTransactionElementId()).ToList();
            for (int i = 0; i < conduitTypes.Count; i++)
            {
                var conduitTypeTransaction = conduitTypeTransactions[i];
                var conduitType = conduitTypes[i];
                if (conduitTypeTransaction != null && !conduitTypeTransaction.Equals(ElementId.InvalidElementId))
                {
                    conduitType.SetTransactionElementId(ElementId.InvalidElementId);
                }
            }
            TransactionCommit();

            foreach (var e in elements.Where(e => e.IsCategoryConduitFitting()))
            {
                ChangeSize(e as FamilyInstance, diameter);
            }
            // Ids are restored only after the resized fittings are committed, and before the
            // conduits get their new diameter.
            TransactionCommit();

            for (int i = 0; i < conduitTypes.Count; i++)
            {
                var conduitTypeTransaction = conduitTypeTransactions[i];
                var conduitType = conduitTypes[i];
                if (conduitTypeTransaction != null && !conduitTypeTransaction.Equals(ElementId.InvalidElementId))
                {
                    conduitType.SetTransactionElementId(conduitTypeTransaction);
                }
            }
            
            foreach (var e in elements.Where(e => e.IsCategoryConduit()))
            {
                ChangeSize(e as Conduit, diameter);
            }

            TransactionEnd();
        }

        /// <summary>
        /// Orders the run by element id value, so any member passed in gives the same order; a
        /// starting element that fails the connector checks yields an empty list.
        /// </summary>
        public List<Element> SelectRun(Element element)
        {
            List<ElementId> elementIds = new List<ElementId>();
            SelectRun(element, elementIds);
            return elementIds.OrderBy(e => e.GetValue()).Select(e => document.GetElement(e)).ToList();
        }

        /// <summary>
        /// One id list shared across all inputs merges overlapping runs without duplicates, in
        /// discovery order.
        /// </summary>
        List<Element> SelectRun(List<Element> elements)
        {
            List<ElementId> elementIds = new List<ElementId>();
            foreach (var element in elements)
            {
                SelectRun(element, elementIds);
            }

            return elementIds.Select(e => document.GetElement(e)).ToList();
        }

        /// <summary>
        /// Depth-first walk; the id is added before recursing, so neighbours pointing back stop at
        /// the Contains check. Example: conduit, elbow, conduit, tee gives the two conduits and the
        /// elbow, since the tee's three connectors end the run.
        /// </summary>
        private void SelectRun(Element element, List<ElementId> elementIds)
        {
            if (!elementIds.Contains(element.Id))
            {
                var connectorSet = element.GetConnectorSet();
                if (connectorSet.Size != 2) return;
                
                var connectorMEPs = element.GetConnectorRoundConnected();
                // Differing first and last radii, as on a reducer, end the run without including
                // that element.
                if (connectorMEPs.Any() && connectorMEPs.First().Radius != connectorMEPs.Last().Radius)
                    return;

                elementIds.Add(element.Id);
                foreach (var connectorMEP in connectorMEPs)
                {
                    foreach (var elementRef in connectorMEP.AllElementRefs())
                    {
                        SelectRun(elementRef, elementIds);
                    }
                }
            }
        }

        void ChangeSize(Element element, double diameter)
        {
            if(element.IsCategoryConduit()) ChangeSize(element as Conduit, diameter);
            else if(element.IsCategoryConduitFitting()) ChangeSize(element as FamilyInstance, diameter);
        }

        void ChangeSize(Conduit conduit, double diameter)
        {
            conduit.SetParameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM, diameter);
        }

        /// <summary>
        /// Needs an open transaction, since it commits around each conduit move to read regenerated
        /// geometry.
        /// </summary>
        void ChangeSize(FamilyInstance family, double diameter)
        {
            foreach (var connectorMEP in family.GetConnectorRoundConnected())
            {
                try
                {
                    connectorMEP.SetParameter(BuiltInParameter.CONNECTOR_DIAMETER, diameter);
                    // Radius is half the diameter, e.g. 0.1 gives 0.05.
                    connectorMEP.SetParameter(BuiltInParameter.CONNECTOR_RADIUS, diameter / 2);
                    foreach (var elementRef in connectorMEP.AllElementRefs())
                    {
                        if (elementRef is Conduit conduit &&
                            conduit.Location is LocationCurve locationCurve)
                        {
                            // Committing first makes the connector Origin reflect the new size.
                            TransactionCommit();
                            var curve = locationCurve.Curve;
                            XYZ p1 = curve.GetEndPoint(0);
                            XYZ p2 = curve.GetEndPoint(1);

                            // The conduit end nearer the connector snaps to its origin and the far
                            // end stays. A conduit from (0,0,0) to (10,0,0) with the connector at
                            // (10.2,0,0) has p1 10.2 away and p2 0.2 away, so p2 becomes
                            // (10.2,0,0).
                            if (p1.DistanceTo(connectorMEP.Origin) > p2.DistanceTo(connectorMEP.Origin))
                            {
                                p2 = connectorMEP.Origin;
                            }
                            else
                            {
                                p1 = connectorMEP.Origin;
                            }

                            Line line = Line.CreateBound(p1, p2);
                            locationCurve.Curve = line;
                            TransactionCommit();
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure on one connector is logged with the fitting id, and the loop
                    // continues with the next connector.
                    Log.WriteLine($"{family.Id} {e.Message}");
                }
            }
        }

        private void AddConduitConnector(Conduit conduit, Connector connector)
        {
            conduits.Add(conduit);
            connectors.Add(connector);
            if (internalDictionary.ContainsKey(conduit.Id))
            {
                var list = internalDictionary[conduit.Id];
                if (!list.Contains(connector))
                {
                    list.Add(connector);
                }

                return;
            }
            else
            {
                List<Connector> list = new List<Connector>();
                list.Add(connector);
                internalDictionary.Add(conduit.Id, list);
            }
        }

        /// <summary>
        /// After committing, moves each recorded conduit's nearer end onto each of its recorded
        /// connectors in turn; a second connector is compared against the points already moved by
        /// the first.
        /// </summary>
        private void CommitConduitConnector()
        {
            if (conduits.Any())
            {
                TransactionCommit();
                foreach (var item in internalDictionary)
                {
                    if (document.GetElement(item.Key) is Conduit conduit &&
                        conduit.Location is LocationCurve locationCurve)
                    {
                        var curve = locationCurve.Curve;
                        XYZ p1 = curve.GetEndPoint(0);
                        XYZ p2 = curve.GetEndPoint(1);

                        foreach (var connectorMEP in item.Value)
                        {
                            if (p1.DistanceTo(connectorMEP.Origin) > p2.DistanceTo(connectorMEP.Origin))
                            {
                                p2 = connectorMEP.Origin;
                            }
                            else
                            {
                                p1 = connectorMEP.Origin;
                            }
                        }

                        Line line = Line.CreateBound(p1, p2);
                        locationCurve.Curve = line;
                    }
                }
            }
        }
    }
}
