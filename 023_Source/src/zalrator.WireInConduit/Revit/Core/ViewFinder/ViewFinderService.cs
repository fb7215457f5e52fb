/*
 * Links drafting views to a base equipment element by storing the element's id as JSON in
 * extensible storage on each view. One storage object is built per service, using the schema from
 * SetupSettings. Save writes the id and GetBaseEquipamentId reads it back. FindAll keeps the
 * drafting views that carry any data, and Find keeps those whose stored id matches the given
 * element.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;
using zalrator.WireInConduit.Revit;
using Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.ViewFinder
{
    public class ViewFinderService
    {
        /// <summary>
        /// JSON payload kept on each view; the id is held as a long taken from ElementId.GetValue,
        /// so it can be written out and later rebuilt into an ElementId.
        /// </summary>
        public class BaseEquipamentJson
        {
            public long BaseEquipamentId { get; set; }
        }

        RevitJsonStorage<BaseEquipamentJson> storage;
        public ViewFinderService()
        {
            storage = new RevitJsonStorage<BaseEquipamentJson>(SetupSettings);
        }

        public List<View> FindAll(Document document)
        {
            List<View> views = new FilteredElementCollector(document)
                .OfClass(typeof(ViewDrafting)).Cast<View>().ToList();
            // Keeps only views with stored data, so the Load in the loop below returns a payload
            // for each view and the log line can read its id.
            views = views.Where(SchemaFilter).ToList();
            foreach (var view in views)
            {
                var baseEquipament = storage.Load(view);
                Log.WriteLine($"{view.Name}:{baseEquipament.BaseEquipamentId}", nameof(ViewFinderService), nameof(FindAll));
            }
            return views;
        }

        public List<View> Find(Document document, ElementId baseEquipamentId)
        {
            var views = new FilteredElementCollector(document)
                .OfClass(typeof(ViewDrafting)).Cast<View>().ToList();
            return views.Where(v =>
            {
                var baseEquipament = storage.Load(v);
                if (baseEquipament != null)
                {
                    // Compares the stored long with the numeric value of the id; views without
                    // data never match.
                    if (baseEquipament.BaseEquipamentId.Equals(baseEquipamentId.GetValue()))
                        return true;
                }
                return false;
            }).ToList();
        }

        public void Save(View view, ElementId baseEquipamentId)
        {
            // Writing extensible storage changes the model, so Revit requires an open transaction
            // here; a later Save on the same view goes through the same storage schema.
            storage.Save(view, new()
            {
                BaseEquipamentId = baseEquipamentId.GetValue()
            });
        }

        public ElementId GetBaseEquipamentId(View view)
        {
            var baseEquipament = storage.Load(view);
            if (baseEquipament != null)
            {
                // Rebuilds the id from the stored number; nothing here checks that the element
                // still exists in the document.
                return ElementIdUtils.New(baseEquipament.BaseEquipamentId);
            }

            // Views without stored data give InvalidElementId rather than null.
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Fixes the schema identity that every Load and Save on this storage uses; Public read and
        /// write access lets code outside this vendor read and write the data.
        /// </summary>
        private void SetupSettings(RevitSchemaSettings settings)
        {
            settings.SchemaName = "zalrator.WireInConduit.ViewFinder";
            settings.SchemaDocumentation = "zalrator.WireInConduit.ViewFinder";

            settings.SchemaGuid = new Guid("A247D7B8-D6EC-4DEE-91C3-B350AFEEB549");

            settings.VendorId = StringTable.Text49();

            settings.WriteAccessLevel = AccessLevel.Public;
            settings.ReadAccessLevel = AccessLevel.Public;
        }

        private bool SchemaFilter(View view)
        {
            if (storage.Load(view) != null)
                return true;
            return false;
        }
    }
}
