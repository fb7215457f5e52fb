/*
 * Stores red and green element-id lists as JSON in extensible storage on electrical circuit and
 * switch system elements. Each edit loads the element's storage, or a new empty one, changes a
 * list and saves it back. Saves are skipped for elements outside those two categories. Adds skip
 * ids already present and ids whose element is not a conduit, a cable tray or a fitting of either.
 * SelectAll returns the non-type circuit and switch system elements, and Select keeps only those
 * that already hold storage.
 */
using Autodesk.Revit.DB;
using Resources;
using zalrator.Revit.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class StorageElectricalSystemRoutesService
    {
        /// <summary>
        /// Configured in the constructor. The schema GUID identifies the stored data, so data
        /// already saved in documents is tied to that GUID.
        /// </summary>
        private RevitJsonStorage<ElectricalSystemRoutesJsonStorage> jsonStorage;
        /// <summary>
        /// Serves both as the collector filter and as the owner-category check in SaveStorage.
        /// </summary>
        private List<BuiltInCategory> builtInCategories;
        private ElementMulticategoryFilter filterCategories;
        public StorageElectricalSystemRoutesService()
        {
            jsonStorage = new RevitJsonStorage<ElectricalSystemRoutesJsonStorage>(settings =>
            {
                settings.SchemaName = StringTable.Text339();
                settings.SchemaDocumentation = StringTable.Text339();
                settings.SchemaGuid = new Guid("4A6A315F-B824-4F26-9DEA-E37407AE7B9A");
                settings.VendorId = StringTable.Text49();
                settings.WriteAccessLevel = AccessLevel.Public;
                settings.ReadAccessLevel = AccessLevel.Public;
            });

            builtInCategories = new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_ElectricalCircuit,
                BuiltInCategory.OST_SwitchSystem,
            };
            filterCategories = new ElementMulticategoryFilter(builtInCategories);
        }

        public ElementFilter ElementFilter => filterCategories;

        public IEnumerable<Element> Select(Document document)
        {
            return SelectAll(document).Where(e => Contain(e));
        }
        public IEnumerable<Element> SelectAll(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WherePasses(ElementFilter)
                .Cast<Element>();
        }

        private bool AllowedCategory(Element element)
        {
            var categoryType = element.Category.Id.GetBuiltInCategory();
            return builtInCategories.Contains(categoryType);
        }
        /// <summary>
        /// Checks the target element, not the owner. Only conduit, conduit fitting, cable tray and
        /// cable tray fitting ids may enter a list.
        /// </summary>
        private bool AllowedCategory(Document document, ElementId elementId)
        {
            var categoryType = document.GetElement(elementId).Category.Id.GetBuiltInCategory();
            return new List<BuiltInCategory>()
            {
                 BuiltInCategory.OST_Conduit,
                 BuiltInCategory.OST_ConduitFitting,
                 BuiltInCategory.OST_CableTray,
                 BuiltInCategory.OST_CableTrayFitting,
            }
            .Contains(categoryType);
        }

        /// <summary>
        /// Falls back to empty lists, so callers never receive a null storage or a null list.
        /// </summary>
        private ElectricalSystemRoutesJsonStorage GetStorage(Element element)
        {
            var storage = jsonStorage.Load(element);
            if (storage == null)
                storage = new ElectricalSystemRoutesJsonStorage();
            return storage;
        }

        /// <summary>
        /// For elements outside the owner categories the change is dropped without an error, and a
        /// later load still returns the old data.
        /// </summary>
        private void SaveStorage(Element element, ElectricalSystemRoutesJsonStorage storage)
        {
            if (AllowedCategory(element))
                jsonStorage.Save(element, storage);
        }


        public class ElectricalSystemRoutesJsonStorage
        {
            public IList<ElementId> RedElementIds { get; set; } = new List<ElementId>();
            public IList<ElementId> GreenElementIds { get; set; } = new List<ElementId>();
        }

        /// <summary>
        /// The list comes from a freshly loaded copy, so changing it does not persist unless the
        /// storage is saved.
        /// </summary>
        public IList<ElementId> RedLoad(Element element)
        {
            var storage = GetStorage(element);
            return storage.RedElementIds;
        }

        /// <summary>
        /// Each id is loaded, checked and saved on its own, so n ids mean up to n separate saves.
        /// </summary>
        public void RedAdd(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                RedAdd(element, id);
            }
        }

        public void RedAdd(Element element, ElementId id)
        {
            var storage = GetStorage(element);
            // Contains prevents duplicates, and the category test resolves the id through the
            // element's own document.
            if (!storage.RedElementIds.Contains(id) && AllowedCategory(element.Document, id))
            {
                storage.RedElementIds.Add(id);
                SaveStorage(element, storage);
            }
        }

        public void RedRemove(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                RedRemove(element, id);
            }
        }
        public void RedRemove(Element element, ElementId id)
        {
            var storage = GetStorage(element);
            // Remove returns false when the id is absent, and then nothing is saved.
            if (storage.RedElementIds.Remove(id))
            {
                SaveStorage(element, storage);
            }
        }

        /// <summary>
        /// Saves even when the list was already empty. On an owner element with no storage, this
        /// creates empty storage, after which Contain returns true.
        /// </summary>
        public void RedClear(Element element)
        {
            var storage = GetStorage(element);
            storage.RedElementIds.Clear();
            SaveStorage(element, storage);
        }

        public IList<ElementId> GreenLoad(Element element)
        {
            var storage = GetStorage(element);
            return storage.GreenElementIds;
        }

        public void GreenAdd(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                GreenAdd(element, id);
            }
        }

        public void GreenAdd(Element element, ElementId id)
        {
            var storage = GetStorage(element);
            if (!storage.GreenElementIds.Contains(id) && AllowedCategory(element.Document, id))
            {
                storage.GreenElementIds.Add(id);
                SaveStorage(element, storage);
            }
        }

        public void GreenRemove(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                GreenRemove(element, id);
            }
        }

        public void GreenRemove(Element element, ElementId id)
        {
            // Same as RedRemove: storage is saved only if the id was actually in the green list.
            var storage = GetStorage(element);
            if (storage.GreenElementIds.Remove(id))
            {
                SaveStorage(element, storage);
            }
        }

        /// <summary>
        /// Like RedClear, this can create empty storage on an owner element that had none.
        /// </summary>
        public void GreenClear(Element element)
        {
            var storage = GetStorage(element);
            storage.GreenElementIds.Clear();
            SaveStorage(element, storage);
        }

        /// <summary>
        /// True whenever storage exists, even if both lists are empty.
        /// </summary>
        public bool Contain(Element element)
        {
            return jsonStorage.Load(element) != null;
        }

        public void Reset(Element element)
        {
            jsonStorage.Reset(element);
        }
    }
}
