// Part of the stand-in for Autodesk Revit: ForgeTypeId and the ids of specs, units, symbols and parameter groups
// (Revit 2024 shape). The id strings are the stand-in's own.
namespace Autodesk.Revit.DB
{
    public partial class ForgeTypeId : System.IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }

        public string TypeId { get; }
        public bool Empty() => TypeId.Length == 0;

        public bool Equals(ForgeTypeId other) => !(other is null) && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number");
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length");
        public static ForgeTypeId Current { get; } = new ForgeTypeId("autodesk.spec.aec.electrical:current");
        public static ForgeTypeId ElectricalPotential { get; } = new ForgeTypeId("autodesk.spec.aec.electrical:electricalPotential");
        public static ForgeTypeId WireDiameter { get; } = new ForgeTypeId("autodesk.spec.aec.electrical:wireDiameter");

        public static partial class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool");
        }

        public static partial class Int
        {
            public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:spec.int64");
        }

        public static partial class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string");
        }
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId General { get; } = new ForgeTypeId("autodesk.unit.unit:general");
        public static ForgeTypeId Fixed { get; } = new ForgeTypeId("autodesk.unit.unit:fixed");
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("autodesk.unit.unit:inches");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters");
        public static ForgeTypeId Amperes { get; } = new ForgeTypeId("autodesk.unit.unit:amperes");
        public static ForgeTypeId Kiloamperes { get; } = new ForgeTypeId("autodesk.unit.unit:kiloamperes");
        public static ForgeTypeId Milliamperes { get; } = new ForgeTypeId("autodesk.unit.unit:milliamperes");
        public static ForgeTypeId Volts { get; } = new ForgeTypeId("autodesk.unit.unit:volts");
        public static ForgeTypeId Kilovolts { get; } = new ForgeTypeId("autodesk.unit.unit:kilovolts");
    }

    public static partial class SymbolTypeId
    {
        public static ForgeTypeId Ft { get; } = new ForgeTypeId("autodesk.unit.symbol:ft");
        public static ForgeTypeId In { get; } = new ForgeTypeId("autodesk.unit.symbol:in");
        public static ForgeTypeId Meter { get; } = new ForgeTypeId("autodesk.unit.symbol:meter");
        public static ForgeTypeId Cm { get; } = new ForgeTypeId("autodesk.unit.symbol:cm");
        public static ForgeTypeId Mm { get; } = new ForgeTypeId("autodesk.unit.symbol:mm");
        public static ForgeTypeId Ampere { get; } = new ForgeTypeId("autodesk.unit.symbol:ampere");
        public static ForgeTypeId KA { get; } = new ForgeTypeId("autodesk.unit.symbol:kA");
        public static ForgeTypeId MA { get; } = new ForgeTypeId("autodesk.unit.symbol:mA");
        public static ForgeTypeId Volt { get; } = new ForgeTypeId("autodesk.unit.symbol:volt");
        public static ForgeTypeId KV { get; } = new ForgeTypeId("autodesk.unit.symbol:kV");
    }

    public static partial class GroupTypeId
    {
        public static ForgeTypeId Data { get; } = new ForgeTypeId("autodesk.parameter.group:data");
        public static ForgeTypeId Electrical { get; } = new ForgeTypeId("autodesk.parameter.group:electrical");
        public static ForgeTypeId ElectricalLoads { get; } = new ForgeTypeId("autodesk.parameter.group:electricalLoads");
    }
}
