/*
 * Stores a single ElementId as a JSON record on FamilyInstance, Conduit and CableTray elements,
 * under the ElementRoutes schema via RevitJsonStorage. Select gathers every element of those three
 * classes that holds a record. SelectWhere narrows that set to the elements whose stored id equals
 * a given id. Save writes only when the element's exact runtime type is one of the three listed.
 */
using Newtonsoft.Json;
using zalrator.Revit.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class StorageElementRoutesService
    {
        private class ElementRoutesJsonStorage
        {
            public ElementId ElementId { get; set; }
        }

        private class ElectricalSystemRoutesJsonStorage
        {
            public List<ElementId> ElementIds { get; set; } = new List<ElementId>();
        }

        private readonly RevitJsonStorage<ElementRoutesJsonStorage> revitStorage;
        public StorageElementRoutesService()
        {
            // The schema method is passed as a callback that configures the storage.
            revitStorage = new RevitJsonStorage<ElementRoutesJsonStorage>(ElementRoutesStorageSchema);

            // Used both to choose which classes Select collects and to decide whether Save may
            // write.
            types = new List<System.Type>()
            {
                typeof(FamilyInstance),
                typeof(Conduit),
                typeof(CableTray)
            };
        }

        private readonly List<System.Type> types;

        /// <summary>
        /// Runs one collector per listed class and concatenates the results.
        /// </summary>
        public IEnumerable<Element> Select(Document document)
        {
            var list = new List<Element>();
            foreach (var type in types)
            {
                list.AddRange(Select(document, type));
            }
            return list;
        }

        /// <summary>
        /// Every element reaching Load here has already passed Contain in Select, so each has a
        /// record.
        /// </summary>
        public IEnumerable<Element> SelectWhere(Document document, ElementId id)
        {
            return Select(document)
                .Where(element => Load(element) == id);
        }

        private IEnumerable<Element> Select(Document document, System.Type type)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(type)
                .Cast<Element>()
                .Where(element => Contain(element));
        }
        /// <summary>
        /// Typed variant of the per-class query, returning elements already cast to T.
        /// </summary>
        private IEnumerable<T> Select<T>(Document document) where T : Element
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(T))
                .Cast<T>()
                .Where(element => Contain(element));
        }

        /// <summary>
        /// GetType is compared for exact equality, so a subclass of a listed type is not written.
        /// For other types nothing is stored.
        /// </summary>
        public void Save(Element element, ElementId id)
        {
            if (types.Contains(element.GetType()))
            {
                var data = new ElementRoutesJsonStorage()
                {
                    ElementId = id
                };
                revitStorage.Save(element, data);
            }
        }

        /// <summary>
        /// Reads the stored id; callers in this class call it only after Contain has found a
        /// record.
        /// </summary>
        public ElementId Load(Element element)
        {
            return revitStorage.Load(element).ElementId;
        }

        public bool Contain(Element element)
        {
            return revitStorage.Load(element) != null;
        }

        public void Reset(Element element)
        {
            revitStorage.Reset(element);
        }

        /// <summary>
        /// Records are found through this schema's Guid, so changing it stops existing records from
        /// being found.
        /// </summary>
        private void ElementRoutesStorageSchema(RevitSchemaSettings schemaSettings)
        {
            schemaSettings.SchemaName = "ElementRoutes";
            schemaSettings.SchemaDocumentation = "ElementRoutes";
            schemaSettings.SchemaGuid = new System.Guid("7CE01FD0-1127-4FA1-AC09-75CE98427777");
            schemaSettings.VendorId = "zalrator";
            schemaSettings.WriteAccessLevel = AccessLevel.Public;
            schemaSettings.ReadAccessLevel = AccessLevel.Public;
        }
    }
}
