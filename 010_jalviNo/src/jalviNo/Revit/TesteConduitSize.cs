/*
 * Runs conduit tests against the active Revit document. The tests resize connectors on selected
 * elements, log the positions of conduit connectors, stub short conduits out of unconnected
 * connectors, and create a test conduit from an existing conduit's type and level. The entry
 * points read the active UIDocument through the held UIApplication and wrap their work in a
 * Transaction that they start and then commit or roll back. GetConnectors supplies connector sets
 * to both the resize path and the logging path. GetAssociatedParameter maps a connector property
 * to the family parameter that drives it. Newly created conduits are joined to existing connectors
 * through the UtilConduit extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using jalviNo.Extensions;

namespace jalviNo
{
    /// <summary>
    /// These are process-wide static values, shared by any code that reads or writes them. c_id and
    /// c_level start as InvalidElementId, which callers can test before using them as ids.
    /// </summary>
    internal static class EasyConduitStatic
    {
        public static string service = "";
        public static double c_size = 0.065;
        public static ElementId c_id = ElementId.InvalidElementId;
        public static ElementId c_level = ElementId.InvalidElementId;
    }

    internal class TesteConduitSize
    {
        /// <summary>
        /// Only the UIApplication is kept, so each call reads whatever document and selection are
        /// active at that moment.
        /// </summary>
        private UIApplication uiapp;
        public TesteConduitSize(UIApplication _uiapp)
        {
            this.uiapp = _uiapp;
        }
        /// <summary>
        /// Delegates to SelectConduitSize, which gathers elements and rewrites their connector size
        /// parameters.
        /// </summary>
        public void Execute()
        {
            Document document = uiapp.ActiveUIDocument.Document;

            SelectConduitSize();
        }

        public void CreateConduitsInConnectorsExecute()
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document document = uidoc.Document;
            View view = uidoc.ActiveView;
            // Select is lazy, so GetElement runs once for Any and again for the foreach.
            var elements = uidoc.Selection.GetElementIds()
                .Select(id => document.GetElement(id));

            // With an empty selection no transaction is opened, so nothing enters the undo
            // history.
            if (elements.Any())
            {
                using var tr = new Transaction(document);
                tr.Start(nameof(CreateConduitsInConnectorsExecute));

                foreach (var element in elements)
                {
                    var connectors = element.GetConnectorCableTrayConduitRoundIsConnected(false);
                    foreach (var connector in connectors)
                    {
                        XYZ point1 = connector.Origin;
                        // The new conduit starts exactly on the connector origin and runs 0.2
                        // units outward along its BasisZ. For example, origin (1,2,3) with BasisZ
                        // (0,0,1) ends at (1,2,3.2). ConnectTo matches ends by coincident origins,
                        // so it relies on that start point.
                        XYZ point2 = connector.Origin + connector.CoordinateSystem.BasisZ * 0.2;
                        CreateConduit(document, point1, point2).ConnectTo(connector);
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Takes the first ConduitType and the first Level that the collectors return, regardless
        /// of where the connector sits. In a document with no conduit type or no level, the as-cast
        /// gives null and the .Id access throws.
        /// </summary>
        private Conduit CreateConduit(Document document, XYZ point1, XYZ point2)
        {
            var conduitType = new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfClass(typeof(ConduitType))
                .FirstElement() as ConduitType;

            Level level1 = new FilteredElementCollector(document)
                .OfClass(typeof(Level))
                .FirstElement() as Level;

            return Conduit.Create(document, conduitType.Id, point1, point2, level1.Id);
        }

        public void SelectConduitSize()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            var selection = uiapp.ActiveUIDocument.Selection;

            var ids = selection.GetElementIds();
            List<Element> elements = new();

            // With nothing preselected, the user picks exactly one element. If the pick is
            // cancelled, PickObject throws, so the code below does not run.
            if (ids.Count == 0)
            {
                var reference = selection.PickObject(ObjectType.Element);
                if (reference != null)
                {
                    var element = document.GetElement(reference.ElementId);
                    elements.Add(element);
                }
            }
            else
            {
                foreach (var id in ids)
                {
                    var element = document.GetElement(id);
                    elements.Add(element);
                }
            }

            // size feeds both parameters: the diameter gets size * 2 and the radius gets size * 1.
            // With 0.1, the diameter becomes 0.2 and the radius 0.1, which keeps the diameter at
            // twice the radius.
            var size = 0.1;
            if (elements.Count > 0)
            {
                var tr = new Transaction(document);
                tr.Start("SelectConduitSize");
                foreach (var element in elements)
                {
                    // GetConnectors returns null for anything that is not an MEP family instance,
                    // MEP system or MEP curve, and those elements are skipped.
                    var connectors = GetConnectors(element);
                    if (connectors != null)
                    {
                        foreach (Connector connector in connectors)
                        {
                            // The size is written to the family parameter that drives
                            // CONNECTOR_DIAMETER, not to the connector. A connector whose diameter
                            // is not parameter-driven yields null and is left unchanged.
                            Parameter parm = GetAssociatedParameter(element, connector, BuiltInParameter.CONNECTOR_DIAMETER);
                            if (parm != null)
                            {
                                AppLogger.Log($"\t Diameter: {parm.Id}");
                                parm.Set(size * 2);
                            }
                            // The radius lookup runs independently, so a connector driven by both
                            // parameters gets both values set.
                            Parameter radius = GetAssociatedParameter(element, connector, BuiltInParameter.CONNECTOR_RADIUS);
                            if (radius != null)
                            {
                                AppLogger.Log($"\t Radius: {radius.Id}");
                                radius.Set(size * 1);
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Follows the chain connector, then MEPFamilyConnectorInfo, then associated family
        /// parameter id, then ParameterElement, then definition, and finally the instance parameter
        /// on element. Any break in that chain returns null, and callers treat null as nothing to
        /// set.
        /// </summary>
        private Parameter GetAssociatedParameter(Element element, Connector connector, BuiltInParameter connectorParameter)
        {
            // Get the MEPFamilyConnectorInfo for the connector
            MEPFamilyConnectorInfo connectorInfo = connector.GetMEPConnectorInfo() as MEPFamilyConnectorInfo;

            if (connectorInfo == null)
            {
                // No associated family parameter information
                return null;
            }

            // Find out which family parameter drives the connector parameter
            ElementId parameterId = connectorInfo.GetAssociateFamilyParameterId(new ElementId(connectorParameter));

            if (parameterId == ElementId.InvalidElementId)
            {
                // The parameter is not driven by a family parameter
                return null;
            }

            // Get the family parameter or parameters that drive the connector parameter
            ParameterElement paramElement = element.Document.GetElement(parameterId) as ParameterElement;

            if (paramElement == null)
            {
                return null;
            }

            // Now that you've got the ElementId of the family parameter, get the parameter definition
            InternalDefinition paramDefinition = paramElement.GetDefinition() as InternalDefinition;

            // Finally get the parameter
            return element.get_Parameter(paramDefinition);
        }

        /// <summary>
        /// Checks FamilyInstance first, then MEPSystem, then MEPCurve. Null input, a family
        /// instance without an MEPModel, any other element type, or an exception while reading the
        /// manager all return null.
        /// </summary>
        private static ConnectorSet GetConnectors(Element element)
        {
            if (element == null)
                return null;
            try
            {
                if (element is FamilyInstance familyInstance && familyInstance.MEPModel is not null)
                {
                    return familyInstance.MEPModel.ConnectorManager.Connectors;
                }
                else if (element is MEPSystem mepSystem)
                {
                    return mepSystem.ConnectorManager.Connectors;
                }
                else if (element is MEPCurve mepCurve)
                {
                    return mepCurve.ConnectorManager.Connectors;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }


        public void ExecuteConduitCreate()
        {
            var document = uiapp.ActiveUIDocument.Document;

            ElementId levelId = ElementId.InvalidElementId;
            ElementId typeId = ElementId.InvalidElementId;

            // The level and type come from the first Conduit the collector returns. With no
            // conduits, both stay InvalidElementId, IsValidConduitType fails, and the transaction
            // is rolled back before anything is created.
            var conduits = new FilteredElementCollector(document)
                .OfClass(typeof(Conduit))
                .ToList();
            if (conduits.Count != 0)
            {
                var firstConduit = conduits.First() as Conduit;
                levelId = firstConduit.ReferenceLevel.Id;
                typeId = firstConduit.GetTypeId();
            }

            AppLogger.Log($"{levelId.GetValue()} {typeId.GetValue()}");

            var tr = new Transaction(document);
            tr.Start(nameof(ExecuteConduitCreate));

            // The test conduit runs along the X axis from the origin to (10, 0, 0).
            XYZ p1 = XYZ.Zero;
            XYZ p2 = new XYZ(10, 0, 0);

            if (Conduit.IsValidConduitType(document, typeId))
            {
                AppLogger.Log("IsValidConduitType");
            }
            else
            {
                // RollBack closes the transaction that was already started, so none is left open
                // on return.
                tr.RollBack();
                return;
            }

            var conduit = Conduit.Create(document, typeId, p1, p2, levelId);
            if (conduit is null)
            {
                AppLogger.Log("null");
            }
            else
            {
                AppLogger.Log($"{conduit}");
            }

            tr.Commit();
        }
        public void ExecuteShow()
        {
            Document document = uiapp.ActiveUIDocument.Document;

            // Delegates to SelectShowSize, which only logs connector positions.
            SelectShowSize();
        }

        /// <summary>
        /// Gathers elements the same way as SelectConduitSize, from the selection or a single pick,
        /// but makes no model changes.
        /// </summary>
        public void SelectShowSize()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            var selection = uiapp.ActiveUIDocument.Selection;

            var ids = selection.GetElementIds();
            List<Element> elements = new();

            if (ids.Count == 0)
            {
                var reference = selection.PickObject(ObjectType.Element);
                if (reference != null)
                {
                    var element = document.GetElement(reference.ElementId);
                    elements.Add(element);
                }
            }
            else
            {
                foreach (var id in ids)
                {
                    var element = document.GetElement(id);
                    elements.Add(element);
                }
            }

            if (elements.Count > 0)
            {
                var tr = new Transaction(document);
                tr.Start("SelectConduitSize");
                foreach (var element in elements)
                {
                    var connectors = GetConnectors(element);
                    if (connectors is null) continue;
                    foreach (Connector connector in connectors)
                    {
                        XYZ origin = connector.Origin;
                        // Connectors outside the cable tray and conduit domain, such as pipe, duct
                        // or electrical connectors, are skipped.
                        if (origin is not null && connector.Domain == Domain.DomainCableTrayConduit)
                        {
                            AppLogger.Log($"{element.Id} {XYZtoString(origin)}");
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Prints four decimals per axis, so (1.5, 0, 2.25) prints as (1.5000,0.0000,2.2500).
        /// ToString follows the current culture, so the decimal separator may be a comma.
        /// </summary>
        private string XYZtoString(XYZ point)
        {
            return $"({point.X.ToString("0.0000")},{point.Y.ToString("0.0000")},{point.Z.ToString("0.0000")})";
        }
    }
}
