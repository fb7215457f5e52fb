/*
 * Links drafting views to a base equipment element by storing that element's id as a JSON record
 * in extensible storage on each view, under the BaseEquipament schema. Save writes the record.
 * Find returns the drafting views whose stored id equals a given element's id. FindAll returns
 * every drafting view that carries a record at all and logs each view's name and stored id. Both
 * lookups collect every drafting view in the document and load storage from each one, so their
 * cost grows with the number of drafting views.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Base.AppCommand;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.ViewFinder
{
    internal class ViewFinderService : AppDocumentCommand
    {
        /// <summary>
        /// The stored record holds the element id as a long, written by Save from the id's
        /// GetValue.
        /// </summary>
        private class BaseEquipamentJson
        {
            public long BaseEquipamentId { get; set; }
        }
        RevitJsonStorage<BaseEquipamentJson> baseEquipamentStorage;

        public ViewFinderService(Document document) : base(document)
        {
            // BaseEquipamentSchema is passed as a callback that fills in the schema settings used
            // by this storage.
            baseEquipamentStorage = new RevitJsonStorage<BaseEquipamentJson>(BaseEquipamentSchema);
        }

        public List<View> FindAll()
        {
            var document = GetDocument();

            var viewList = new FilteredElementCollector(document)
                .OfClass(typeof(ViewDrafting))
                .Cast<View>().ToList();

            // Load returning null marks a view without a record, and such views are dropped.
            viewList = viewList.Where(view =>
            {
                var json = baseEquipamentStorage.Load(view);
                if (json != null)
                    return true;
                return false;
            }).ToList();

            // Load is called a second time for each kept view, only to log its stored id.
            foreach (var view in viewList)
            {
                var json = baseEquipamentStorage.Load(view);
                Log.WriteLine($"{view.Name} - {json.BaseEquipamentId}");
            }

            return viewList;
        }

        public List<View> Find(ElementId baseEquipamentId)
        {
            var document = GetDocument();

            var viewList = new FilteredElementCollector(document)
                .OfClass(typeof(ViewDrafting))
                .Cast<View>().ToList();

            return viewList.Where(view =>
            {
                var json = baseEquipamentStorage.Load(view);
                if (json != null)
                {
                    // Matches when the stored long equals the id's long value. For example, a view
                    // saved with 12345 is returned for an id whose GetValue is 12345.
                    if (json.BaseEquipamentId.Equals(baseEquipamentId.GetValue()))
                        return true;
                }
                return false;
            }).ToList();
        }

        public void Save(View view, ElementId baseEquipamentId)
        {
            baseEquipamentStorage.Save(view, new BaseEquipamentJson()
            {
                BaseEquipamentId = baseEquipamentId.GetValue(),
            });
        }

        /// <summary>
        /// The schema Guid identifies the stored data, so changing it would leave records saved
        /// under the old Guid unread. Public read and write levels let any add-in read and write
        /// these records.
        /// </summary>
        private void BaseEquipamentSchema(RevitSchemaSettings schemaSettings)
        {
            schemaSettings.SchemaName = "BaseEquipament";
            schemaSettings.SchemaDocumentation = "BaseEquipament";
            schemaSettings.SchemaGuid = new Guid("335DC338-27F9-4849-AD74-3554CD21FBD6");
            schemaSettings.VendorId = "zalrator";
            schemaSettings.WriteAccessLevel = AccessLevel.Public;
            schemaSettings.ReadAccessLevel = AccessLevel.Public;
        }
    }
}
