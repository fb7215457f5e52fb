/*
 * Finds electrical elements and instances that belong together by walking electrical systems, the
 * family instances they connect and their connectors. Matches are made on the string value of one
 * fixed built-in parameter. FindMatchingElement and the two GetMatching methods start from an
 * element or a system, reach the systems around it or its base equipment, and keep instances whose
 * parameter string equals the starting one. ToElectricalSystem and GetElectricalSystem fall back
 * to FindElectricalSystemOfEquipment, as does GetElectricalBaseEquipment. That method searches the
 * connectors of the base equipment before those of the system's members.
 */
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace App.ConnectorTools
{
    internal static class ElectricalSystemExtensions2
    {
        public static global::Autodesk.Revit.DB.Element FindMatchingElement(this global::Autodesk.Revit.DB.Element element)
        {
            // Every comparison in this method reads this one built-in parameter as a string, so
            // elements without the parameter or without a value never match.
            BuiltInParameter builtInParameter = (BuiltInParameter)(-1140110);
            // Elements passing IsCategoryEight are searched only when they have no connected
            // elements at all in the undefined domain. Elements passing IsCategorySeven are
            // searched whether connected or not.
            if (CategoryChecks.IsCategoryEight(element))
            {
                if (ConnectorExtensions.GetConnectedElementsInDomain(element, Autodesk.Revit.DB.Domain.DomainUndefined).Count == 0)
                {
                    global::Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(builtInParameter);
                    if (parameter != null && parameter.HasValue)
                    {
                        foreach (Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem in ElectricalSystemExtensions.GetElectricalSystemsOfElement(element))
                        {
                            foreach (FamilyInstance familyInstance in ElectricalSystemExtensions.GetConnectedFamilyInstances(electricalSystem))
                            {
                                // Skips the starting element itself and any sibling instance that
                                // fails IsCategoryEight, before its parameter is read.
                                if (!((object)familyInstance.Id).Equals((object)element.Id) && CategoryChecks.IsCategoryEight(familyInstance))
                                {
                                    Autodesk.Revit.DB.Parameter parameter2 = familyInstance.get_Parameter(builtInParameter);
                                    // A sibling qualifies only when its parameter string equals
                                    // the start's. Its own connected elements are then scanned,
                                    // and the first one with the same string is returned, so the
                                    // result is a neighbour of the sibling, not the sibling
                                    // itself.
                                    if (parameter2 != null && parameter2.HasValue && parameter.AsString() == parameter2.AsString())
                                    {
                                        foreach (global::Autodesk.Revit.DB.Element element2 in ConnectorExtensions.GetConnectedElementsInDomain(familyInstance, global::Autodesk.Revit.DB.Domain.DomainUndefined))
                                        {
                                            Autodesk.Revit.DB.Parameter parameter3 = element2.get_Parameter(builtInParameter);
                                            if (parameter3 != null && parameter3.HasValue && parameter.AsString() == parameter3.AsString())
                                            {
                                                return element2;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (CategoryChecks.IsCategorySeven(element))
            {
                // Same search as the branch above, but without the no-connections precondition.
                // For example, if the start and a sibling both carry the string A and the sibling
                // connects to an element carrying A, that element is returned.
                Autodesk.Revit.DB.Parameter parameter4 = element.get_Parameter(builtInParameter);
                if (parameter4 != null && parameter4.HasValue)
                {
                    foreach (Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem2 in ElectricalSystemExtensions.GetElectricalSystemsOfElement(element))
                    {
                        foreach (FamilyInstance familyInstance2 in ElectricalSystemExtensions.GetConnectedFamilyInstances(electricalSystem2))
                        {
                            if (familyInstance2.Id == element.Id || !CategoryChecks.IsCategoryEight(familyInstance2))
                            {
                                continue;
                            }
                            Autodesk.Revit.DB.Parameter parameter5 = familyInstance2.get_Parameter(builtInParameter);
                            if (parameter5 != null && parameter5.HasValue && parameter4.AsString() == parameter5.AsString())
                            {
                                foreach (global::Autodesk.Revit.DB.Element element3 in ConnectorExtensions.GetConnectedElementsInDomain(familyInstance2, global::Autodesk.Revit.DB.Domain.DomainUndefined))
                                {
                                    Autodesk.Revit.DB.Parameter parameter6 = element3.get_Parameter(builtInParameter);
                                    if (parameter6 != null && parameter6.HasValue && parameter4.AsString() == parameter6.AsString())
                                    {
                                        return element3;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no branch found a match, including for elements that fail both category
            // checks.
            return null;
        }

        /// <summary>
        /// Collects other instances fed by the same base equipment that carry the system's
        /// parameter string. It excludes the system, its own members and the base equipment.
        /// </summary>
        public static IList<FamilyInstance> GetMatchingEquipmentInstances(this MEPSystem system)
        {
            List<FamilyInstance> list = new List<FamilyInstance>();
            string value;
            // When the system has no value for the parameter, nothing is searched and the empty
            // list comes back.
            if (((global::Autodesk.Revit.DB.Element)system).TryGetParameterString(out value))
            {
                FamilyInstance baseEquipment = system.BaseEquipment;
                if (baseEquipment != null)
                {
                    foreach (global::Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem in ElectricalSystemExtensions.GetElectricalSystemsOfElement(baseEquipment))
                    {
                        foreach (FamilyInstance familyInstance in ElectricalSystemExtensions.GetConnectedFamilyInstances(electricalSystem))
                        {
                            string value2;
                            // An instance passes only if it carries the same string and does not
                            // list itself among its own connected elements. No de-duplication is
                            // done, so an instance returned by several systems of the equipment is
                            // added once per system.
                            if (system.Id != familyInstance.Id && !system.Elements.Contains(familyInstance) && baseEquipment.Id != familyInstance.Id && familyInstance.TryGetParameterString(out value2) && value == value2 && !ConnectorExtensions.GetConnectedElementsInDomain(familyInstance, global::Autodesk.Revit.DB.Domain.DomainUndefined).Contains(familyInstance))
                            {
                                list.Add(familyInstance);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Same selection as GetMatchingEquipmentInstances, but it reads the parameter directly
        /// instead of through TryGetParameterString, and it returns the instances typed as Element.
        /// </summary>
        public static IList<global::Autodesk.Revit.DB.Element> GetMatchingSystemElements(this MEPSystem system)
        {
            List<global::Autodesk.Revit.DB.Element> list = new List<global::Autodesk.Revit.DB.Element>();
            BuiltInParameter builtInParameter = (BuiltInParameter)(-1140110);
            Autodesk.Revit.DB.Parameter parameter = system.get_Parameter(builtInParameter);
            if (parameter != null && parameter.HasValue)
            {
                FamilyInstance baseEquipment = system.BaseEquipment;
                if (baseEquipment != null)
                {
                    foreach (global::Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem in ElectricalSystemExtensions.GetElectricalSystemsOfElement(baseEquipment))
                    {
                        foreach (FamilyInstance familyInstance in ElectricalSystemExtensions.GetConnectedFamilyInstances(electricalSystem))
                        {
                            // The id and membership checks run first, so excluded instances never
                            // have their parameter or connections looked up.
                            if (system.Id != familyInstance.Id && !system.Elements.Contains(familyInstance) && baseEquipment.Id != familyInstance.Id)
                            {
                                Autodesk.Revit.DB.Parameter parameter2 = familyInstance.get_Parameter(builtInParameter);
                                if (parameter2 != null && parameter2.HasValue && parameter.AsString() == parameter2.AsString() && !ConnectorExtensions.GetConnectedElementsInDomain(familyInstance, global::Autodesk.Revit.DB.Domain.DomainUndefined).Contains(familyInstance))
                                {
                                    list.Add(familyInstance);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Sets value to a string-table default before the lookup, so the out value is assigned
        /// even when false is returned. True means the parameter exists and has a value, and value
        /// then holds its AsString result.
        /// </summary>
        private static bool TryGetParameterString(this global::Autodesk.Revit.DB.Element element, out string value)
        {
            BuiltInParameter builtInParameter = (BuiltInParameter)(-1140110);
            value = global::Resources.StringTable.Text9();
            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(builtInParameter);
            if (parameter != null && parameter.HasValue)
            {
                value = parameter.AsString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for anything that is not an MEPSystem, and the system itself when it
        /// already is an ElectricalSystem. Otherwise it returns whatever
        /// FindElectricalSystemOfEquipment finds, which may also be null.
        /// </summary>
        public static Autodesk.Revit.DB.Electrical.ElectricalSystem ToElectricalSystem(this global::Autodesk.Revit.DB.Element element)
        {
            MEPSystem mEPSystem = element as MEPSystem;
            if (mEPSystem != null)
            {
                global::Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem = mEPSystem as global::Autodesk.Revit.DB.Electrical.ElectricalSystem;
                if (electricalSystem != null)
                {
                    return electricalSystem;
                }
                return mEPSystem.FindElectricalSystemOfEquipment();
            }
            return null;
        }

        /// <summary>
        /// Same resolution as ToElectricalSystem, but typed on MEPSystem, so no non-system check is
        /// needed.
        /// </summary>
        public static Autodesk.Revit.DB.Electrical.ElectricalSystem GetElectricalSystem(this MEPSystem system)
        {
            global::Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem = system as global::Autodesk.Revit.DB.Electrical.ElectricalSystem;
            if (electricalSystem != null)
            {
                return electricalSystem;
            }
            return system.FindElectricalSystemOfEquipment();
        }

        /// <summary>
        /// First returns any ElectricalSystem connected in the electrical domain to the base
        /// equipment. Only when there is none, or no base equipment, are the system's member family
        /// instances scanned in collection order. The first electrical system connected to any of
        /// them is returned, or null if none is.
        /// </summary>
        public static Autodesk.Revit.DB.Electrical.ElectricalSystem FindElectricalSystemOfEquipment(this MEPSystem system)
        {
            FamilyInstance baseEquipment = system.BaseEquipment;
            if (baseEquipment != null)
            {
                foreach (Autodesk.Revit.DB.Element element in ConnectorExtensions.GetConnectedElementsInDomain(baseEquipment, global::Autodesk.Revit.DB.Domain.DomainElectrical))
                {
                    global::Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem = element as global::Autodesk.Revit.DB.Electrical.ElectricalSystem;
                    if (electricalSystem != null)
                    {
                        return electricalSystem;
                    }
                }
            }
            // OfType skips members that are not family instances.
            foreach (FamilyInstance familyInstance in system.Elements.OfType<FamilyInstance>())
            {
                foreach (Autodesk.Revit.DB.Element element3 in ConnectorExtensions.GetConnectedElementsInDomain(familyInstance, global::Autodesk.Revit.DB.Domain.DomainElectrical))
                {
                    global::Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem2 = element3 as global::Autodesk.Revit.DB.Electrical.ElectricalSystem;
                    if (electricalSystem2 != null)
                    {
                        return electricalSystem2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the base equipment of the electrical system found for this system, not of this
        /// system itself. Returns null when no electrical system is found or it has no base
        /// equipment.
        /// </summary>
        public static FamilyInstance GetElectricalBaseEquipment(this MEPSystem system)
        {
            global::Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem = system.FindElectricalSystemOfEquipment();
            if (electricalSystem != null)
            {
                FamilyInstance baseEquipment = ((MEPSystem)electricalSystem).BaseEquipment;
                if (baseEquipment != null)
                {
                    return baseEquipment;
                }
            }
            return null;
        }
    }
}
