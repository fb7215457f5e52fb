/*
 * Locates electrical load: each element becomes a LoadLocation from its bounding box centre and
 * apparent load, and several are folded into one load-weighted point. Loads come from parsing the
 * displayed apparent load parameter in document units. FormatLoad turns a value back into text in
 * those units.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System.Collections.Generic;
using System;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ElectricalLoadLocationService
    {
        public LoadLocation GetLoadLocation(IEnumerable<Element> elements)
        {
            var locations = elements.Select(e => LoadLocation.New(e));
            // An empty input returns null rather than a zero load.
            if (locations.Any())
            {
                return locations.Aggregate(LoadLocation.Aggregate);
            }
            return null;
        }
        public LoadLocation GetLoadLocation(Element element)
        {
            if (element is null)
                return null;

            return LoadLocation.New(element);
        }
        private static ForgeTypeId ApparentPower = SpecTypeId.ApparentPower;
        public class LoadLocation
        {
            public static LoadLocation New(Element element)
            {
                var load = new LoadLocation();

                // The centre is taken from the outermost parent of nested family instances; with
                // no bounding box the location stays at the origin.
                var box = GetSuperComponent(element).get_BoundingBox(null);
                if (box is object)
                {
                    var center = (box.Max + box.Min) / 2;
                    load.Location = center;
                }

                if (TryGetLoadValue(element, out var value))
                {
                    load.Load = value;
                }
                return load;
            }
            /// <summary>
            /// Example: 10 at (0,0,0) and 30 at (10,0,0) give load 40 at (7.5,0,0). With zero total
            /// load it uses the midpoint, so folding zero loads at x = 0, 4, 8 gives 2 and then 5.
            /// </summary>
            public static LoadLocation Aggregate(LoadLocation a, LoadLocation b)
            {
                var load = new LoadLocation();
                load.Load = a.Load + b.Load;
                if (load.Load != 0)
                {
                    load.Location = ((a.Location * a.Load) + (b.Location * b.Load)) / load.Load;
                }
                else
                {
                    load.Location = (a.Location + b.Location) / 2;
                }
                return load;
            }
            public double Load { get; set; }
            public XYZ Location { get; set; } = XYZ.Zero;
        }

        public static bool TryGetLoadValue(Element element, out double value)
        {
            value = 0;

            // Elements without this parameter report false with a value of 0.
            var parameter = element.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_APPARENT_LOAD_PARAM);
            if (parameter is null)
                return false;

            string GetLoadFromElectricalData(Parameter parameterData)
            {
                // Only the text after the last '-' in the formatted value is kept for parsing.
                return parameterData.AsValueString().Split('-').LastOrDefault();
            }

            var valueLoad = GetLoadFromElectricalData(parameter);
            // Parses with the document's units for apparent power, the same spec FormatLoad writes
            // with.
            if (UnitFormatUtils.TryParse(element.Document.GetUnits(), ApparentPower, valueLoad, out value))
            {
                return true;
            }

            return false;
        }
        public static string FormatLoad(Units units, double value)
        {
            var usePlusPrefix = false;
            return UnitFormatUtils.Format(units, ApparentPower, value, usePlusPrefix);
        }
        public static string FormatLoad(Document document, double value)
        {
            return FormatLoad(document.GetUnits(), value);
        }

        private static Element GetSuperComponent(Element element)
        {
            if (element is FamilyInstance familyInstance)
            {
                if (familyInstance.SuperComponent is Element superComponent)
                {
                    return GetSuperComponent(superComponent);
                }
            }
            return element;
        }
    }
}
