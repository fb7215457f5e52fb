/*
 * Dynamic model updater that repaints cable trays with their material whenever one is added or its
 * type changes. It registers only where the material parameter exists and the stored CableTray
 * switch is on. Each run paints every added or modified cable tray through
 * CableTrayMaterialService, then calls UpdateLogger.Check.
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
    public class CableTrayMaterialUpdater : IRevitUpdater
    {
        private readonly CableTrayMaterialService cableTrayMaterialService;
        private readonly StorageService storageService;
        public CableTrayMaterialUpdater()
        {
            this.cableTrayMaterialService = new CableTrayMaterialService();
            this.storageService = new StorageService();
        }

        public bool CanRegisterUpdater(Document document)
        {
            // Both conditions must hold; because GetData reads a missing entry as CableTray false,
            // the updater stays off until the switch is saved.
            return cableTrayMaterialService.IsMaterialParameterExists(document) && storageService.GetData(document).CableTray;
        }

        public ICollection<ChangeType> ChangeTypes(Document document)
        {
            return new List<ChangeType>()
            {
                Element.GetChangeTypeElementAddition(),
                Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.ELEM_TYPE_PARAM))
            };
        }

        public ElementFilter ElementFilter()
        {
            return new ElementClassFilter(typeof(CableTray));
        }

        public void Execute(UpdaterData data)
        {
            Document doc = data.GetDocument();
            var ids = new List<ElementId>();
            ids.AddRange(data.GetAddedElementIds());
            ids.AddRange(data.GetModifiedElementIds());

            var cableTrays = ids.Select(id => doc.GetElement(id));

            try
            {
                // The cast relies on ElementFilter limiting ids to cable trays; an exception from
                // any element ends the loop, leaving later trays in this batch unpainted.
                foreach (CableTray cableTray in cableTrays)
                {
                    cableTrayMaterialService.PaintCableTray(cableTray);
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
            config.UpdaterName = "CableTray Material Updater";
            config.UpdaterInformation = "CableTray Material Updater";
            config.ChangePriority = ChangePriority.MEPFabricationContainment;
            // Each of the four updaters carries its own GUID; these differ only in the last
            // character.
            config.UpdaterGuid = new Guid("C928728B-22F5-4EF2-A9A2-0AA7DA82F01D");
        }
    }
}
