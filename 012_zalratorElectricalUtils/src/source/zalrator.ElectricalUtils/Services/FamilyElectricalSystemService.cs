/*
 * Inspects the electrical connectors of family instances to learn which electrical systems they
 * belong to and to read the voltage and pole count linked to a connector. Connectors come from the
 * instance's MEPModel connector manager. The systems an instance is in are found by following each
 * connector's AllRefs and taking the owners of the connected connectors. GetFamilyInstances uses
 * the TryGet methods to keep, from a set of ids plus their direct subcomponents, the instances
 * that have a connector of a type but no matching system, and sorts them by category and name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.ElectricalUtils.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Services
{
    /// <summary>
    /// Service for obtaining electrical systems from family instances
    /// </summary>
    public class FamilyElectricalSystemService
    {
        /// <summary>
        /// Filters like GetFamilyInstances with onlyWithoutMepSystem false, but inline. An instance
        /// must have an electrical connector of electricalSystemType even when findSwitch is set,
        /// and the result is not deduplicated by id.
        /// </summary>
        private IEnumerable<FamilyInstance> GetFamilyInstancesNone(Document document, IEnumerable<ElementId> elementIds, ElectricalSystemType electricalSystemType, bool findSwitch = false)
        {
            var familys = elementIds.Select(id => document.GetElement(id)).OfType<FamilyInstance>().ToList();
            var subComponents = familys.SelectMany(e => e.GetSubComponentIds()).Select(id => document.GetElement(id)).OfType<FamilyInstance>().ToList();
            familys.AddRange(subComponents);

            var list = new List<FamilyInstance>();

            foreach (var instance in familys)
            {
                var connectors = GetElectricalConnectors(instance);
                if (connectors.Any(e => e.ElectricalSystemType == electricalSystemType))
                {
                    // This is a lazy sequence; the connected owners are only walked when Any
                    // evaluates it below.
                    var mepSystems = connectors.SelectMany(GetConnectorOwners);

                    if (findSwitch)
                    {
                        var lightingFixtures = BuiltInCategory.OST_LightingFixtures;
                        if (instance.Category.Id == new ElementId(lightingFixtures))
                        {
                            var switchSystem = BuiltInCategory.OST_SwitchSystem;
                            if (!mepSystems.OfType<MEPSystem>().Any(e => e.Category.Id == new ElementId(switchSystem)))
                            {
                                list.Add(instance);
                            }
                        }
                    }
                    else if (!mepSystems.OfType<ElectricalSystem>().Any(e => e.SystemType == electricalSystemType))
                    {
                        list.Add(instance);
                    }
                }
            }

            return list.OrderBy(GetNameToOrder);
        }

        /// <summary>
        /// Obtain the instances of instances from the element ids
        /// </summary>
        /// <param name="document"></param>
        /// <param name="elementIds"></param>
        /// <param name="electricalSystemType"></param>
        /// <returns></returns>
        public IEnumerable<FamilyInstance> GetFamilyInstances(Document document, IEnumerable<ElementId> elementIds, ElectricalSystemType electricalSystemType, bool findSwitch = false, bool onlyWithoutMepSystem = false)
        {
            // Ids that resolve to anything other than a FamilyInstance are dropped here.
            var familys = elementIds.Select(id => document.GetElement(id)).OfType<FamilyInstance>().ToList();
            // Adds one level of nested family instances; deeper nesting is not followed. A
            // subcomponent whose id was also in elementIds appears twice until the DistinctBy at
            // the end.
            var subComponents = familys.SelectMany(e => e.GetSubComponentIds()).Select(id => document.GetElement(id)).OfType<FamilyInstance>().ToList();
            familys.AddRange(subComponents);

            var list = new List<FamilyInstance>();

            foreach (var instance in familys)
            {
                if (findSwitch)
                {
                    // Only lighting fixtures pass in switch mode. The call passes no system type,
                    // so electricalSystemType is ignored and a fixture qualifies whatever types
                    // its connectors have.
                    if (TryGetSwitchSystemInLightingFixtures(instance, out var switchSystem))
                    {
                        // A null system means the fixture is on no switch yet. Setting
                        // onlyWithoutMepSystem to true also admits fixtures that already have one,
                        // so every lighting fixture is returned.
                        if (switchSystem is null)
                        {
                            list.Add(instance);
                        }
                        else if (onlyWithoutMepSystem)
                        {
                            list.Add(instance);
                        }
                    }
                }
                else
                {
                    // TryGetElectricalSystem returns false when the instance has no electrical
                    // connector of this type, so such instances are never added.
                    if (TryGetElectricalSystem(instance, out var electricalSystem, electricalSystemType))
                    {
                        // Example: a receptacle with a PowerCircuit connector that is in no power
                        // circuit gets a null system and is added. One already in a power circuit
                        // is added only when onlyWithoutMepSystem is true.
                        if (electricalSystem is null)
                        {
                            list.Add(instance);
                        }
                        else if (onlyWithoutMepSystem)
                        {
                            list.Add(instance);
                        }
                    }
                }
            }

            // DistinctBy removes the duplicates that adding subcomponents can create, and the sort
            // uses the key from GetNameToOrder.
            return list.DistinctBy(e => e.Id).OrderBy(GetNameToOrder);
        }

        /// <summary>
        /// Try Get ElectricalSystem using ElectricalSystemType
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="electricalSystem"></param>
        /// <param name="electricalSystemType"></param>
        /// <returns></returns>
        public bool TryGetElectricalSystem(FamilyInstance familyInstance, out ElectricalSystem electricalSystem, ElectricalSystemType electricalSystemType)
        {
            electricalSystem = null;

            var connectors = GetElectricalConnectors(familyInstance);
            // Returns false without looking at systems when no electrical connector carries the
            // requested type.
            if (!connectors.Any(e => e.ElectricalSystemType == electricalSystemType)) { return false; }

            // Owners are gathered from every electrical connector of the instance, not only those
            // of the requested type. The first ElectricalSystem with a matching SystemType is
            // chosen. A true result with a null system means there is a matching connector but no
            // matching system.
            var mepSystems = connectors.SelectMany(GetConnectorOwners);
            electricalSystem = mepSystems.OfType<ElectricalSystem>().FirstOrDefault(e => e.SystemType == electricalSystemType);

            return true;
        }

        /// <summary>
        /// Try Get a electrical switch system
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="mepSystem"></param>
        /// <param name="electricalSystemType"></param>
        /// <returns></returns>
        public bool TryGetSwitchSystemInLightingFixtures(FamilyInstance familyInstance, out MEPSystem mepSystem, ElectricalSystemType electricalSystemType = ElectricalSystemType.UndefinedSystemType)
        {
            mepSystem = null;
            var lightingFixtures = BuiltInCategory.OST_LightingFixtures;
            var switchSystem = BuiltInCategory.OST_SwitchSystem;
            // Any category other than Lighting Fixtures returns false, so callers skip the
            // instance entirely.
            if (familyInstance.Category.Id != new ElementId(lightingFixtures)) return false;

            var connectors = GetElectricalConnectors(familyInstance);
            // The connector-type check runs only when a type other than UndefinedSystemType is
            // passed.
            if (electricalSystemType != ElectricalSystemType.UndefinedSystemType && !connectors.Any(e => e.ElectricalSystemType == electricalSystemType)) return false;

            var mepSystems = connectors.SelectMany(GetConnectorOwners);

            // Switch systems are recognised by category, not by system type. A true result with a
            // null system means a lighting fixture that is on no switch.
            mepSystem = mepSystems.OfType<MEPSystem>().FirstOrDefault(e => e.Category.Id == new ElementId(switchSystem));

            return true;
        }

        /// <summary>
        /// Try Get a electrical switch system in Lighting Devices
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="mepSystem"></param>
        /// <param name="electricalSystemType"></param>
        /// <returns></returns>
        public bool TryGetSwitchSystemInLightingDevices(FamilyInstance familyInstance, out MEPSystem mepSystem, ElectricalSystemType electricalSystemType = ElectricalSystemType.UndefinedSystemType)
        {
            mepSystem = null;
            var lightingDevices = BuiltInCategory.OST_LightingDevices;
            var switchSystem = BuiltInCategory.OST_SwitchSystem;
            // Same contract as the lighting-fixture variant, applied to the Lighting Devices
            // category.
            if (familyInstance.Category.Id != new ElementId(lightingDevices)) return false;

            // Unlike the fixture variant, this examines only connectors whose Domain is
            // DomainUndefined.
            var connectors = GetConnectors(familyInstance, Domain.DomainUndefined);
            if (electricalSystemType != ElectricalSystemType.UndefinedSystemType && !connectors.Any(e => e.ElectricalSystemType == electricalSystemType)) return false;

            var mepSystems = connectors.SelectMany(GetConnectorOwners);

            mepSystem = mepSystems.OfType<MEPSystem>().FirstOrDefault(e => e.Category.Id == new ElementId(switchSystem));

            return true;
        }

        /// <summary>
        /// Category is null-checked, so an instance without a category sorts by its name with a
        /// leading space.
        /// </summary>
        private string GetNameToOrder(FamilyInstance instance) => $"{instance.Category?.Name} {instance.Name}";

        /// <summary>
        /// Try Get voltage and number of poles
        /// </summary>
        /// <param name="document"></param>
        /// <param name="elementIds"></param>
        /// <param name="voltage"></param>
        /// <param name="numberOfPoles"></param>
        /// <returns></returns>
        public bool TryGetVoltageAndNumberOfPoles(Document document, IEnumerable<ElementId> elementIds, out string voltage, out string numberOfPoles)
        {
            voltage = string.Empty;
            numberOfPoles = string.Empty;

            // Only the given ids are examined; subcomponents are not added here.
            var familyInstances = elementIds.Select(id => document.GetElement(id)).OfType<FamilyInstance>().ToList();

            foreach (var familyInstance in familyInstances)
            {
                if (TryGetVoltageAndNumberOfPoles(familyInstance, out var tempVoltage, out var tempNumberOfPoles))
                {
                    // Values are compared as strings with CompareTo, so the lexically greatest
                    // wins. For example, between "277" and "1000" the result is "277", because '2'
                    // sorts after '1'. The first non-empty value always beats the initial empty
                    // string.
                    if (!string.IsNullOrEmpty(tempVoltage) && tempVoltage.CompareTo(voltage) > 0)
                    {
                        voltage = tempVoltage;
                    }
                    if (!string.IsNullOrEmpty(tempNumberOfPoles) && tempNumberOfPoles.CompareTo(numberOfPoles) > 0)
                    {
                        numberOfPoles = tempNumberOfPoles;
                    }
                }
            }
            // True when at least one instance supplied a non-empty voltage or pole count.
            return !string.IsNullOrEmpty(voltage) || !string.IsNullOrEmpty(numberOfPoles);
        }

        private bool TryGetVoltageAndNumberOfPoles(FamilyInstance familyInstance, out string voltage, out string numberOfPoles)
        {
            voltage = null;
            numberOfPoles = null;

            // Only the first electrical connector is read, so an instance with several electrical
            // connectors reports that connector's values.
            var connector = GetElectricalConnectors(familyInstance).FirstOrDefault();
            if (connector != null)
            {
                voltage = GetAssociatedParameter(connector, BuiltInParameter.RBS_ELEC_VOLTAGE)?.AsValueString();
                numberOfPoles = GetAssociatedParameter(connector, BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES)?.AsValueString();
                // Returns true whenever a connector exists, even if both values stay null. The
                // caller ignores null and empty values.
                return true;
            }
            return false;
        }

        private Parameter GetAssociatedParameter(Connector connector, BuiltInParameter connectorParameter)
        {
            var mepFamilyConnectorInfo = connector.GetMEPConnectorInfo() as MEPFamilyConnectorInfo;
            // If the connector info is not an MEPFamilyConnectorInfo, there is no family parameter
            // link to follow and null is returned.
            if (mepFamilyConnectorInfo is null) return null;

            var id = mepFamilyConnectorInfo.GetAssociateFamilyParameterId(new ElementId(connectorParameter));
            // InvalidElementId means no family parameter is associated with this connector
            // property.
            if (id == ElementId.InvalidElementId) return null;

            var element = connector.Owner;
            // The ParameterElement is resolved in the owner's document and then read from the
            // owner element by its definition. The value is therefore the instance's parameter,
            // not one stored on the connector.
            var parameterElement = element.Document.GetElement(id) as ParameterElement;
            if (parameterElement is null) return null;

            var internalDefinition = parameterElement.GetDefinition();
            return element.get_Parameter(internalDefinition);
        }

        private IEnumerable<Connector> GetElectricalConnectors(FamilyInstance familyInstance) => GetConnectors(familyInstance, Domain.DomainElectrical);
        /// <summary>
        /// Filters by exact domain equality, so passing DomainUndefined returns only
        /// undefined-domain connectors, not all of them.
        /// </summary>
        private IEnumerable<Connector> GetConnectors(FamilyInstance familyInstance, Domain domain) => GetConnectors(familyInstance).Where(e => e.Domain == domain);
        private IEnumerable<Connector> GetConnectors(FamilyInstance familyInstance)
        {
            // Instances without an MEPModel or a connector manager yield an empty list instead of
            // null, so callers can always enumerate the result.
            var mepModel = familyInstance.MEPModel;
            if (mepModel is not null)
            {
                if (mepModel.ConnectorManager is not null)
                {
                    var connectors = mepModel.ConnectorManager.Connectors;
                    return connectors.OfType<Connector>();
                }
            }
            return new List<Connector>();
        }

        /// <summary>
        /// AllRefs holds the connectors this one is joined to. Their owners are the elements on the
        /// other side, such as the systems the instance is part of. OfType turns the non-generic
        /// set into a typed sequence.
        /// </summary>
        private IEnumerable<Element> GetConnectorOwners(Connector connector) => connector.AllRefs.OfType<Connector>().Select(e => e.Owner);
    }
}
