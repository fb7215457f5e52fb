/*
 * Keeps a JSON record on family instances, conduits and cable trays that holds an element id,
 * stored through extensible storage with the schema that Setup configures. Save writes the record.
 * Load and Contain read it, and Reset clears it. Select scans the document for elements of the
 * listed classes that already carry a record. SelectWhere filters that scan down to the elements
 * whose stored id equals a given one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleStorage;
using zalrator.Revit.ExtensibleStorage.Utils;
using Resources;

namespace zalrator.WireInConduit.Revit.Services
{
    public class StorageElementRoutesService
    {
        public class ElementRoutesJsonStorage
        {
            public ElementId ElementId { get; set; }
        }
        public class ElectricalSystemRoutesJsonStorage
        {
            public List<ElementId> ElementIds { get; set; } = new List<ElementId>();
        }

        /// <summary>
        /// One storage object is built with Setup, so Save, Load, Contain and Reset all go through
        /// the same schema.
        /// </summary>
        RevitJsonStorage<ElementRoutesJsonStorage> jsonStorage;
        List<Type> types;

        public StorageElementRoutesService()
        {
            jsonStorage = new RevitJsonStorage<ElementRoutesJsonStorage>(Setup);

            // This list drives both the document scan in Select and the type check in Save.
            types = new List<Type>()
            {
                typeof(FamilyInstance),
                typeof(Conduit),
                typeof(CableTray),
            };
        }

        public IEnumerable<Element> Select(Document document)
        {
            var list = new List<Element>();
            foreach (var type in types)
            {
                list.AddRange(Select(document, type));
            }
            return list;
        }
        public IEnumerable<Element> SelectWhere(Document document, ElementId id)
        {
            // Loads each carrying element's record again and keeps the elements whose stored id
            // compares equal to id with ==.
            return Select(document).Where(e => Load(e) == id);
        }
        private IEnumerable<Element> Select(Document d, Type e)
        {
            // The collector narrows to instances of the given class, and Contain then drops the
            // elements that have no record.
            return new FilteredElementCollector(d)
                .WhereElementIsNotElementType()
                .OfClass(e)
                .Cast<Element>()
                .Where(Contain);
        }
        private IEnumerable<A> Select<A>(Document d) where A : Element
        {
            return new FilteredElementCollector(d)
                .WhereElementIsNotElementType()
                .OfClass(typeof(A))
                .Cast<A>()
                .Where(Contain);
        }

        public void Save(Element element, ElementId id)
        {
            // The check is on the exact runtime type, so an element whose class derives from a
            // listed type but is not itself listed is not saved, and no error is raised.
            if (types.Contains(element.GetType()))
            {
                var json = new ElementRoutesJsonStorage()
                {
                    ElementId = id
                };
                jsonStorage.Save(element, json);
            }
        }
        public ElementId Load(Element element)
        {
            return jsonStorage.Load(element).ElementId;
        }
        public bool Contain(Element element)
        {
            return jsonStorage.Load(element) != null;
        }
        public void Reset(Element element)
        {
            jsonStorage.Reset(element);
        }

        private void Setup(RevitSchemaSettings settings)
        {
            settings.SchemaName = StringTable.Text341();
            settings.SchemaDocumentation = StringTable.Text341();
            // Constructing the Guid throws FormatException if the table string is not in a GUID
            // format.
            settings.SchemaGuid = new Guid(StringTable.Text342());
            settings.VendorId = StringTable.Text49();

            settings.WriteAccessLevel = AccessLevel.Public;
            settings.ReadAccessLevel = AccessLevel.Public;
        }
    }
}
