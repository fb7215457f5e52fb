/*
 * Reads length and run values of conduit and cable tray elements and steps a conduit between the
 * sizes its type allows. Sizes come from the conduit's type: the type's standard is read as a
 * display name, and that name selects the matching table in the document's ConduitSizeSettings.
 * The up and down methods search that list around the current diameter and keep the diameter when
 * nothing fits. Another pair of methods reads or writes the type's default transition parameter,
 * reached from a conduit through its type, so a write affects every conduit of that type.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo
{
    /// <summary>
    /// Util ElectricalConduit
    /// </summary>
    internal static class UtilElectricalConduit
    {
        /// <summary>
        /// Tries the curve length first and the cable tray or conduit length second. It returns the
        /// first parameter found even if its value is zero, and an element with neither gives 0.
        /// </summary>
        public static double GetElementParameterLength(this Element element)
        {
            double result = 0;
            Parameter parameter = element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
            if (parameter != null)
            {
                result = parameter.AsDouble();
                return result;
            }

            parameter = element.get_Parameter(BuiltInParameter.CABLETRAYCONDUIT_LENGTH_PARAM);
            if (parameter != null)
            {
                result = parameter.AsDouble();
                return result;
            }

            return result;
        }

        /// <summary>
        /// GetElementRunId
        /// </summary>
        /// <param name="element">Element</param>
        /// <returns>RunId or Id</returns>
        public static ElementId GetElementRunId(this Element element)
        {
            // Segments of one cable tray or conduit run share a RunId, so this groups them. Other
            // elements, or a segment without a valid run, fall back to their own Id.
            if (element is not CableTrayConduitBase cableTrayConduit)
                return element.Id;

            var result = cableTrayConduit.RunId;
            if (result != null && result != ElementId.InvalidElementId)
                return result;
            return element.Id;
        }

        public static double GetConduitDiameterUp(this Conduit conduit)
        {
            double value = conduit.Diameter;

            // Takes the first size, in table order, whose nominal diameter is larger than the
            // current one. Example: diameter 0.05 with sizes 0.04, 0.06, 0.08 gives 0.06; at the
            // largest size or with an empty table it stays 0.05.
            var conduitSizeUp = conduit.GetConduitSizes()
                .Where(c => c.NominalDiameter > value).FirstOrDefault();

            if (conduitSizeUp != null)
            {
                value = conduitSizeUp.NominalDiameter;
            }

            return value;
        }

        public static double GetConduitDiameterDown(this Conduit conduit)
        {
            double value = conduit.Diameter;

            var listSizes = conduit.GetConduitSizes();
            // List.Reverse works in place on this list, so the search below runs from the last
            // size backwards. Example: diameter 0.05 with sizes 0.04, 0.06, 0.08 is searched as
            // 0.08, 0.06, 0.04 and gives 0.04.
            listSizes.Reverse();

            var conduitSizeDown = listSizes.Where(c => c.NominalDiameter < value).FirstOrDefault();

            if (conduitSizeDown != null)
            {
                value = conduitSizeDown.NominalDiameter;
            }

            return value;
        }

        /// <summary>
        /// Null means the conduit's type is not a ConduitType; otherwise the type's default
        /// transition id is returned.
        /// </summary>
        public static ElementId? GetTransactionElementId(this Conduit conduit)
        {
            Document document = conduit.Document;
            ElementId conduitTypeId = conduit.GetTypeId();
            if(document.GetElement(conduitTypeId) is ConduitType conduitType)
            {
                return conduitType.GetTransactionElementId();
            }
            return null;
        }


        public static void SetTransactionElementId(this Conduit conduit, ElementId elementId)
        {
            Document document = conduit.Document;
            var conduitTypeId = conduit.GetTypeId();
            if (document.GetElement(conduitTypeId) is ConduitType conduitType)
                conduitType.SetTransactionElementId(elementId);
        }

        public static ElementId GetTransactionElementId(this ConduitType conduitType)
        {
            return conduitType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM).AsElementId();
        }

        /// <summary>
        /// Writes through the type's parameter, which needs an open transaction.
        /// </summary>
        public static void SetTransactionElementId(this ConduitType conduitType, ElementId elementId)
        {
            conduitType.get_Parameter(BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM).Set(elementId);
        }


        /// <summary>
        /// Get Conduit Size from the Conduit Type with dependency on the Standard
        /// </summary>
        /// <param name="conduit">Conduit Instance</param>
        /// <returns>List of ConduitSize</returns>
        public static List<ConduitSize> GetConduitSizes(this Conduit conduit)
        {
            var result = new List<ConduitSize>();
            var document = conduit.Document;
            var conduitTypeId = conduit.GetTypeId();
            if (document.GetElement(conduitTypeId) is ConduitType conduitType)
            {
                return document.GetConduitSizes(conduitType);
            }
            return result;
        }


        /// <summary>
        /// Get Conduit Size from the Conduit Type with dependency on the Standard
        /// </summary>
        /// <param name="conduitType">Conduit Type</param>
        /// <returns>List of ConduitSize</returns>
        public static List<ConduitSize> GetConduitSizes(this ConduitType conduitType)
        {
            return conduitType.Document.GetConduitSizes(conduitType);
        }

        public static List<ConduitSize> GetConduitSizes(this Document document, ConduitType conduitType)
        {
            // The standard is read as its display string, which must match a ConduitSizeSettings
            // key for any sizes to be found.
            string? standardConduitType = conduitType.get_Parameter(BuiltInParameter.RBS_CONDUIT_STANDARD_PARAM).AsValueString();
            return document.GetConduitSizes(standardConduitType);
        }

        private static List<ConduitSize> GetConduitSizes(this Document document, string? standardName)
        {
            var settings = ConduitSizeSettings.GetConduitSizeSettings(document);
            var result = new List<ConduitSize>();
            // The existence check keeps First from throwing when no key matches; an unknown
            // standard gives an empty list.
            if (settings.DoesConduitStandardTypeExist(standardName))
                result = settings
                    .Where(s => s.Key == standardName)
                    .Select(s => s.Value).First().ToList();
            return result;
        }

        private static void GetConduitSize(this Document document)
        {
            var conduitSizeSettings = ConduitSizeSettings.GetConduitSizeSettings(document);

            var result = new List<ConduitSize>();
            string standardName = "ASME B36.10 Pipe";

            if (conduitSizeSettings.DoesConduitStandardTypeExist(standardName))
                result = conduitSizeSettings
                    .Where(s => s.Key == standardName)
                    .Select(s => s.Value).First().ToList();

            foreach (KeyValuePair<string, ConduitSizes> sizeTable in conduitSizeSettings)
            {
                string key = sizeTable.Key;

                System.Diagnostics.Debug.WriteLine(key);

                foreach (ConduitSize s in sizeTable.Value)
                {
                    double value = s.NominalDiameter;

                    System.Diagnostics.Debug.WriteLine(value);
                }
            }
        }

    }
}
