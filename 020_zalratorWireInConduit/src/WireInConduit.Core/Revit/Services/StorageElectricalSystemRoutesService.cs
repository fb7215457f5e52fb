/*
 * Persists, on electrical circuit and switch system elements, a JSON record with two lists of ids
 * coloured red and green, using RevitJsonStorage under the ElectricalSystemRoutes schema. Every
 * operation loads the record afresh, changes it and saves it back, so nothing is cached between
 * calls. Ids are added only when they belong to conduit, conduit fitting, cable tray or cable tray
 * fitting elements and are not already in that list. Saving happens only when the host element is
 * in one of the two circuit categories.
 */
using Newtonsoft.Json;
using zalrator.Revit.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class StorageElectricalSystemRoutesService
    {
        /// <summary>
        /// Serialized shape of the stored record. The lists start empty, so a fresh record has
        /// empty lists rather than nulls.
        /// </summary>
        private class ElectricalSystemRoutesJsonStorage
        {
            public IList<ElementId> RedElementIds { get; set; } = new List<ElementId>();
            public IList<ElementId> GreenElementIds { get; set; } = new List<ElementId>();
        }

        private readonly RevitJsonStorage<ElectricalSystemRoutesJsonStorage> revitStorage;
        public StorageElectricalSystemRoutesService()
        {
            // The schema method is passed as a callback that fills in the schema settings.
            revitStorage = new RevitJsonStorage<ElectricalSystemRoutesJsonStorage>(ElectricalSystemRoutesStorageSchema);
            // Assigned before the filter is built from it. IsCategory reads the same list.
            builtInCategorys = new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_ElectricalCircuit,
                BuiltInCategory.OST_SwitchSystem
            };

            elementFilter = new ElementMulticategoryFilter(builtInCategorys);
        }

        private readonly List<BuiltInCategory> builtInCategorys;
        private readonly ElementMulticategoryFilter elementFilter;

        public ElementFilter ElementFilter => elementFilter;

        /// <summary>
        /// Restricts to elements that already hold a record; SelectAll returns every circuit and
        /// switch system.
        /// </summary>
        public IEnumerable<Element> Select(Document document)
        {
            return SelectByCategorysOnlyContain(document);
        }
        public IEnumerable<Element> SelectAll(Document document)
        {
            return SelectByCategorys(document);
        }
        private IEnumerable<Element> SelectByCategorysOnlyContain(Document document)
        {
            // Contain performs a storage load for each candidate element.
            return SelectByCategorys(document).Where(element => Contain(element));
        }
        private IEnumerable<Element> SelectByCategorys(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WherePasses(ElementFilter)
                .Cast<Element>();
        }

        /// <summary>
        /// SaveStorage uses this check, so records are never written to elements outside the two
        /// host categories.
        /// </summary>
        private bool IsCategory(Element element)
        {
            var id = element.Category.Id.GetBuiltInCategory();
            return builtInCategorys.Contains(id);
        }

        /// <summary>
        /// Looks up the element behind id and checks whether it is a conduit or cable tray element
        /// or fitting.
        /// </summary>
        private bool IsRouteCategory(Document document, ElementId id)
        {
            var routesBuiltInCategorys = new List<BuiltInCategory>
            {
                BuiltInCategory.OST_Conduit,
                BuiltInCategory.OST_ConduitFitting,
                BuiltInCategory.OST_CableTray,
                BuiltInCategory.OST_CableTrayFitting,
            };

            var category = document.GetElement(id).Category.Id.GetBuiltInCategory();
            return (routesBuiltInCategorys.Contains(category));
        }

        /// <summary>
        /// A missing record becomes an empty one, so callers never receive null lists. Changes to
        /// that empty record persist only if SaveStorage is called.
        /// </summary>
        private ElectricalSystemRoutesJsonStorage LoadStorage(Element element)
        {
            var data = revitStorage.Load(element);
            if (data == null)
            {
                data = new ElectricalSystemRoutesJsonStorage();
            }
            return data;
        }

        /// <summary>
        /// For other categories the call does nothing, and no error is raised.
        /// </summary>
        private void SaveStorage(Element element, ElectricalSystemRoutesJsonStorage data)
        {
            if (IsCategory(element))
            {
                revitStorage.Save(element, data);
            }
        }

        public IList<ElementId> RedLoad(Element element)
        {
            return LoadStorage(element).RedElementIds;
        }
        /// <summary>
        /// Each id is loaded, checked and saved on its own, so N ids cost up to N load and save
        /// cycles.
        /// </summary>
        public void RedAdd(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                RedAdd(element, id);
            }
        }
        /// <summary>
        /// The second if is the body of the first, so both must hold: the id must be new to the
        /// list and must name a route element. An id already present, or a wall's id, leaves the
        /// record unsaved.
        /// </summary>
        public void RedAdd(Element element, ElementId id)
        {
            var data = LoadStorage(element);
            if(!data.RedElementIds.Contains(id))
            if (IsRouteCategory(element.Document, id))
            {
                data.RedElementIds.Add(id);
                SaveStorage(element, data);
            }
        }
        public void RedRemove(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                RedRemove(element, id);
            }
        }
        /// <summary>
        /// Saves only when Remove actually found the id.
        /// </summary>
        public void RedRemove(Element element, ElementId id)
        {
            var data = LoadStorage(element);
            if (data.RedElementIds.Remove(id))
            {
                SaveStorage(element, data);
            }
        }

        /// <summary>
        /// Saves even when the list was already empty. An element without a record therefore gets
        /// one, and Contain becomes true afterwards.
        /// </summary>
        public void RedClear(Element element)
        {
            var data = LoadStorage(element);
            data.RedElementIds.Clear();
            SaveStorage(element, data);
        }

        public IList<ElementId> GreenLoad(Element element)
        {
            return LoadStorage(element).GreenElementIds;
        }
        public void GreenAdd(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                GreenAdd(element, id);
            }
        }
        /// <summary>
        /// Green version of RedAdd, with the same duplicate and category checks.
        /// </summary>
        public void GreenAdd(Element element, ElementId id)
        {
            var data = LoadStorage(element);
            if (!data.GreenElementIds.Contains(id))
            if (IsRouteCategory(element.Document, id))
            {
                data.GreenElementIds.Add(id);
                SaveStorage(element, data);
            }
        }

        public void GreenRemove(Element element, IEnumerable<ElementId> ids)
        {
            foreach (var id in ids)
            {
                GreenRemove(element, id);
            }
        }

        /// <summary>
        /// Saves only when the id was present in the green list.
        /// </summary>
        public void GreenRemove(Element element, ElementId id)
        {
            var data = LoadStorage(element);
            if (data.GreenElementIds.Remove(id))
            {
                SaveStorage(element, data);
            }
        }

        public void GreenClear(Element element)
        {
            var data = LoadStorage(element);
            data.GreenElementIds.Clear();
            SaveStorage(element, data);
        }

        /// <summary>
        /// Uses the raw Load instead of LoadStorage, because LoadStorage never returns null.
        /// </summary>
        public bool Contain(Element element)
        {
            return revitStorage.Load(element) != null;
        }

        /// <summary>
        /// RoutesService.Clear relies on this to drop an element's record.
        /// </summary>
        public void Reset(Element element)
        {
            revitStorage.Reset(element);
        }

        /// <summary>
        /// Identifies the extensible-storage schema the record is stored under. Stored data is
        /// found through this schema's Guid, so changing it stops existing records from being
        /// found.
        /// </summary>
        private void ElectricalSystemRoutesStorageSchema(RevitSchemaSettings schemaSettings)
        {
            schemaSettings.SchemaName = "ElectricalSystemRoutes";
            schemaSettings.SchemaDocumentation = "ElectricalSystemRoutes";
            schemaSettings.SchemaGuid = new System.Guid("7CE01FD0-1127-4FA1-AC09-75CE98427710");
            schemaSettings.VendorId = "zalrator";
            schemaSettings.WriteAccessLevel = AccessLevel.Public;
            schemaSettings.ReadAccessLevel = AccessLevel.Public;
        }
    }
}
