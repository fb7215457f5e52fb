/*
 * Dynamic model updater that repaints conduits with their material whenever one is added or its
 * type changes. It registers only where the material parameter exists and the stored Conduit
 * switch is on. Each run paints every added or modified conduit through ConduitMaterialService,
 * then calls UpdateLogger.Check.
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
    public class ConduitMaterialUpdater : IRevitUpdater
    {
        private readonly ConduitMaterialService conduitMaterialService;
        private readonly StorageService storageService;
        public ConduitMaterialUpdater()
        {
            this.conduitMaterialService = new ConduitMaterialService();
            this.storageService = new StorageService();
        }
        public bool CanRegisterUpdater(Document document)
        {
            // Both conditions must hold; because GetData reads a missing entry as Conduit false,
            // the updater stays off until the switch is saved.
            return conduitMaterialService.IsMaterialParameterExists(document) && storageService.GetData(document).Conduit;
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
            return new ElementClassFilter(typeof(Conduit));
        }

        public void Execute(UpdaterData data)
        {
            Document doc = data.GetDocument();
            var ids = new List<ElementId>();
            ids.AddRange(data.GetAddedElementIds());
            ids.AddRange(data.GetModifiedElementIds());

            var conduits = ids.Select(id => doc.GetElement(id));

            try
            {
                // The cast relies on ElementFilter limiting ids to conduits; an exception from any
                // element ends the loop, leaving later conduits in this batch unpainted.
                foreach (Conduit conduit in conduits)
                {
                    conduitMaterialService.PaintConduit(conduit);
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
            config.UpdaterName = "Conduit Material Updater";
            config.UpdaterInformation = "Conduit Material Updater";
            config.ChangePriority = ChangePriority.MEPFabricationContainment;
            // Each of the four updaters carries its own GUID; these differ only in the last
            // character.
            config.UpdaterGuid = new Guid("C928728B-22F5-4EF2-A9A2-0AA7DA82F01B");
        }
    }
}
