/*
 * Describes one global parameter: Name is the key GlobalParameterService looks it up by, and the
 * boxed Value is its fallback.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Services
{
    public class GlobalParameterSetting
    {
        public string Name { get; set; }
        public ForgeParameterType Type { get; set; }
        public ForgeGroupType Group { get; set; }
        public object Value { get; set; }
    }
}
