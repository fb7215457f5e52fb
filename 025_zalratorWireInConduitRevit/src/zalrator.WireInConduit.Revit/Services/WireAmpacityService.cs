using Autodesk.Revit.DB.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit.Revit.Services
{
    public class WireAmpacityService
    {
        /// <summary>
        /// Get the <see cref="WireSize.Ampacity"/> of WireSize selected on <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        public double GetWireAmpacity(ElectricalSystem electricalSystem)
        {
            // Returns 0 when no wire size is selected, which callers cannot tell apart from a real
            // zero ampacity.
            return GetWireSize(electricalSystem)?.Ampacity ?? 0;
        }

        /// <summary>
        /// Get the <see cref="WireSize.Diameter"/> of WireSize selected on <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        public double GetWireDiameter(ElectricalSystem electricalSystem)
        {
            // Diameter uses the same 0 fallback.
            return GetWireSize(electricalSystem)?.Diameter ?? 0;
        }

        /// <summary>
        /// Get the <see cref="WireSize.Size"/> of WireSize selected on <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        public string GetWireSizeName(ElectricalSystem electricalSystem)
        {
            return GetWireSize(electricalSystem)?.Size ?? string.Empty;
        }

        /// <summary>
        /// Get the list of <see cref="WireSize.Size"/> of all <see cref="WireSize"/> up to the <see cref="GetWireSizeMax"/> of <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        public IList<string> GetWireSizeHots(ElectricalSystem electricalSystem)
        {
            // Walks the sizes from the end back to the one whose Size matches sizeMax, then
            // restores the order, so the result runs from that size to the end. With [A, B, C, D]
            // and max C, the walk collects D, C and returns C, D. If nothing matches, every size
            // is returned.
            var sizeMax = GetWireSizeMax(electricalSystem);
            var sizes = new List<WireSize>();
            foreach (var item in GetWireSizes(electricalSystem).Reverse())
            {
                sizes.Add(item);
                if (item.Size == sizeMax?.Size)
                    break;
            }
            // List.Reverse works in place, unlike the LINQ Reverse above, which leaves the source
            // list unchanged.
            sizes.Reverse();
            return sizes.Select(w => GetWireSizeHot(w)).ToList();
        }

        /// <summary>
        /// Get the <see cref="GetWireSizeHot(WireSize)"/> of WireSize selected on <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        public string GetWireSizeHot(ElectricalSystem electricalSystem)
        {
            var wireSize = GetWireSize(electricalSystem);
            return GetWireSizeHot(wireSize);
        }

        /// <summary>
        /// Get the <see cref="WireSize"/> of maximum capacity bettween the <see cref="WireSize"/> of all <see cref="TemperatureRatingType"/> of the <see cref="ElectricalSystem.WireType"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        public WireSize GetWireSizeMax(ElectricalSystem electricalSystem)
        {
            return null;
        }

        /// <summary>
        /// Get the <see cref="GetWireAmpacity(WireSize)"/> from the selected <see cref="WireSize"/> using the <see cref="WireSize.Size"/> as search index for the <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public double GetWireAmpacity(ElectricalSystem electricalSystem, string size)
        {
            // Compares against the normalised string from GetWireSizeHot, so a string taken from
            // GetWireSizeHots finds its size again. The first match wins, and 0 means there was no
            // match.
            var wireSize = GetWireSizes(electricalSystem).FirstOrDefault(w => GetWireSizeHot(w) == size);
            if (wireSize is not null)
                return wireSize.Ampacity;
            return 0;
        }

        /// <summary>
        /// Get the <see cref="WireSize"/> selected on <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        public WireSize GetWireSize(ElectricalSystem electricalSystem)
        {
            return null;
        }

        /// <summary>
        /// Get the remove string between the <paramref name="startTag"/> and <paramref name="endTag"/>.
        /// </summary>
        /// <param name="sourceString"></param>
        /// <param name="startTag"></param>
        /// <param name="endTag"></param>
        /// <returns></returns>
        private string RemoveBetween(string sourceString, string startTag, string endTag)
        {
            // The greedy (.*) removes everything from the first start tag to the last end tag on a
            // line, tags included. Both tags are escaped, so "(" is matched literally. Nothing is
            // trimmed afterwards.
            var rx = new Regex(string.Format("{0}(.*){1}", Regex.Escape(startTag), Regex.Escape(endTag)));
            return rx.Replace(sourceString, string.Empty);
        }
        /// <summary>
        /// Get the list of <see cref="WireSize"/> for the <see cref="ElectricalSystem.WireType"/> of the <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        private IList<WireSize> GetWireSizes(ElectricalSystem electricalSystem)
        {
            return GetWireSizes(electricalSystem.WireType);
        }
        /// <summary>
        /// Get the list of <see cref="WireSize"/> for the selected <see cref="ElectricalSystem.WireType"/>.
        /// </summary>
        /// <param name="wireType"></param>
        /// <returns></returns>
        private IList<WireSize> GetWireSizes(WireType wireType)
        {
            return new List<WireSize>();
        }

        /// <summary>
        /// Get the list of <see cref="WireSize"/> order by <see cref="WireSize.Ampacity"/> for the <see cref="WireType.WireMaterialType"/> and <see cref="TemperatureRatingType"/> selected.
        /// </summary>
        /// <param name="wireType"></param>
        /// <param name="temperatureRating"></param>
        /// <returns></returns>
        private IList<WireSize> GetWireSizes(
            WireMaterialType wireType,
            TemperatureRatingType temperatureRating)
        {
            var wireSizes = new List<WireSize>();

            //Material
            foreach (TemperatureRatingType temperatureRatingType in wireType.TemperatureRatings)
            {
                // Only the rating with the requested Id contributes. A rating that matches nothing
                // gives an empty list.
                if (temperatureRating.Id != temperatureRatingType.Id)
                    continue;

                foreach (WireSize w in temperatureRatingType.WireSizes)
                {
                    wireSizes.Add(w);
                }
            }
            // Highest ampacity first.
            wireSizes = wireSizes.OrderByDescending(w => w.Ampacity).ToList();

            return wireSizes;
        }


        /// <summary>
        /// Get the list of works <see cref="WireSize.Size"/> for the <see cref="ElectricalSystem.WireType"/> of the <see cref="ElectricalSystem"/>.
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        private List<string> GetWireSizeListString(ElectricalSystem electricalSystem)
        {
            try
            {
                // Splits on ", " and keeps the text after the last '-', with '#' trimmed from both
                // ends. For example, a part "3-#12" yields "12". An empty WireSizeString gives a
                // list holding one empty string.
                if (electricalSystem.WireType is not null)
                    return electricalSystem.WireSizeString.Split(new[] { ", " }, StringSplitOptions.None)
                        .Select(s =>
                        {
                            var splited = s.Trim().Split('-');
                            return splited[splited.Length - 1].Trim('#');
                        })
                        .ToList();
            }
            catch
            {
            }
            // Null means either no wire type or a failure while parsing, which is distinct from an
            // empty list.
            return null;
        }


        /// <summary>
        /// Get the string of <see cref="WireSize.Size"/> of <see cref="WireSize"/>, removing all <b>around</b> the string "<b>(</b>" and "<b>)</b>" while replacing "<b>,</b>" with "<b>.</b>".
        /// </summary>
        /// <param name="wireSize"></param>
        /// <returns></returns>
        private string GetWireSizeHot(WireSize wireSize)
        {
            // A null size gives an empty string instead of throwing.
            if (wireSize is null)
                return string.Empty;

            string awg = wireSize.Size;
            // For example, "2,5 (mm²)" becomes "2,5 " and then "2.5 ". The space before the
            // bracket stays.
            awg = RemoveBetween(awg, "(", ")");
            awg = awg.Replace(",", ".");
            return awg;
        }

    }
}
