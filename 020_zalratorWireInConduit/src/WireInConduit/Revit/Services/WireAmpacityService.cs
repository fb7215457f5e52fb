/*
 * Works out the wire size of an electrical system and the ampacity, diameter and display name that
 * go with it. GetWireSize reads the first size from the system's WireSizeString and finds the
 * matching entry among the sizes of the wire type's material at its temperature rating. When no
 * size can be read, the result falls back to the wire type's MaxSize. GetWireSizes sorts the sizes
 * by ampacity from high to low. GetWireSizeHot turns a size into a display name by removing any
 * text in parentheses and turning commas into dots. SetWireAmpacity uses these names to set the
 * system's Rating from a chosen size.
 */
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
        /// Returns 0 when no wire size can be found, for example when the system has no wire type.
        /// </summary>
        public double GetWireAmpacity(ElectricalSystem electricalSystem)
        {
            return GetWireSize(electricalSystem)?.Ampacity ?? 0;
        }

        public double GetWireDiameter(ElectricalSystem electricalSystem)
        {
            return GetWireSize(electricalSystem)?.Diameter ?? 0;
        }

        public string GetWireSizeName(ElectricalSystem electricalSystem)
        {
            return GetWireSize(electricalSystem)?.Size ?? string.Empty;
        }

        /// <summary>
        /// Returns display names from the wire type's maximum size down to the lowest ampacity. The
        /// sizes are walked from lowest ampacity upward, and the walk stops after the maximum size
        /// has been added. The list is then turned back to descending order. Example: with sizes A
        /// (40), B (30) and C (20) and maximum B, the walk adds C and then B, so the result is B,
        /// C. With no maximum size, every size is included.
        /// </summary>
        public IList<string> GetWireSizeHots(ElectricalSystem electricalSystem)
        {
            var wireSizeMax = GetWireSizeMax(electricalSystem);
            var wireSizesReverse = new List<WireSize>();
            foreach (var wireSize in GetWireSizes(electricalSystem).Reverse())
            {
                wireSizesReverse.Add(wireSize);
                if (wireSize.Size == wireSizeMax?.Size) break;
            }
            wireSizesReverse.Reverse();

            return wireSizesReverse
                .Select(w => GetWireSizeHot(w))
                .ToList();
        }

        public string GetWireSizeHot(ElectricalSystem electricalSystem)
        {
            var wireSize = GetWireSize(electricalSystem);
            return GetWireSizeHot(wireSize);
        }

        /// <summary>
        /// Reading WireType.MaxSize on a system without a wire type throws, and the exception is
        /// caught, so the method returns null instead.
        /// </summary>
        public WireSize GetWireSizeMax(ElectricalSystem electricalSystem)
        {
            try
            {
                return electricalSystem.WireType.MaxSize;
            }
            catch { }
            return default;
        }

        /// <summary>
        /// Compares display names, not raw sizes, so a value taken from GetWireSizeHots matches. A
        /// name that matches no size gives 0.
        /// </summary>
        public double GetWireAmpacity(ElectricalSystem electricalSystem, string size)
        {
            var wireSize = GetWireSizes(electricalSystem)
                .FirstOrDefault(w => GetWireSizeHot(w) == size);

            if (wireSize is not null)
                return wireSize.Ampacity;

            return 0;
        }

        /// <summary>
        /// A size name that matches nothing sets Rating to 0.
        /// </summary>
        public void SetWireAmpacity(ElectricalSystem electricalSystem, string size)
        {
            electricalSystem.Rating = GetWireAmpacity(electricalSystem, size);
        }

        public WireSize GetWireSize(ElectricalSystem electricalSystem)
        {
            // The first entry of the size list gives the size looked up below. For example,
            // "3-#12, 1-#10" gives the list 12 and 10, so 12 is used.
            string wireHot = GetWireSizeListString(electricalSystem)?[0];

            // A null list means the system has no wire type or the size string could not be
            // parsed, so the result is the wire type's MaxSize, or null when there is no wire
            // type.
            if (wireHot is null)
                return electricalSystem.WireType?.MaxSize;

            var wireSize = GetWireSizes(electricalSystem)
                .Where(w => w.Size == wireHot)
                .FirstOrDefault();

            // Here WireType is known to be non-null, because the size list is only built when a
            // wire type exists. A size text that is not among the rating's sizes falls back to
            // MaxSize.
            if (wireSize is null)
                return electricalSystem.WireType.MaxSize;

            return wireSize;
        }

        private string GetWireSizeHot(WireSize wireSize)
        {
            if (wireSize is null)
                return string.Empty;

            var sizeString = wireSize.Size;
            // The pattern is greedy, so the text from the first "(" to the last ")" is removed,
            // brackets included. For example, "2,5(x)" becomes "2,5", and the next step makes it
            // "2.5". A space before the bracket stays in the result.
            sizeString = RemoveBetween(sizeString, "(", ")");
            sizeString = sizeString.Replace(",", ".");
            return sizeString;
        }

        private string RemoveBetween(string sourceString, string startTag, string endTag)
        {
            Regex regex = new Regex(string.Format("{0}(.*){1}", Regex.Escape(startTag), Regex.Escape(endTag)));
            return regex.Replace(sourceString, string.Empty);
        }

        private IList<WireSize> GetWireSizes(ElectricalSystem electricalSystem)
        {
            return GetWireSizes(electricalSystem.WireType);
        }
        private IList<WireSize> GetWireSizes(WireType wireType)
        {
            return GetWireSizes(wireType.WireMaterial, wireType.TemperatureRating);
        }

        /// <summary>
        /// Only the temperature rating whose Id equals the wire type's rating contributes sizes. If
        /// no rating matches, the list is empty.
        /// </summary>
        private IList<WireSize> GetWireSizes(WireMaterialType wireType, TemperatureRatingType temperatureRating)
        {
            var wireTemperatures = new List<WireSize>();
            foreach (var wireMaterial in wireType.TemperatureRatings)
            {
                if (temperatureRating.Id != wireMaterial.Id)
                    continue;

                foreach (var wireSize in wireMaterial.WireSizes)
                {
                    wireTemperatures.Add(wireSize);
                }
            }
            // Sizes are ordered with the highest ampacity first. The walk in GetWireSizeHots and
            // the order of its result depend on this.
            wireTemperatures = wireTemperatures.OrderByDescending(w => w.Ampacity).ToList();
            return wireTemperatures;
        }

        /// <summary>
        /// Each ", "-separated part keeps its text after the last '-', with '#' trimmed from both
        /// ends. A part without '-' is kept whole apart from that trimming. Any exception, or a
        /// missing wire type, gives null.
        /// </summary>
        private List<string> GetWireSizeListString(ElectricalSystem electricalSystem)
        {
            try
            {
                if (electricalSystem.WireType is not null)
                    return electricalSystem.WireSizeString.Split(new string[] { ", " }, StringSplitOptions.None)
                        .Select(s =>
                        {
                            var items = s.Trim().Split('-');
                            return items[items.Length - 1].Trim('#');
                        }).ToList();
            }
            catch { }
            return default;
        }
    }
}
