/*
 * Wraps a DisplayUnitType in a struct that converts implicitly both ways. Every equality operator,
 * including the mixed DisplayUnitType forms, converts to this struct and goes through Equals.
 * ToString maps the value back to its key in ExtensionForgeUnitTypeId.Values.
 */
using System.Linq;

namespace Autodesk.Revit.DB
{
    public struct ForgeUnitType
    {
        private readonly DisplayUnitType value;

        private ForgeUnitType(DisplayUnitType value)
        {
            this.value = value;
        }

#pragma warning disable IDE1006 // Naming Styles
        public static implicit operator ForgeUnitType(DisplayUnitType value) { return new ForgeUnitType(value); }
        public static implicit operator DisplayUnitType(ForgeUnitType type) { return type.value; }
        public static bool operator ==(DisplayUnitType lhs, ForgeUnitType rhs) { return rhs.Equals((ForgeUnitType)lhs); }
        public static bool operator !=(DisplayUnitType lhs, ForgeUnitType rhs) { return !rhs.Equals((ForgeUnitType)lhs); }
        public static bool operator ==(ForgeUnitType lhs, DisplayUnitType rhs) { return lhs.Equals((ForgeUnitType)rhs); }
        public static bool operator !=(ForgeUnitType lhs, DisplayUnitType rhs) { return !lhs.Equals((ForgeUnitType)rhs); }
        public static bool operator ==(ForgeUnitType lhs, ForgeUnitType rhs) { return lhs.Equals(rhs); }
        public static bool operator !=(ForgeUnitType lhs, ForgeUnitType rhs) { return !lhs.Equals(rhs); }
#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// Value-type equality compares the wrapped DisplayUnitType field, so two wrappers of the
        /// same enum value are equal. The dictionary lookups in ToString rely on this.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            var allTypeIds = ExtensionForgeUnitTypeId.Values;
            if (allTypeIds.ContainsValue(this))
            {
                // A lambda inside a struct cannot capture this, so the value is copied first.
                var local = this;
                // If several keys hold the same value, the last key enumerated is returned.
                return allTypeIds.Keys.LastOrDefault(k => allTypeIds[k].Equals(local));
            }
            return base.ToString();
        }
    }
}
