/*
 * Reads lengths, resolves run ids and neighbour ids, and steps conduit sizes for conduits and
 * other connected Revit elements. Length reading can first redirect a conduit or cable tray
 * segment to its run. GetLowestConnectedId walks a chain of two-connector elements recursively and
 * picks the smallest id in it. The size helpers go from a conduit to its ConduitType, read that
 * type's standard name from a built-in parameter, and look the name up in the document's
 * ConduitSizeSettings. The next-larger and next-smaller methods then pick a neighbouring nominal
 * diameter from that list.
 */
using System.Linq;
using Autodesk.Revit.DB;
using zalrator.WireInConduit;

namespace App.ConnectorTools
{
    internal static class ConduitExtensions
    {
        /// <summary>
        /// Prefers the curve length parameter: once that parameter object exists, its value is
        /// returned. A second fixed built-in parameter is tried only when the first is absent, and
        /// elements with neither give 0. Values are in Revit internal units.
        /// </summary>
        public static double ReadDoubleParameter(this global::Autodesk.Revit.DB.Element element)
        {
            double value = 0d;
            Autodesk.Revit.DB.Parameter lengthParameter = element.get_Parameter(global::Autodesk.Revit.DB.BuiltInParameter.CURVE_ELEM_LENGTH);
            if (lengthParameter != null)
            {
                value = lengthParameter.AsDouble();
                return value;
            }
            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter((global::Autodesk.Revit.DB.BuiltInParameter)(-1140132));
            if (parameter != null)
            {
                value = parameter.AsDouble();
            }
            return value;
        }

        public static double ReadResolvedDoubleParameter(this global::Autodesk.Revit.DB.Element element)
        {
            // For a conduit or cable tray with a valid run, the run element is measured instead of
            // the segment. If the resolved id gives no element, the original element is measured.
            Autodesk.Revit.DB.ElementId elementId = ConduitExtensions.GetRunOrElementId(element);
            Autodesk.Revit.DB.Element resolved = element.Document.GetElement(elementId);
            if (resolved != null)
            {
                element = resolved;
            }
            return ConduitExtensions.ReadDoubleParameter(element);
        }

        public static Autodesk.Revit.DB.ElementId GetRunOrElementId(this global::Autodesk.Revit.DB.Element element)
        {
            // Elements that are neither conduit nor cable tray, and segments whose RunId is null
            // or invalid, return their own id.
            Autodesk.Revit.DB.Electrical.CableTrayConduitBase cableTrayConduitBase = element as Autodesk.Revit.DB.Electrical.CableTrayConduitBase;
            if (cableTrayConduitBase == null)
            {
                return element.Id;
            }
            Autodesk.Revit.DB.ElementId runId = cableTrayConduitBase.RunId;
            if (runId != null && runId != Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                return runId;
            }
            return element.Id;
        }

        public static Autodesk.Revit.DB.ElementId GetLowestConnectedId(this global::Autodesk.Revit.DB.Element element)
        {
            System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> list = new System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>();
            ConduitExtensions.CollectConnectedIds(element, list);
            // Orders the collected ids by numeric value and takes the smallest, so a chain with
            // ids 305, 112 and 470 gives 112. When the start element does not have exactly two
            // connectors nothing is collected, and its own id is returned.
            Autodesk.Revit.DB.ElementId elementId = System.Linq.Enumerable.FirstOrDefault<Autodesk.Revit.DB.ElementId>((System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.ElementId>)System.Linq.Enumerable.OrderBy<Autodesk.Revit.DB.ElementId, long>((System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.ElementId>)list, (Autodesk.Revit.DB.ElementId x) => x.GetValue()));
            if (elementId == null)
            {
                elementId = element.Id;
            }
            return elementId;
        }

        /// <summary>
        /// Walks depth first. An element is added and its neighbours visited only if it is not yet
        /// listed and has exactly two connectors. The walk therefore stops at elements with any
        /// other connector count, and those are never included. The list doubles as the visited
        /// set, which ends cycles.
        /// </summary>
        private static void CollectConnectedIds(Autodesk.Revit.DB.Element element, System.Collections.Generic.List<Autodesk.Revit.DB.ElementId> elementIds)
        {
            if (!elementIds.Contains(element.Id) && ConnectorExtensions.GetConnectorSet(element).Size == 2)
            {
                elementIds.Add(element.Id);
                foreach (Autodesk.Revit.DB.Connector connector in ConnectorExtensions.GetRelatedConnectors(element))
                {
                    foreach (Autodesk.Revit.DB.Element connectedElement in ConnectorExtensions.GetOtherOwners(connector))
                    {
                        ConduitExtensions.CollectConnectedIds(connectedElement, elementIds);
                    }
                }
            }
        }

        public static double GetNextLargerConduitDiameter(this Autodesk.Revit.DB.Electrical.Conduit conduit)
        {
            // Picks the first size, in list order, whose nominal diameter exceeds the current
            // diameter. For example, with a current diameter of 0.0833 and sizes 0.0417, 0.0833
            // and 0.125, the result is 0.125. When no size is larger, or no sizes are found, the
            // current diameter is returned unchanged.
            double diameter = conduit.Diameter;
            Autodesk.Revit.DB.Electrical.ConduitSize conduitSize = ConduitExtensions.GetAvailableConduitSizes(conduit)
                .Where((Autodesk.Revit.DB.Electrical.ConduitSize cs) => cs.NominalDiameter > diameter)
                .FirstOrDefault<Autodesk.Revit.DB.Electrical.ConduitSize>();
            if (conduitSize != null)
            {
                diameter = conduitSize.NominalDiameter;
            }
            return diameter;
        }

        public static double GetNextSmallerConduitDiameter(this Autodesk.Revit.DB.Electrical.Conduit conduit)
        {
            double num = conduit.Diameter;
            System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize> list = ConduitExtensions.GetAvailableConduitSizes(conduit);
            // Reversing the list makes the first entry below the current diameter the nearest
            // smaller one when the size list is ascending. With no smaller size, the current
            // diameter comes back.
            list.Reverse();
            Autodesk.Revit.DB.Electrical.ConduitSize conduitSize = list.Where((Autodesk.Revit.DB.Electrical.ConduitSize cs) => cs.NominalDiameter < num)
                .FirstOrDefault<Autodesk.Revit.DB.Electrical.ConduitSize>();
            if (conduitSize != null)
            {
                num = conduitSize.NominalDiameter;
            }
            return num;
        }

        /// <summary>
        /// Returns the element id held by a fixed built-in parameter of the conduit's type, not the
        /// type id itself. Returns null when the type is not a ConduitType.
        /// </summary>
        public static Autodesk.Revit.DB.ElementId GetConduitTypeId(this Autodesk.Revit.DB.Electrical.Conduit conduit)
        {
            Autodesk.Revit.DB.Document document = conduit.Document;
            Autodesk.Revit.DB.ElementId typeId = conduit.GetTypeId();
            Autodesk.Revit.DB.Electrical.ConduitType conduitType = document.GetElement(typeId) as Autodesk.Revit.DB.Electrical.ConduitType;
            if (conduitType != null)
            {
                return ConduitExtensions.GetStandardParameterId(conduitType);
            }
            return null;
        }

        /// <summary>
        /// The value is written on the shared type element, not on this conduit, and like any Revit
        /// model change it must run inside an open transaction. Nothing happens when the type is
        /// not a ConduitType.
        /// </summary>
        public static void SetConduitTypeId(this Autodesk.Revit.DB.Electrical.Conduit conduit, Autodesk.Revit.DB.ElementId elementId)
        {
            Autodesk.Revit.DB.Document document = conduit.Document;
            Autodesk.Revit.DB.ElementId typeId = conduit.GetTypeId();
            Autodesk.Revit.DB.Electrical.ConduitType conduitType = document.GetElement(typeId) as Autodesk.Revit.DB.Electrical.ConduitType;
            if (conduitType != null)
            {
                ConduitExtensions.SetStandardParameterId(conduitType, elementId);
            }
        }

        public static Autodesk.Revit.DB.ElementId GetStandardParameterId(this Autodesk.Revit.DB.Electrical.ConduitType conduitType)
        {
            // Expects the type to carry this parameter; if get_Parameter returns null, AsElementId
            // throws.
            Autodesk.Revit.DB.Parameter parameter = conduitType.get_Parameter((global::Autodesk.Revit.DB.BuiltInParameter)(-1114113));
            return parameter.AsElementId();
        }

        public static void SetStandardParameterId(this Autodesk.Revit.DB.Electrical.ConduitType conduitType, Autodesk.Revit.DB.ElementId elementId)
        {
            Autodesk.Revit.DB.Parameter parameter = conduitType.get_Parameter((global::Autodesk.Revit.DB.BuiltInParameter)(-1114113));
            parameter.Set(elementId);
        }

        public static System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize> GetAvailableConduitSizes(this Autodesk.Revit.DB.Electrical.Conduit conduit)
        {
            // Stays empty and is returned when the conduit's type is not a ConduitType.
            System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize> list = new System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize>();
            Autodesk.Revit.DB.Document document = conduit.Document;
            Autodesk.Revit.DB.ElementId typeId = conduit.GetTypeId();
            Autodesk.Revit.DB.Electrical.ConduitType conduitType = document.GetElement(typeId) as Autodesk.Revit.DB.Electrical.ConduitType;
            if (conduitType != null)
            {
                return ConduitExtensions.GetSizesForType(document, conduitType);
            }
            return list;
        }

        private static System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize> GetConduitTypeSizes(this Autodesk.Revit.DB.Electrical.ConduitType conduitType)
        {
            return ConduitExtensions.GetSizesForType(conduitType.Document, conduitType);
        }

        private static System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize> GetSizesForType(this Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Electrical.ConduitType conduitType)
        {
            // The standard is identified by the display string of this type parameter, and that
            // string is the key into the size settings.
            string value = conduitType.get_Parameter((global::Autodesk.Revit.DB.BuiltInParameter)(-1140118)).AsValueString();
            return document.GetSizesForStandard(value);
        }

        private static System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize> GetSizesForStandard(this Autodesk.Revit.DB.Document document, string type)
        {
            System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize> result = new System.Collections.Generic.List<Autodesk.Revit.DB.Electrical.ConduitSize>();
            Autodesk.Revit.DB.Electrical.ConduitSizeSettings conduitSizeSettings = Autodesk.Revit.DB.Electrical.ConduitSizeSettings.GetConduitSizeSettings(document);
            // An unknown standard yields the empty list. For a known one, the entry with the
            // matching key is taken and its ConduitSizes are copied into a new list in their
            // enumeration order.
            if (conduitSizeSettings.DoesConduitStandardTypeExist(type))
            {
                result = System.Linq.Enumerable.ToList<Autodesk.Revit.DB.Electrical.ConduitSize>(System.Linq.Enumerable.First<Autodesk.Revit.DB.Electrical.ConduitSizes>(System.Linq.Enumerable.Select<System.Collections.Generic.KeyValuePair<string, Autodesk.Revit.DB.Electrical.ConduitSizes>, Autodesk.Revit.DB.Electrical.ConduitSizes>(System.Linq.Enumerable.Where<System.Collections.Generic.KeyValuePair<string, Autodesk.Revit.DB.Electrical.ConduitSizes>>((System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, Autodesk.Revit.DB.Electrical.ConduitSizes>>)conduitSizeSettings, (System.Collections.Generic.KeyValuePair<string, Autodesk.Revit.DB.Electrical.ConduitSizes> x) => x.Key == type), (System.Collections.Generic.KeyValuePair<string, Autodesk.Revit.DB.Electrical.ConduitSizes> x) => x.Value)));
            }
            return result;
        }
    }
}
