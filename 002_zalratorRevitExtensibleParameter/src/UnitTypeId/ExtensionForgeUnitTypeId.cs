/*
 * Holds one static dictionary of ForgeUnitType values keyed by string, filled once from
 * ForgeUnitTypeId through SharedUtils.
 */
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class ExtensionForgeUnitTypeId
    {
        public static Dictionary<string, ForgeUnitType> Values { get; } = SharedUtils.GetPropertiesValues<ForgeUnitType>(typeof(ForgeUnitTypeId));
    }
}
