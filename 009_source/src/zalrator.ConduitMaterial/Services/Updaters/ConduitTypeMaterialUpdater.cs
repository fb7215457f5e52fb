/*
 * Dynamic model updater for conduit types. When the type parameter found through
 * FindConduitTypeParameter changes, it repaints through PaintConduit with the changed type, then
 * calls UpdateLogger.Check. Registration needs the material parameter in the document and the
 * stored Conduit switch.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.ConduitMaterial.Services.ExtensibleStorage;
using zalrator.Revit.ExtensibleUpdate;
using zalrator.Revit.Aps;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ConduitMaterial.Services.Updaters
{
    public class ConduitTypeMaterialUpdater : IRevitUpdater
    {
        private readonly ConduitMaterialService conduitMaterialService;
        private readonly StorageService storageService;
        public ConduitTypeMaterialUpdater()
        {
            this.conduitMaterialService = new ConduitMaterialService();
            this.storageService = new StorageService();
        }

        public bool CanRegisterUpdater(Document document)
        {
            return conduitMaterialService.IsMaterialParameterExists(document) && storageService.GetData(document).Conduit;
        }

        public ICollection<ChangeType> ChangeTypes(Document document)
        {
            // The watched parameter is looked up per document, so only a change to that one
            // parameter triggers this updater, not any type edit.
            var parameter = conduitMaterialService.FindConduitTypeParameter(document);
            return new List<ChangeType>()
            {
                Element.GetChangeTypeParameter(parameter),
            };
        }

        public ElementFilter ElementFilter()
        {
            return new ElementClassFilter(typeof(ConduitType));
        }

        public void Execute(UpdaterData data)
        {
            Document doc = data.GetDocument();
            var ids = new List<ElementId>();
            // Only modified ids are read, since no addition change type is registered here.
            ids.AddRange(data.GetModifiedElementIds());

            var types = ids.Select(id => doc.GetElement(id));

            try
            {
                // The cast relies on ElementFilter limiting ids to conduit types; any exception
                // ends the loop for the rest of the batch.
                foreach (ConduitType type in types)
                {
                    conduitMaterialService.PaintConduit(type);
                }
            }
            catch
            {
                // Prevent Cancel or Ignore Temporarily Unavailable
            }

            UpdateLogger.Check();
        }

        public void ConfigureSetting(RevitUpdaterSettings config)
        {
            config.UpdaterName = "ConduitType Material Updater";
            config.UpdaterInformation = "ConduitType Material Updater";
            config.ChangePriority = ChangePriority.MEPFabricationContainment;
            // Differs from the sibling updaters' GUIDs only in the last character; each updater
            // needs its own id.
            config.UpdaterGuid = new Guid("C928728B-22F5-4EF2-A9A2-0AA7DA82F01C");
        }
    }
}
