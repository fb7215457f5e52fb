/*
 * Extension methods that link lighting elements to their switches and map an MEP system to an
 * electrical system in Revit. Switch lookups compare string values of the
 * RBS_ELEC_PANEL_WIRE_SWITCH_ID parameter. The starting element's or system's value is read, the
 * elements of related electrical systems are scanned, and those carrying the same value are
 * returned. The mapping methods return the system directly when it already is an ElectricalSystem.
 * Otherwise they search the electrical-domain connector elements of the base equipment, and then
 * those of each member family instance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static class UtilElectricalSwitch
    {
        #region MEPSystem

        /// <summary>
        /// Returns one switch element for a lighting device or fixture, or null. It reads the
        /// element's switch ID and walks every element of each system from GetElectricalSystem.
        /// Among these it picks other lighting devices with the same ID, then returns the first of
        /// their connector elements from GetConnectorElements that carries that ID too. The two
        /// branches differ only in their precondition: a lighting device must have no connector
        /// elements, while a fixture is searched regardless.
        /// </summary>
        public static Element GetLightingSwitchElement(this Element element)
        {
            var parameter = BuiltInParameter.RBS_ELEC_PANEL_WIRE_SWITCH_ID;
            if (element.IsCategoryLightingDevices())
            {
                if (element.GetConnectorElements(Domain.DomainUndefined).Count == 0)
                {
                    var myCircuitSwitchingID = element.get_Parameter(parameter);
                    if (myCircuitSwitchingID != null && myCircuitSwitchingID.HasValue)
                    {
                        foreach (var electricalSystem in element.GetElectricalSystem())
                        {
                            foreach (var electricalDevice in electricalSystem.GetElectricalElements())
                            {
                                // Skips the starting element itself and anything outside the
                                // lighting devices category, so only peer devices are candidates.
                                if(!electricalDevice.Id.Equals(element.Id) && electricalDevice.IsCategoryLightingDevices())
                                {
                                    var electricalCircuitSwitchingID = electricalDevice.get_Parameter(parameter);
                                    if(electricalCircuitSwitchingID != null && electricalCircuitSwitchingID.HasValue)
                                    {
                                        // IDs are compared as strings with ==, which is ordinal
                                        // and case-sensitive.
                                        if (myCircuitSwitchingID.AsString() == electricalCircuitSwitchingID.AsString())
                                        {
                                            foreach (var elementSwitch in electricalDevice.GetConnectorElements(Domain.DomainUndefined))
                                            {
                                                var idElement = elementSwitch.get_Parameter(parameter);
                                                if (idElement != null && idElement.HasValue)
                                                {
                                                    if (myCircuitSwitchingID.AsString() == idElement.AsString())
                                                    {
                                                        return elementSwitch;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (element.IsCategoryLightingFixtures())
            {
                var myCircuitSwitchingID = element.get_Parameter(parameter);
                if (myCircuitSwitchingID != null && myCircuitSwitchingID.HasValue)
                {
                    foreach (var electricalSystem in element.GetElectricalSystem())
                    {
                        foreach (var electricalFixture in electricalSystem.GetElectricalElements())
                        {
                            if(!electricalFixture.Id.Equals(element.Id) && electricalFixture.IsCategoryLightingDevices())
                            {
                                var electricalCircuitSwitchingID = electricalFixture.get_Parameter(parameter);
                                if(electricalCircuitSwitchingID != null && electricalCircuitSwitchingID.HasValue)
                                {
                                    if (myCircuitSwitchingID.AsString() == electricalCircuitSwitchingID.AsString())
                                    {
                                        foreach (var elementSwitch in electricalFixture.GetConnectorElements(Domain.DomainUndefined))
                                        {
                                            var idElement = elementSwitch.get_Parameter(parameter);
                                            if (idElement != null && idElement.HasValue)
                                            {
                                                if (myCircuitSwitchingID.AsString() == idElement.AsString())
                                                {
                                                    return elementSwitch;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the element matches neither category, its switch ID has no value, or no
            // matching connector element exists.
            return null;
        }

        /// <summary>
        /// Collects the elements that share this system's switch ID. Starting from the base
        /// equipment, it scans the elements of each of the equipment's electrical systems. It adds
        /// each remaining element whose switch ID equals the system's. Returns an empty list, never
        /// null, when the system has no switch ID or no base equipment. The list is not
        /// deduplicated across systems.
        /// </summary>
        public static IList<FamilyInstance> GetLightingSwitchElements(this MEPSystem mepSystem)
        {
            var switchElements = new List<FamilyInstance>();
            
            if(mepSystem.GetSwitchID(out string id))
            {
                var baseEquipment = mepSystem.BaseEquipment;
                if (baseEquipment != null)
                {
                    foreach (var electricalSystem in baseEquipment.GetElectricalSystem())
                    {
                        foreach (var electricalElement in electricalSystem.GetElectricalElements())
                        {
                            // These three skips keep the system itself, its member elements and
                            // its base equipment out of the result.
                            if (mepSystem.Id == electricalElement.Id)
                                continue;
                            if (mepSystem.Elements.Contains(electricalElement))
                                continue;
                            if (baseEquipment.Id == electricalElement.Id)
                                continue;

                            if (electricalElement.GetSwitchID(out string idElement))
                            {
                                if(id == idElement)
                                {
                                    // An element is added only if it is not listed among its own
                                    // connector elements.
                                    if(!electricalElement.GetConnectorElements(Domain.DomainUndefined).Contains(electricalElement))
                                    switchElements.Add(electricalElement);
                                }
                            }
                        }
                    }
                }
            }

            return switchElements;
        }

        /// <summary>
        /// Runs the same search as GetLightingSwitchElements, but reads the switch parameter inline
        /// instead of through GetSwitchID and returns plain Element instances. A missing or
        /// valueless parameter on the system yields an empty list.
        /// </summary>
        public static IList<Element> GetLightingSwitchElementsOld(this MEPSystem mepSystem)
        {
            var switchElements = new List<Element>();
            var parameter = BuiltInParameter.RBS_ELEC_PANEL_WIRE_SWITCH_ID;
            var myCircuitSwitchingID = mepSystem.get_Parameter(parameter);
            if (myCircuitSwitchingID != null && myCircuitSwitchingID.HasValue)
            {
                var baseEquipment = mepSystem.BaseEquipment;
                if (baseEquipment != null)
                {
                    foreach (var electricalSystem in baseEquipment.GetElectricalSystem())
                    {
                        foreach (var electricalFixture in electricalSystem.GetElectricalElements())
                        {
                            if (mepSystem.Id == electricalFixture.Id)
                                continue;
                            if (mepSystem.Elements.Contains(electricalFixture))
                                continue;
                            if (baseEquipment.Id == electricalFixture.Id)
                                continue;

                            var electricalCircuitSwitchingID = electricalFixture.get_Parameter(parameter);
                            if (electricalCircuitSwitchingID != null && electricalCircuitSwitchingID.HasValue)
                            {
                                if (myCircuitSwitchingID.AsString() == electricalCircuitSwitchingID.AsString())
                                {
                                    if(!electricalFixture.GetConnectorElements(Domain.DomainUndefined).Contains(electricalFixture))
                                        switchElements.Add(electricalFixture);
                                }
                            }
                        }
                    }
                }
            }

            return switchElements;
        }

        /// <summary>
        /// Reads the switch ID parameter into id and reports whether it has a value. On false, id
        /// is the empty string, so callers must check the return value before comparing IDs. On
        /// true, id is whatever AsString returns.
        /// </summary>
        static bool GetSwitchID(this Element element, out string id)
        {
            var parameter = BuiltInParameter.RBS_ELEC_PANEL_WIRE_SWITCH_ID;
            id = "";
            var myCircuitSwitchingID = element.get_Parameter(parameter);
            if (myCircuitSwitchingID != null && myCircuitSwitchingID.HasValue)
            {
                id = myCircuitSwitchingID.AsString();
                return true;
            }
            return false;
        }

        #endregion

        #region MEPSystem To Electrical

        /// <summary>
        /// Accepts any element. Anything that is not an MEPSystem yields null; otherwise this
        /// behaves like the MEPSystem overload.
        /// </summary>
        public static ElectricalSystem GetMEPSystemToElectricalSystem(this Element element)
        {
            if(element is MEPSystem mepSystem)
            {
                if (mepSystem is ElectricalSystem electricalSystem)
                    return electricalSystem;
                else
                    return mepSystem.GetLightingSwitchElectricalSystem();
            }
            
            return null;
        }

        public static ElectricalSystem GetMEPSystemToElectricalSystem(this MEPSystem mepSystem)
        {
            // An ElectricalSystem is returned unchanged. Any other MEPSystem is resolved through
            // GetLightingSwitchElectricalSystem, which may return null.
            if(mepSystem is ElectricalSystem electricalSystem)
                return electricalSystem;
            
            return mepSystem.GetLightingSwitchElectricalSystem();
        }

        /// <summary>
        /// Finds an electrical system for a non-electrical MEP system. The base equipment's
        /// electrical-domain connector elements are searched first, and the first ElectricalSystem
        /// among them wins. The system's member family instances are searched in order only when
        /// that finds nothing or there is no base equipment. Returns null when neither search finds
        /// one.
        /// </summary>
        public static ElectricalSystem GetLightingSwitchElectricalSystem(this MEPSystem mepSystem)
        {
            var baseEquipment = mepSystem.BaseEquipment;
            if (baseEquipment != null)
            {
                foreach (var element in UtilConnector.GetConnectorElements(baseEquipment, Domain.DomainElectrical))
                {
                    if(element is ElectricalSystem electricalSystem)
                        return electricalSystem;
                }
            }

            // OfType skips members that are not family instances.
            foreach (var elementBase in mepSystem.Elements.OfType<FamilyInstance>())
            {
                foreach (var element in UtilConnector.GetConnectorElements(elementBase, Domain.DomainElectrical))
                {
                    if(element is ElectricalSystem electricalSystem)
                        return electricalSystem;
                }
            }

            
            return null;
        }

        /// <summary>
        /// Returns the base equipment of the electrical system found by
        /// GetLightingSwitchElectricalSystem. Returns null when no system is found or that system
        /// has no base equipment.
        /// </summary>
        public static FamilyInstance GetLightingSwitchElectricalSystemEquipament(this MEPSystem mepSystem)
        {
            var mepSystemElectricalSystem = mepSystem.GetLightingSwitchElectricalSystem();
            if (mepSystemElectricalSystem != null)
            {
                var baseEquipment = mepSystemElectricalSystem.BaseEquipment;
                if (baseEquipment != null)
                    return baseEquipment;
            }


            return null;
        }
        #endregion
    }
}
