/*
 * Reads Revit's conduit size settings. ShowConduitSizeSettings logs every size standard, with each
 * nominal diameter both formatted and raw. GetSizes finds the size-standard element named on a
 * conduit's type, takes its Name, and has GetConduitSize match that name against the settings
 * keys.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace jalviNo
{
    internal static class UtilElectricalConduitSize
    {
        public static void ShowConduitSizeSettings(this Document document)
        {
            ConduitSizeSettings conduitSizeSettings = ConduitSizeSettings.GetConduitSizeSettings(document);
            var iterator = conduitSizeSettings.GetConduitSizeSettingsIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                var item = iterator.Current;
                var key = item.Key;
                var conduitSizes = item.Value;

                var itCT = conduitSizes.GetConduitSizesIterator();
                itCT.Reset();
                while (itCT.MoveNext())
                {
                    var sz = itCT.Current;
                    double nominalDiameter = sz.NominalDiameter;
                    // Each size is logged as the standard name, then the text formatted by the
                    // document's units, then the raw internal value.
                    string unitNominalDiameter = document.UnitsElectricalFormatConduitSize(nominalDiameter);
                    AppLogger.Log($"{key} - {unitNominalDiameter} - {nominalDiameter}");
                }
            }
        }

        /// <summary>
        /// Copies the sizes of the first standard whose key equals name exactly, with
        /// case-sensitive comparison. An unknown name gives an empty list.
        /// </summary>
        private static List<ConduitSize> GetConduitSize(this Document document, string name)
        {
            var sizes = new List<ConduitSize>();

            ConduitSizeSettings settings = ConduitSizeSettings.GetConduitSizeSettings(document);

            settings.Where(c => c.Key == name).FirstOrDefault();

            foreach (var item in settings)
            {
                if (item.Key == name)
                {
                    foreach (var sz in item.Value)
                    {
                        sizes.Add(sz);
                    }
                    break;
                }
            }

            return sizes;
        }

        /// <summary>
        /// With an unknown name, FirstOrDefault yields a default pair whose Value is null, and
        /// ToList then throws.
        /// </summary>
        private static List<ConduitSize> GetConduitSize2(this Document document, string name)
        {
            var result = new List<ConduitSize>();

            var sizes = ConduitSizeSettings.GetConduitSizeSettings(document)
                 .Where(c => c.Key == name)
                 .FirstOrDefault().Value
                 .ToList();

            return sizes;
        }

        /// <summary>
        /// Returns null when the type lacks the size-standard parameter. A standard with no sizes
        /// returns an empty list.
        /// </summary>
        public static List<double> GetSizes(this Conduit conduit)
        {
            Document document = conduit.Document;

            //Conduit ConduitType
            Parameter conduitSizeTypeName = document.GetElement(conduit.GetTypeId()).get_Parameter(BuiltInParameter.CONDUIT_CABLE_TRAY_SIZE_TYPE);

            if (conduitSizeTypeName is not null)
            {
                ElementId idConduitSizeTypeName = conduitSizeTypeName.AsElementId();

                string conduitSizeName = document.GetElement(idConduitSizeTypeName).Name;
                return GetConduitSize(document, conduitSizeName).Select(size => size.NominalDiameter).ToList();
            }
            return null;
        }
    }
}
