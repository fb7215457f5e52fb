/*
 * Reads conductor data for a circuit from the size table of its wire type. The sizes come from the
 * temperature rating of the wire material that matches the wire type's rating, sorted from highest
 * ampacity down. The circuit's own size is found by parsing its wire size string and matching the
 * first name. When no name is found or no size matches, it falls back to the wire type's maximum
 * size. The getters read the ampacity, diameter or simplified name of that size, and give 0 or an
 * empty string when no size is found.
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
        public double GetWireAmpacity(ElectricalSystem electricalSystem, bool includeHotConductorsPerPoles = true)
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
        /// Walks the sizes from the lowest ampacity up until it reaches the wire type's maximum
        /// size, then reverses the list, so names run from that maximum down to the smallest; if
        /// the maximum is null or not found, every size is included.
        /// </summary>
        public IList<string> GetWireSizeHots(ElectricalSystem electricalSystem)
        {
            var wiresizes = GetWireSizeMax(electricalSystem);

            var list = new List<WireSize>();
            foreach (var wiresize in GetWireSizes(electricalSystem).Reverse())
            {
                list.Add(wiresize);
                if (wiresize.Size == wiresizes?.Size)
                    break;
            }
            list.Reverse();
            return list.Select(w => SimpleSize(w)).ToList();
        }

        public string GetWireSizeHotOrConductorSize(ElectricalSystem electricalSystem)
        {
            var size = GetWireSize(electricalSystem);
            return SimpleSize(size);
        }

        public string GetWireSizeHotOrCableSizeName(ElectricalSystem electricalSystem)
        {
            var size = GetWireSize(electricalSystem);
            return SimpleSize(size);
        }

        /// <summary>
        /// Any exception thrown while reading the wire type or its maximum size is swallowed and
        /// turned into null.
        /// </summary>
        public WireSize GetWireSizeMax(ElectricalSystem electricalSystem)
        {
            try
            {
                return electricalSystem.WireType.MaxSize;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Matches by simplified name, so the caller must pass the size in the same form that
        /// SimpleSize produces; when nothing matches, the result is 0.
        /// </summary>
        public double GetWireAmpacity(ElectricalSystem electricalSystem, string size)
        {
            var wiresize = GetWireSizes(electricalSystem).FirstOrDefault(i => SimpleSize(i) == size);
            if (wiresize != null)
                return wiresize.Ampacity;

            return 0;
        }

        /// <summary>
        /// Writes to the circuit's Rating, which needs an open transaction; the Rating becomes 0
        /// when the size does not match.
        /// </summary>
        public void SetWireAmpacity(ElectricalSystem electricalSystem, string size)
        {
            electricalSystem.Rating = GetWireAmpacity(electricalSystem, size);
        }

        #region Private

        public WireSize GetWireSize(ElectricalSystem electricalSystem)
        {
            // Only the first name is used; the null-conditional leaves sizeName null when the
            // names could not be read.
            var sizeName = GetWireSizeNames(electricalSystem)?[0];

            if (sizeName is null)
                return electricalSystem.WireType?.MaxSize;

            var wireSize = GetWireSizes(electricalSystem).Where(i => i.Size == sizeName).FirstOrDefault();

            // A name that matches no entry in the table falls back to the maximum size, just as a
            // missing name does.
            if (wireSize is null)
                return electricalSystem.WireType.MaxSize;

            return wireSize;
        }

        /// <summary>
        /// A null size gives an empty string; otherwise every "MCM" in the name is replaced by a
        /// dot.
        /// </summary>
        private string SimpleSize(WireSize wireSize)
        {
            if (wireSize is null)
                return string.Empty;
            var size = wireSize.Size;
            size = RemoveBetween(size, "(", ")");
            size = size.Replace("MCM", ".");
            return size;
        }

        private string RemoveBetween(string text, string openDelimiter, string closeDelimiter)
        {
            var regex = new Regex(string.Format(@"\{0}.*?\{1}", Regex.Escape(openDelimiter), Regex.Escape(closeDelimiter)));
            return regex.Replace(text, string.Empty);
        }

        private IList<WireSize> GetWireSizes(ElectricalSystem electricalSystem)
        {
            return GetWireSizes(electricalSystem.WireType);
        }

        private IList<WireSize> GetWireSizes(WireType wiretype)
        {
            return GetWireSizes(wiretype.WireMaterial, wiretype.TemperatureRating);
        }

        /// <summary>
        /// Takes sizes only from temperature ratings whose Id equals the wire type's rating, then
        /// orders them by ampacity descending; the walk in GetWireSizeHots depends on this order.
        /// </summary>
        private IList<WireSize> GetWireSizes(WireMaterialType wireMaterialType, TemperatureRatingType temperatureRatingType)
        {
            var wireSizes = new List<WireSize>();
            foreach (var temperatureRating in wireMaterialType.TemperatureRatings)
                if (temperatureRatingType.Id == temperatureRating.Id)
                    foreach (var wireSize in temperatureRating.WireSizes)
                        wireSizes.Add(wireSize);

            wireSizes = wireSizes.OrderByDescending(i => i.Ampacity).ToList();

            return wireSizes;
        }

        /// <summary>
        /// Returns null when the circuit has no wire type or when reading or splitting the string
        /// throws.
        /// </summary>
        private List<string> GetWireSizeNames(ElectricalSystem electricalSystem)
        {
            try
            {
                // Each slash-separated part is trimmed, its text after the last dash is kept and
                // any '#' is trimmed off, so "3-#12 / 1-#10" yields "12" and "10".
                if (electricalSystem.WireType != null)
                    return electricalSystem.WireSizeString.Split(new[] { "/" }, StringSplitOptions.None)
                        .Select(i => i.Trim().Split('-').Last().Trim('#')).ToList();
            }
            catch { }
            return null;
        }

        #endregion Private
    }
}
