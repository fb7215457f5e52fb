using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <inheritdoc cref="ForgeTypeId"/>
    public static class ExtensionForgeSymbolTypeId
    { 
        /// <summary>
        /// Built once by reflection over ForgeSymbolTypeId, on first use of this class. Any failure
        /// there surfaces as a TypeInitializationException.
        /// </summary>
        public static Dictionary<string, ForgeSymbolType> Values { get; } = SharedUtils.GetPropertiesValues<ForgeSymbolType>(typeof(ForgeSymbolTypeId));
    }

    /// <summary>
    /// Struct to avoid <see cref="UnitSymbolType"/> mess.
    /// </summary>
    public struct ForgeSymbolType
    {
        private readonly UnitSymbolType value;

        private ForgeSymbolType(UnitSymbolType value)
        {
            this.value = value;
        }

        /// <summary>
        /// Implicit operator with <see cref="UnitSymbolType"/>.
        /// </summary>
        /// <param name="value"></param>
        public static implicit operator ForgeSymbolType(UnitSymbolType value)
        {
            return new ForgeSymbolType(value);
        }

        /// <summary>
        /// Implicit operator with <see cref="UnitSymbolType"/>.
        /// </summary>
        /// <param name="type"></param>
        public static implicit operator UnitSymbolType(ForgeSymbolType type)
        {
            return type.value;
        }

        /// <summary>
        /// Overrides comparison operator.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        public static bool operator ==(UnitSymbolType lhs, ForgeSymbolType rhs)
        {
            return rhs.Equals((ForgeSymbolType)lhs);
        }

        /// <summary>
        /// Overrides comparison operator.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        public static bool operator !=(UnitSymbolType lhs, ForgeSymbolType rhs)
        {
            return !rhs.Equals((ForgeSymbolType)lhs);
        }

        /// <summary>
        /// Overrides comparison operator.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        public static bool operator ==(ForgeSymbolType lhs, UnitSymbolType rhs)
        {
            return lhs.Equals((ForgeSymbolType)rhs);
        }

        /// <summary>
        /// Overrides comparison operator.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        public static bool operator !=(ForgeSymbolType lhs, UnitSymbolType rhs)
        {
            return !lhs.Equals((ForgeSymbolType)rhs);
        }

        /// <summary>
        /// Overrides comparison operator.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        public static bool operator ==(ForgeSymbolType lhs, ForgeSymbolType rhs)
        {
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Overrides comparison operator.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        public static bool operator !=(ForgeSymbolType lhs, ForgeSymbolType rhs)
        {
            return !lhs.Equals(rhs);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // ValueType.Equals compares the single field. Two instances are therefore equal
            // exactly when they wrap the same UnitSymbolType, and the operators above depend on
            // this.
            return base.Equals(obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Follows the wrapped value, matching Equals.
            return base.GetHashCode();
        }

        /// <summary>
        /// if the value exist return the <see cref="ForgeSymbolTypeId"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var allTypeIds = ExtensionForgeSymbolTypeId.Values;

            // value converts implicitly to ForgeSymbolType here to match the dictionary's value
            // type.
            if (allTypeIds.ContainsValue(value))
            {
                // A struct's lambda cannot capture this, hence the local copy.
                var type = this;
                // Several names can hold one value. The last match in enumeration order wins, and
                // names from nested types are added before top-level ones.
                return allTypeIds.Keys.LastOrDefault(k => allTypeIds[k].Equals(type));
            }

            // An unknown value yields the struct's type name, not a symbol name.
            return base.ToString();
        }
    }
}
