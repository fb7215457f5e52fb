using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Spec of a parameter (Revit 2022+ variant: a <see cref="ForgeTypeId"/> of <see cref="SpecTypeId"/>).
    /// </summary>
    public struct ForgeParameterType : IEquatable<ForgeParameterType>
    {
        readonly ForgeTypeId value;
        ForgeParameterType(ForgeTypeId value) { this.value = value; }
        public static implicit operator ForgeParameterType(ForgeTypeId value) => new ForgeParameterType(value);
        public static implicit operator ForgeTypeId(ForgeParameterType type) => type.value ?? new ForgeTypeId();
        public static bool operator ==(ForgeParameterType lhs, ForgeParameterType rhs) => lhs.Equals(rhs);
        public static bool operator !=(ForgeParameterType lhs, ForgeParameterType rhs) => !lhs.Equals(rhs);
        public bool Equals(ForgeParameterType other) => (ForgeTypeId)this == (ForgeTypeId)other;
        public override bool Equals(object obj) => obj is ForgeParameterType other && Equals(other);
        public override int GetHashCode() => ((ForgeTypeId)this).GetHashCode();
        public override string ToString() => ((ForgeTypeId)this).TypeId;
    }

    /// <summary>
    /// Measurable spec of a value (Revit 2022+ variant: a <see cref="ForgeTypeId"/> of <see cref="SpecTypeId"/>).
    /// </summary>
    public struct ForgeDataType : IEquatable<ForgeDataType>
    {
        readonly ForgeTypeId value;
        ForgeDataType(ForgeTypeId value) { this.value = value; }
        public static implicit operator ForgeDataType(ForgeTypeId value) => new ForgeDataType(value);
        public static implicit operator ForgeTypeId(ForgeDataType type) => type.value ?? new ForgeTypeId();
        public static bool operator ==(ForgeDataType lhs, ForgeDataType rhs) => lhs.Equals(rhs);
        public static bool operator !=(ForgeDataType lhs, ForgeDataType rhs) => !lhs.Equals(rhs);
        public bool Equals(ForgeDataType other) => (ForgeTypeId)this == (ForgeTypeId)other;
        public override bool Equals(object obj) => obj is ForgeDataType other && Equals(other);
        public override int GetHashCode() => ((ForgeTypeId)this).GetHashCode();
        public override string ToString() => ((ForgeTypeId)this).TypeId;
    }

    /// <summary>
    /// Parameter group (Revit 2022+ variant: a <see cref="ForgeTypeId"/> of <see cref="GroupTypeId"/>).
    /// </summary>
    public struct ForgeGroupType : IEquatable<ForgeGroupType>
    {
        readonly ForgeTypeId value;
        ForgeGroupType(ForgeTypeId value) { this.value = value; }
        public static implicit operator ForgeGroupType(ForgeTypeId value) => new ForgeGroupType(value);
        public static implicit operator ForgeTypeId(ForgeGroupType type) => type.value ?? new ForgeTypeId();
        public static bool operator ==(ForgeGroupType lhs, ForgeGroupType rhs) => lhs.Equals(rhs);
        public static bool operator !=(ForgeGroupType lhs, ForgeGroupType rhs) => !lhs.Equals(rhs);
        public bool Equals(ForgeGroupType other) => (ForgeTypeId)this == (ForgeTypeId)other;
        public override bool Equals(object obj) => obj is ForgeGroupType other && Equals(other);
        public override int GetHashCode() => ((ForgeTypeId)this).GetHashCode();
        public override string ToString() => ((ForgeTypeId)this).TypeId;
    }

    /// <summary>
    /// Unit (Revit 2022+ variant: a <see cref="ForgeTypeId"/> of <see cref="UnitTypeId"/>).
    /// </summary>
    public struct ForgeUnitType : IEquatable<ForgeUnitType>
    {
        readonly ForgeTypeId value;
        ForgeUnitType(ForgeTypeId value) { this.value = value; }
        public static implicit operator ForgeUnitType(ForgeTypeId value) => new ForgeUnitType(value);
        public static implicit operator ForgeTypeId(ForgeUnitType type) => type.value ?? new ForgeTypeId();
        public static bool operator ==(ForgeUnitType lhs, ForgeUnitType rhs) => lhs.Equals(rhs);
        public static bool operator !=(ForgeUnitType lhs, ForgeUnitType rhs) => !lhs.Equals(rhs);
        public bool Equals(ForgeUnitType other) => (ForgeTypeId)this == (ForgeTypeId)other;
        public override bool Equals(object obj) => obj is ForgeUnitType other && Equals(other);
        public override int GetHashCode() => ((ForgeTypeId)this).GetHashCode();
        public override string ToString() => ((ForgeTypeId)this).TypeId;
    }

    /// <summary>
    /// Unit symbol (Revit 2022+ variant: a <see cref="ForgeTypeId"/> of <see cref="SymbolTypeId"/>; empty for no symbol).
    /// </summary>
    public struct ForgeSymbolType : IEquatable<ForgeSymbolType>
    {
        readonly ForgeTypeId value;
        ForgeSymbolType(ForgeTypeId value) { this.value = value; }
        public static implicit operator ForgeSymbolType(ForgeTypeId value) => new ForgeSymbolType(value);
        public static implicit operator ForgeTypeId(ForgeSymbolType type) => type.value ?? new ForgeTypeId();
        public static bool operator ==(ForgeSymbolType lhs, ForgeSymbolType rhs) => lhs.Equals(rhs);
        public static bool operator !=(ForgeSymbolType lhs, ForgeSymbolType rhs) => !lhs.Equals(rhs);
        public bool Equals(ForgeSymbolType other) => (ForgeTypeId)this == (ForgeTypeId)other;
        public override bool Equals(object obj) => obj is ForgeSymbolType other && Equals(other);
        public override int GetHashCode() => ((ForgeTypeId)this).GetHashCode();
        public override string ToString() => ((ForgeTypeId)this).TypeId;
    }

    /// <inheritdoc cref="SpecTypeId"/>
    public static class ForgeParameterTypeId
    {
        public static ForgeParameterType Number { get; } = SpecTypeId.Number;
        public static ForgeParameterType Length { get; } = SpecTypeId.Length;
        public static ForgeParameterType Current { get; } = SpecTypeId.Current;
        public static ForgeParameterType ElectricalPotential { get; } = SpecTypeId.ElectricalPotential;

        public static class Boolean
        {
            public static ForgeParameterType YesNo { get; } = SpecTypeId.Boolean.YesNo;
        }

        public static class Int
        {
            public static ForgeParameterType Integer { get; } = SpecTypeId.Int.Integer;
        }

        public static class String
        {
            public static ForgeParameterType Text { get; } = SpecTypeId.String.Text;
        }
    }

    /// <inheritdoc cref="SpecTypeId"/>
    public static class ForgeDataTypeId
    {
        public static ForgeDataType Number { get; } = SpecTypeId.Number;
        public static ForgeDataType WireDiameter { get; } = SpecTypeId.WireDiameter;
    }

    /// <inheritdoc cref="GroupTypeId"/>
    public static class ForgeGroupTypeId
    {
        public static ForgeGroupType Electrical { get; } = GroupTypeId.Electrical;
        public static ForgeGroupType ElectricalLoads { get; } = GroupTypeId.ElectricalLoads;
    }

    /// <inheritdoc cref="UnitTypeId"/>
    public static class ForgeUnitTypeId
    {
        public static ForgeUnitType General { get; } = UnitTypeId.General;
        public static ForgeUnitType Fixed { get; } = UnitTypeId.Fixed;
    }

    /// <inheritdoc cref="SymbolTypeId"/>
    public static class ForgeSymbolTypeId
    {
        /// <summary>
        /// No symbol available.
        /// </summary>
        public static ForgeSymbolType None { get; } = new ForgeTypeId();
    }

    /// <summary>
    /// Get extension methods for Definition with ForgeParameterTypeId
    /// </summary>
    public static class ExtensionForgeParameterTypeId
    {
        /// <summary>
        /// Gets ForgeParameterTypeId of definition.
        /// </summary>
        public static ForgeParameterType GetForgeParameterType(this Definition definition)
        {
            return definition.GetDataType();
        }
    }
}
