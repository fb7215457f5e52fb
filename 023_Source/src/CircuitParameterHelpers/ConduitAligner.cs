/*
 * Resizes a connected run of two-connector round elements to one diameter inside Revit
 * transactions. AlignElements first expands the given elements into the whole run through the
 * recursive GetConduits walk. It then clears the standard of each affected ConduitType, resizes
 * the family instances and snaps the ends of neighbouring conduits onto their connectors, restores
 * the standards and finally sets the diameter on the conduits. Every editing step shares the
 * transaction field: TransactionCreate must run first, TransactionResume commits and restarts it
 * between stages, and TransactionCommit ends it. AddConnector and UpdateConduitLocations share
 * their own state: lists of conduits and connectors plus a map from each conduit id to its
 * connectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using App.ConnectorTools;
using Resources;
using zalrator.WireInConduit;

namespace CircuitParameterHelpers
{
	class ConduitAligner
	{
		private readonly Autodesk.Revit.DB.Document document;

		/// <summary>
		/// Set by TransactionCreate; TransactionResume and TransactionCommit call Commit on it, so
		/// calling either of them before TransactionCreate throws a NullReferenceException.
		/// </summary>
		private Autodesk.Revit.DB.Transaction transaction;

		public Autodesk.Revit.DB.Document Document
		{
			get
			{
				return this.document;
			}
		}

		/// <summary>
		/// Filled by AddConnector: each conduit id maps to its connectors without duplicates, while
		/// the Conduits and Connectors lists below take every call, duplicates included.
		/// </summary>
		private Dictionary<Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.Connector>> connectorsByConduit = new Dictionary<Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.Connector>>();
		private List<Autodesk.Revit.DB.Electrical.Conduit> conduits = new List<Autodesk.Revit.DB.Electrical.Conduit>();
		private List<Autodesk.Revit.DB.Connector> connectors = new List<Autodesk.Revit.DB.Connector>();

		public ConduitAligner(Autodesk.Revit.DB.Document document)
		{
			this.document = document;
		}

		private Autodesk.Revit.DB.Transaction Transaction
		{
			get
			{
				return this.transaction;
			}
			set
			{
				this.transaction = value;
			}
		}

		private void TransactionCreate()
		{
			this.Transaction = new Transaction(this.Document);
			this.Transaction.Start(GetType().Name);
		}

		/// <summary>
		/// Commits the changes made so far and starts the same Transaction object again under the
		/// runtime type name, so the next stage runs in a fresh transaction.
		/// </summary>
		private void TransactionResume()
		{
			this.Transaction.Commit();
			this.Transaction.Start(GetType().Name);
		}

		private void TransactionCommit()
		{
			this.Transaction.Commit();
		}

		public void AlignElements(List<Autodesk.Revit.DB.Element> elements, double conduitSize)
		{
			// The parameter is replaced by the whole connected run, so every later step works on
			// all elements reached from the input, not just the input itself.
			elements = this.GetConduits(elements);
			this.TransactionCreate();

			// Distinct type ids of the elements that pass IsCategoryOne, looked up as ConduitType;
			// the parallel conduitTypeIds list below holds each type's standard parameter id at
			// the same index so it can be written back later.
			var conduitTypes =
				elements.Where((Autodesk.Revit.DB.Element element) => CategoryChecks.IsCategoryOne(element))
					.Select((Autodesk.Revit.DB.Element element) => element.GetTypeId())
					.Distinct()
					.Select(GetConduitType)
					.ToList();

			var conduitTypeIds = conduitTypes.Select((ConduitType conduitType) => ConduitExtensions.GetStandardParameterId(conduitType)).ToList();

			for (int conduitTypeIndex = 0; conduitTypeIndex < conduitTypes.Count; conduitTypeIndex++)
			{
				var conduitTypeId = conduitTypeIds[conduitTypeIndex];
				var conduitType = conduitTypes[conduitTypeIndex];
				// Only types with a real standard id are cleared to InvalidElementId; the id saved
				// in conduitTypeIds is what the restore loop puts back.
				if (conduitTypeId != null && !conduitTypeId.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))
				{
					ConduitExtensions.SetStandardParameterId(conduitType, Autodesk.Revit.DB.ElementId.InvalidElementId);
				}
			}

			// The cleared standards are committed before any family instance is resized.
			this.TransactionResume();

			foreach (var element in elements.Where((Autodesk.Revit.DB.Element element) => CategoryChecks.IsCategoryTwo(element)))
			{
				ResizeConduit(element as Autodesk.Revit.DB.FamilyInstance, conduitSize);
			}

			this.TransactionResume();

			// Restores each saved standard id after the instance resizes are committed; the
			// conduits then get the new diameter in the same final transaction.
			for (int conduitTypeIndex = 0; conduitTypeIndex < conduitTypes.Count; conduitTypeIndex++)
			{
				var conduitTypeId = conduitTypeIds[conduitTypeIndex];
				var conduitType = conduitTypes[conduitTypeIndex];
				if (conduitTypeId != null && !conduitTypeId.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))
				{
					ConduitExtensions.SetStandardParameterId(conduitType, conduitTypeId);
				}
			}

			foreach (var element in elements.Where((Autodesk.Revit.DB.Element element) => CategoryChecks.IsCategoryOne(element)))
			{
				ResizeConduit(element as Autodesk.Revit.DB.Electrical.Conduit, conduitSize);
			}
			
			this.TransactionCommit();
		}

		public List<Autodesk.Revit.DB.Element> GetConnectedElements(Autodesk.Revit.DB.Element element)
		{
			var elementList = new List<Autodesk.Revit.DB.ElementId>();
			this.GetConduits(element, elementList);
			// The ids are sorted by numeric value before they are turned into elements, so the
			// result does not depend on the order of the walk.
			return elementList.OrderBy(elementId => elementId.GetValue()).Select(GetElement).ToList();
		}

		private List<Autodesk.Revit.DB.Element> GetConduits(List<Autodesk.Revit.DB.Element> elements)
		{
			var elementList = new List<Autodesk.Revit.DB.ElementId>();
			foreach (var element in elements)
			{
				GetConduits(element, elementList);
			}

			return elementList.Select(GetElementFromId).ToList();
		}

		/// <summary>
		/// Depth-first walk: an element joins the result only if its connector set holds exactly
		/// two connectors and its first and last round connectors share a radius. The walk then
		/// continues through each round connector's other owners, and the Contains check on entry
		/// stops cycles and repeats.
		/// </summary>
		private void GetConduits(Autodesk.Revit.DB.Element element, List<Autodesk.Revit.DB.ElementId> result)
		{
			if (result.Contains(element.Id)) return;

			if (ConnectorExtensions.GetConnectorSet(element).Size != 2) return;
			var connectors = ConnectorExtensions.GetRoundConnectors(element);

			// An element with no round connectors still passes the radius test and is added, but
			// the walk does not continue from it.
			if (connectors.Any())
			{
				if (connectors.First().Radius != connectors.Last().Radius) return;
			}

			result.Add(element.Id);

			foreach (var connector in connectors)
			{
				foreach (var connectedElement in ConnectorExtensions.GetOtherOwners(connector))
				{
					GetConduits(connectedElement, result);
				}
			}
		}

		/// <summary>
		/// Dispatches on the two category tests; an element that passes neither is left unchanged.
		/// </summary>
		private void ResizeConduit(Autodesk.Revit.DB.Element element, double conduitSize)
		{
			if (CategoryChecks.IsCategoryOne(element))
			{
				ResizeConduit(element as Autodesk.Revit.DB.Electrical.Conduit, conduitSize);
				return;
			}

			if(CategoryChecks.IsCategoryTwo(element))
			{
				ResizeConduit(element as Autodesk.Revit.DB.FamilyInstance, conduitSize);
			}
		}

		private void ResizeConduit(Autodesk.Revit.DB.Electrical.Conduit conduit, double conduitSize)
		{
			ParameterExtensions.SetBuiltInParameterValue(conduit, BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM, conduitSize);
		}

		/// <summary>
		/// For each round connector, sets the diameter and the radius, which is half the size (0.1
		/// gives 0.05). It then moves the nearer end of each connected conduit onto the connector
		/// origin. A failure on one connector is logged with the instance id, and the loop goes on
		/// to the next connector.
		/// </summary>
		private void ResizeConduit(Autodesk.Revit.DB.FamilyInstance familyInstance, double conduitSize)
		{
			var connectors = ConnectorExtensions.GetRoundConnectors(familyInstance);
			foreach (var connector in connectors)
			{
				try
				{
					ConnectorExtensions.TrySetConnectorDouble(connector, BuiltInParameter.CONNECTOR_DIAMETER, conduitSize);
					ConnectorExtensions.TrySetConnectorDouble(connector, BuiltInParameter.CONNECTOR_RADIUS, conduitSize / 2);

					foreach (var connectedElement in ConnectorExtensions.GetOtherOwners(connector))
					{
						if (connectedElement is Autodesk.Revit.DB.Electrical.Conduit conduit)
						{
							if (conduit.Location is Autodesk.Revit.DB.LocationCurve locationCurve)
							{
								// Commits the pending size change before the conduit curve is read
								// and moved; the move itself is committed right after.
								this.TransactionResume();
								var curve = locationCurve.Curve;
								var p1 = curve.GetEndPoint(0);
								var p2 = curve.GetEndPoint(1);

								// The farther end stays fixed. If p1 lies 3 units from the origin
								// and p2 lies 0.5, p2 is replaced; on a tie p1 is replaced.
								if (p1.DistanceTo(connector.Origin) > p2.DistanceTo(connector.Origin))
								{
									p2 = connector.Origin;
								}
								else
								{
									p1 = connector.Origin;
								}

								var newLine = Autodesk.Revit.DB.Line.CreateBound(p1, p2);
								locationCurve.Curve = newLine;
								this.TransactionResume();
							}
						}
					}
				}
				catch (Exception ex)
				{
					Log.WriteLine($"{familyInstance.Id}{StringTable.Text30()}{ex.Message}");
				}
			}
		}

		private Dictionary<Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.Connector>> ConnectorsByConduit
		{
			get
			{
				return this.connectorsByConduit;
			}
			set
			{
				this.connectorsByConduit = value;
			}
		}
		
		private List<Autodesk.Revit.DB.Electrical.Conduit> Conduits
		{
			get
			{
				return this.conduits;
			}
			set
			{
				this.conduits = value;
			}
		}

		private List<Autodesk.Revit.DB.Connector> Connectors
		{
			get
			{
				return this.connectors;
			}
			set
			{
				this.connectors = value;
			}
		}

		/// <summary>
		/// Every call appends to Conduits and Connectors, so those lists can repeat entries; the
		/// map keeps one connector list per conduit id and skips a connector that is already in it.
		/// </summary>
		private void AddConnector(Autodesk.Revit.DB.Electrical.Conduit conduit, Autodesk.Revit.DB.Connector connector)
		{
			this.Conduits.Add(conduit);
			this.Connectors.Add(connector);
			if (this.ConnectorsByConduit.ContainsKey(conduit.Id))
			{
				var list = this.ConnectorsByConduit[conduit.Id];
				if (!list.Contains(connector))
				{
					list.Add(connector);
				}
			}
			else
			{
				var list = new List<Connector>();
				list.Add(connector);
				this.ConnectorsByConduit.Add(conduit.Id, list);
			}
		}

		/// <summary>
		/// Commits pending work, restarts the transaction and rebuilds each mapped conduit's line,
		/// but only when Conduits has entries. Connectors are applied in list order against the
		/// endpoints as already updated, so a second connector can replace the end that the first
		/// one set.
		/// </summary>
		private void UpdateConduitLocations()
		{
			if (this.Conduits.Any())
			{
				this.TransactionResume();
				foreach (var item in this.ConnectorsByConduit)
				{
					if (this.Document.GetElement(item.Key) is Autodesk.Revit.DB.Electrical.Conduit conduit)
					{
						if (conduit.Location is Autodesk.Revit.DB.LocationCurve locationCurve)
						{
							var curve = locationCurve.Curve;
							var p1 = curve.GetEndPoint(0);
							var p2 = curve.GetEndPoint(1);

							foreach (var connector in item.Value)
							{
								if (p1.DistanceTo(connector.Origin) > p2.DistanceTo(connector.Origin))
								{
									p2 = connector.Origin;
								}
								else
								{
									p1 = connector.Origin;
								}
							}

							var newLine = Autodesk.Revit.DB.Line.CreateBound(p1, p2);
							locationCurve.Curve = newLine;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the id does not resolve to a ConduitType.
		/// </summary>
		private ConduitType GetConduitType(ElementId conduitTypeId)
		{
			return this.Document.GetElement(conduitTypeId) as ConduitType;
		}

		private Element GetElement(ElementId elementId)
		{
			return this.Document.GetElement(elementId);
		}

		private Element GetElementFromId(ElementId elementId1)
		{
			return this.Document.GetElement(elementId1);
		}
	}
}
