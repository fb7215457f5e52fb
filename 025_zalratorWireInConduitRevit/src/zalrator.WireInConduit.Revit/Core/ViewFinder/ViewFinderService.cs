/*
 * Tags drafting views with the id of a base equipment element through Revit extensible storage,
 * and finds those views again. The constructor builds one RevitJsonStorage from the
 * BaseEquipamentSchema callback. Save, Find and FindAll all share it, so a view tagged by Save is
 * what Find and FindAll later match. Ids are stored as the long value from GetValue.
 */
using zalrator.Revit.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.ViewFinder
{
    internal class ViewFinderService : AppDocumentCommand
    {
        /// <summary>
        /// RevitJsonStorage
        /// </summary>
        private RevitJsonStorage<BaseEquipamentJson> baseEquipamentStorage;

        public ViewFinderService(Document document) : base(document)
        {
            baseEquipamentStorage = new RevitJsonStorage<BaseEquipamentJson>(this.BaseEquipamentSchema);
        }

        /// <summary>
        /// FindAll Views
        /// </summary>
        /// <returns></returns>
        public List<View> FindAll()
        {
            // Only ViewDrafting instances are searched; no other view type is returned even if it
            // holds stored data.
            var collector = new FilteredElementCollector(this.GetDocument());

            var views = collector
                .OfClass(typeof(ViewDrafting))
                .Cast<View>()
                .ToList();

            views = views.Where(view =>
            {
                var value = baseEquipamentStorage.Load(view);
                return value is not null;
            }).ToList();

            // Each kept view is loaded a second time to log its name and stored id.
            foreach (var view in views)
            {
                var data = baseEquipamentStorage.Load(view);
                Log.WriteLine($"{view.Name} - {data.BaseEquipamentId}");
            }

            return views;
        }

        /// <summary>
        /// Find View by Id.
        /// </summary>
        /// <param name="baseEquipamentId"></param>
        /// <returns></returns>
        public List<View> Find(ElementId baseEquipamentId)
        {
            var collector = new FilteredElementCollector(this.GetDocument());
            var views = collector
                .OfClass(typeof(ViewDrafting))
                .Cast<View>()
                .ToList();

            // A view matches when it has stored data and its id equals the long value of
            // baseEquipamentId; views without data are skipped, and several views can match one
            // id.
            return views.Where(view =>
            {
                var data = baseEquipamentStorage.Load(view);
                if(data is not null)
                {
                    if (data.BaseEquipamentId == baseEquipamentId.GetValue())
                        return true;
                }
                return false;
            }).ToList();
        }

        /// <summary>
        /// Save to the View.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="baseEquipamentId"></param>
        public void Save(View view, ElementId baseEquipamentId)
        {
            // Writes a new record on the view that holds only the element's long id value.
            baseEquipamentStorage.Save(view, new BaseEquipamentJson()
            {
                BaseEquipamentId = baseEquipamentId.GetValue()
            });
        }

        /// <summary>
        /// Schema Settings.
        /// </summary>
        /// <param name="schemaSettings"></param>
        private void BaseEquipamentSchema(RevitSchemaSettings schemaSettings)
        {
            schemaSettings.SchemaName = "BaseEquipament";
            schemaSettings.SchemaDocumentation = "BaseEquipament";
            // Revit identifies a schema by its GUID, so changing it would leave data saved under
            // the old schema out of reach of Load.
            schemaSettings.SchemaGuid = new System.Guid("335DC338-27F9-4849-AD74-3554CD21FBD6");
            schemaSettings.VendorId = "ExampleVendor";
            schemaSettings.WriteAccessLevel = AccessLevel.Public;
            schemaSettings.ReadAccessLevel = AccessLevel.Public;
        }

        /// <summary>
        /// BaseEquipamentJson
        /// </summary>
        class BaseEquipamentJson
        {
            public long BaseEquipamentId { get; set; }
        }
    }
}
