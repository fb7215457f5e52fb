// Part of the stand-in for Autodesk Revit: the electrical temperature ids (in the unit catalog as Celsius only, so they
// do not convert) and whether format options suit a spec.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static partial class SpecTypeId
    {
        public static ForgeTypeId ElectricalTemperature { get; } = new ForgeTypeId("autodesk.spec.aec.electrical:temperature");
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId Celsius { get; } = new ForgeTypeId("autodesk.unit.unit:celsius");
    }

    public static partial class SymbolTypeId
    {
        public static ForgeTypeId DegreeC { get; } = new ForgeTypeId("autodesk.unit.symbol:degreeC");
    }

    public partial class FormatOptions
    {
        /// <summary>Whether these options' unit is one of the spec's units.</summary>
        public bool IsValidForSpec(ForgeTypeId specTypeId) =>
            UseDefault || specTypeId != null && UnitCatalog.Specs.TryGetValue(specTypeId, out var units) && units.Any(u => u.Id == GetUnitTypeId());
    }
}
