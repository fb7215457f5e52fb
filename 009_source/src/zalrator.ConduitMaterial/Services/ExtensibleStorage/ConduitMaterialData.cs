/*
 * Holds two per-document switches, Conduit and CableTray, that the updaters read to decide whether
 * they may register. ConfigureSetting supplies the extensible storage schema name, description,
 * GUID and vendor id used to store them.
 */
using System;

namespace zalrator.ConduitMaterial.Services.ExtensibleStorage
{
    public class ConduitMaterialData
    {
        public bool Conduit { get; set; }
        public bool CableTray { get; set; }
        internal static void ConfigureSetting(zalrator.Revit.ExtensibleStorage.RevitSchemaSettings config)
        {
            config.SchemaName = "ConduitMaterialData";
            config.SchemaDocumentation = "Schema to control if the updater is active on the document.";
            config.SchemaGuid = new Guid("8E8D6CCF-40E9-42B5-BD7A-FAEC4C2F4A13");
            config.VendorId = "zalrator";
        }
    }
}
