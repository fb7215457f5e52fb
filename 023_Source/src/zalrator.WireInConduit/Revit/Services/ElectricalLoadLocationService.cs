/*
 * Reads electrical load values from elements and combines them into one load-weighted centre
 * point. Each element becomes a LoadLocation from two parts: the bounding-box centre of its
 * outermost parent family instance, and its parsed load parameter. Several LoadLocations are
 * folded pairwise with LoadLocation.Aggregate. The static helpers parse and format apparent power
 * in the document's units.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// Service to read information from Electrical Loads
    /// </summary>
    public class ElectricalLoadLocationService
    {
        /// <summary>
        /// Returns null for an empty sequence, because LoadLocation is a class.
        /// </summary>
        public LoadLocation GetLoadLocation(IEnumerable<Element> elements)
        {
            var loads = elements.Select(e => LoadLocation.New(e));
            if (loads.Any())
            {
                return loads.Aggregate((a, b) => LoadLocation.Aggregate(a, b));
            }
            return default;
        }

        public LoadLocation GetLoadLocation(Element element)
        {
            if (element is null) return default;
            return LoadLocation.New(element);
        }
        public static bool TryGetLoadValue(Element element, out double value)
        {
            value = 0;
            Element e = element;
            var p = e.get_Parameter(BuiltInParameter.RBS_ELEC_LOAD);

            // Parses only the text after the last hyphen of the displayed value, or the whole text
            // if there is no hyphen, as apparent power in the document's units. The value stays 0
            // when the parameter is missing or parsing fails.
            return p != null &&
                UnitFormatUtils.TryParse(e.Document.GetUnits(), SpecTypeId.ApparentPower, LastValueSegment(p), out value);
        }

        static ForgeTypeId specTypeId = SpecTypeId.ApparentPower;
        internal static string LastValueSegment(Parameter p) =>
            p.AsValueString().Split('-').LastOrDefault();

        public static string FormatLoad(Units units, double value)
        {
            bool bNoSpaces = false;
            return UnitFormatUtils.Format(
                                     units,
                                     specTypeId,
                                     value, 
                                     bNoSpaces);

        }

        public static string FormatLoad(Document document, double value)
            => FormatLoad(document.GetUnits(), value);

        public class LoadLocation
        {
            public double Load { get; set; } = 0;
            public XYZ Location { get; set; } = XYZ.Zero;
            public static LoadLocation New(Element element)
            {
                var loadLocation = new LoadLocation();
                // Uses the model-space bounding box; if there is none, Location stays at the
                // origin.
                var boundingBox = GetElementGeometry(element).get_BoundingBox(null);
                if (boundingBox != null)
                {
                    var location = (boundingBox.Max + boundingBox.Min) / 2d;
                    loadLocation.Location = location;
                }

                if (TryGetLoadValue(element, out var load))
                {
                    loadLocation.Load = load;
                }

                return loadLocation;
            }

            public static LoadLocation Aggregate(LoadLocation a, LoadLocation b)
            {
                var loadLocation = new LoadLocation();
                loadLocation.Load = a.Load + b.Load;
                if (loadLocation.Load != 0)
                {
                    // Load-weighted average: a at (0,0,0) with load 100 and b at (10,0,0) with
                    // load 300 give (0 + 3000) / 400 = 7.5 on X.
                    loadLocation.Location = (a.Location * a.Load + b.Location * b.Load) / loadLocation.Load;
                }
                else
                {
                    // With zero total load it takes the midpoint. Folded over three zero-load
                    // elements this gives ((A+B)/2 + C)/2, so the last element counts for half.
                    loadLocation.Location = (a.Location + b.Location) / 2;
                }
                return loadLocation;
            }
        }

        /// <summary>
        /// Follows SuperComponent links upward, so a nested component is located by its top-level
        /// family instance.
        /// </summary>
        static Element GetElementGeometry(Element element)
        {
            if (element is FamilyInstance familyInstance &&
                familyInstance.SuperComponent is Element superElement)
            {
                return GetElementGeometry(superElement);
            }
            return element;
        }
    }
}
