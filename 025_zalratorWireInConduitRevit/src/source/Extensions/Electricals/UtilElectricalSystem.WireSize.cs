// The inner classes WireSizeVariables and WireSizeVariable of 025's UtilElectricalSystem, moved out of UtilElectricalSystem.cs beside it
// so that they build beside the built 020 copy, which lacks them: they read its constants WIRE_SPLIT, WIRE_TRIN_PREFIX, WIRE_SPLIT_SEPARATOR and WIRE_RUNS_OF
using System.Collections.Generic;
using System.Linq;
using ElectricalSystem = Autodesk.Revit.DB.Electrical.ElectricalSystem;

namespace zalrator.WireInConduit.Extensions.Electricals
{
    internal static partial class UtilElectricalSystem
    {
        public class WireSizeVariables
        {
            public WireSizeVariables(ElectricalSystem electricalSystem)
            {
            }

            public static List<WireSizeVariable> GetWireSizeListString(ElectricalSystem electricalSystem)
            {
                if (electricalSystem.WireType != null)
                {
                    return electricalSystem.WireSizeString.Split(new string[] { WIRE_SPLIT_SEPARATOR }, System.StringSplitOptions.None)
                         .Select(s =>
                         {
                             var split = s.Trim().Split(WIRE_SPLIT);

                             string size = split[0].Trim();
                             string runs = "";
                             if (size.Contains(WIRE_RUNS_OF))
                             {
                                 var sizeRuns = size.Split(new string[] { WIRE_RUNS_OF }, System.StringSplitOptions.None);
                                 runs = sizeRuns[0].Trim();
                                 size = sizeRuns[sizeRuns.Length - 1].Trim();
                             }
                             var wireSize = split[split.Length - 1].Trim(WIRE_TRIN_PREFIX);
                             var item = new WireSizeVariable() { Size = wireSize, };
                             if (int.TryParse(runs, out var iRuns)) item.Multiplay = iRuns;
                             if (int.TryParse(size, out var iSize)) item.Number = iSize;
                             return item;
                         })
                         .ToList();
                }
                return null;
            }

            public WireSizeVariable Hot { get; set; }
            public WireSizeVariable Neutral { get; set; }
            public WireSizeVariable Ground { get; set; }
        }

        public class WireSizeVariable
        {
            public string Size { get; set; }

            public int Number { get; set; } = 1;
            public int Multiplay { get; set; } = 1;
            public override string ToString()
            {
                return $"{Multiplay}x{Number}#{Size}";
            }
        }
    }
}
