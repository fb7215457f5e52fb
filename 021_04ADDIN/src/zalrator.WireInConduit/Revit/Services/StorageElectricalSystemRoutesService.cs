/*
 * Persists two lists of element ids, red and green, on circuit elements through RevitJsonStorage
 * under one fixed schema. Each add or remove loads the element's current data, changes one list
 * and saves it back, so each id costs one load and at most one save. Ids are accepted only for
 * conduit, cable tray and their fittings. Data is written only to elements of the two circuit
 * categories. Select and SelectAll find circuit elements with one multi-category filter, and
 * Select keeps only those that already carry data.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class StorageElectricalSystemRoutesService
    {
        /// <summary>
        /// Reads and writes ElectricalSystemRoutesJsonStorage objects on elements, using the schema
        /// set up in ElectricalSystemRoutesStorageSchema.
        /// </summary>
        private readonly RevitJsonStorage<ElectricalSystemRoutesJsonStorage> revitStorage;

        /// <summary>
        /// This one list drives both the collector filter and the IsCategory check before saving,
        /// so the two cannot drift apart.
        /// </summary>
        private readonly List<BuiltInCategory> builtInCategorys = new List<BuiltInCategory>()
        {
            BuiltInCategory.OST_ElectricalCircuit,
            BuiltInCategory.OST_ElectricalInternalCircuits,
        };

        private readonly ElementMulticategoryFilter elementFilter;

        public StorageElectricalSystemRoutesService()
        {
            this.revitStorage = new RevitJsonStorage<ElectricalSystemRoutesJsonStorage>(ElectricalSystemRoutesStorageSchema);
            this.elementFilter = new ElementMulticategoryFilter(builtInCategorys);
        }

        public ElementFilter ElementFilter => this.elementFilter;

        public IEnumerable<Element> Select(Document document)
        {
            // Only output ready elements with data
            return this.SelectByCategorysOnlyContain(document);
        }

        public IEnumerable<Element> SelectAll(Document document)
        {
            // Output all elements
            return this.SelectByCategorys(document);
        }

        private IEnumerable<Element> SelectByCategorysOnlyContain(Document document)
        {
            return this.SelectByCategorys(document)
                .Where(element => this.Contain(element));
        }

        private IEnumerable<Element> SelectByCategorys(Document document)
        {
            // Keeps non-type elements only, so circuit instances are returned and never their
            // types.
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                // filter the elements by multiple categories once
                // instead of filtering each category individually
                .WherePasses(this.ElementFilter)
                .Cast<Element>();
        }

        private bool IsCategory(Element element)
        {
            var builtInCategory = element.Category.Id.GetBuiltInCategory();
            return builtInCategorys.Contains(builtInCategory);
        }

        private bool IsRouteCategory(Document document, ElementId id)
        {
            // The id must resolve to an element in the same document as the circuit.
            var builtInCategory = document.GetElement(id).Category.Id.GetBuiltInCategory();

            // Only these four categories are accepted as route members. RedAdd and GreenAdd ignore
            // ids of any other element.
            return new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_ConduitFitting,
                BuiltInCategory.OST_CableTrayFitting,
                BuiltInCategory.OST_Conduit,
                BuiltInCategory.OST_CableTray,
            }.Contains(builtInCategory);
        }

        private ElectricalSystemRoutesJsonStorage LoadStorage(Element element)
        {
            var data = this.revitStorage.Load(element);
            // An element with no stored data reads as two empty lists, so callers never get null
            // from here.
            if (data == null) data = new ElectricalSystemRoutesJsonStorage();
            return data;
        }

        private class ElectricalSystemRoutesJsonStorage
        {
            public IList<ElementId> RedElementIds { get; set; } = new List<ElementId>();
            public IList<ElementId> GreenElementIds { get; set; } = new List<ElementId>();
        }

        private void SaveStorage(Element element, ElectricalSystemRoutesJsonStorage data)
        {
            // Saves are skipped for elements outside the circuit categories, so adds on such
            // elements change nothing stored.
            if (IsCategory(element))
                this.revitStorage.Save(element, data);
        }

        public IList<ElementId> RedLoad(Element element)
        {
            var dataStorage = LoadStorage(element);
            // The list belongs to the loaded object. This method saves nothing, so changes made to
            // the returned list are not written back.
            return dataStorage.RedElementIds;
        }

        public void RedAdd(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                RedAdd(element, id);
            }
        }

        public void RedAdd(Element element, ElementId id)
        {
            var dataStorage = LoadStorage(element);
            // Duplicate and non-route ids are skipped without a save. For example, adding the same
            // conduit id twice stores it once.
            if (!dataStorage.RedElementIds.Contains(id) && IsRouteCategory(element.Document, id))
            {
                dataStorage.RedElementIds.Add(id);
                SaveStorage(element, dataStorage);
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
            var dataStorage = LoadStorage(element);
            // Remove returns false when the id is absent, and then nothing is written.
            if (dataStorage.RedElementIds.Remove(id))
            {
                SaveStorage(element, dataStorage);
            }
        }

        public void RedClear(Element element)
        {
            var dataStorage = LoadStorage(element);
            dataStorage.RedElementIds.Clear();
            // Saves even when the list was already empty.
            SaveStorage(element, dataStorage);
        }

        public IList<ElementId> GreenLoad(Element element)
        {
            var dataStorage = LoadStorage(element);
            return dataStorage.GreenElementIds;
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
            var dataStorage = LoadStorage(element);
            // Same rule as RedAdd. Each id added is saved at once, before the next id is loaded.
            if (!dataStorage.GreenElementIds.Contains(id) && IsRouteCategory(element.Document, id))
            {
                dataStorage.GreenElementIds.Add(id);
                SaveStorage(element, dataStorage);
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
            var dataStorage = LoadStorage(element);
            if (dataStorage.GreenElementIds.Remove(id))
            {
                SaveStorage(element, dataStorage);
            }
        }

        public void GreenClear(Element element)
        {
            var dataStorage = LoadStorage(element);
            dataStorage.GreenElementIds.Clear();
            SaveStorage(element, dataStorage);
        }

        public bool Contain(Element element)
        {
            // True whenever storage returns data for the element, whatever its lists hold.
            return this.revitStorage.Load(element) is not null;
        }

        public void Reset(Element element)
        {
            this.revitStorage.Reset(element);
        }

        private void ElectricalSystemRoutesStorageSchema(RevitSchemaSettings schemaSettings)
        {
            schemaSettings.SchemaName = "ElectricalSystemRoutes";
            schemaSettings.SchemaDocumentation = "ElectricalSystemRoutes";
            // The schema is identified by this GUID, so data saved on elements is read back only
            // under the same GUID.
            schemaSettings.SchemaGuid = new Guid("7CE01FD0-1127-4FA1-AC09-75CE98427710");
            schemaSettings.VendorId = "ExampleVendor";
            schemaSettings.WriteAccessLevel = AccessLevel.Public;
            schemaSettings.ReadAccessLevel = AccessLevel.Public;
        }
    }
}
