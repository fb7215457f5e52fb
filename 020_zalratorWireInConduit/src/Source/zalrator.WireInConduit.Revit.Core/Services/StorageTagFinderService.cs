/*
 * Finds IndependentTag elements in a view and separates them by whether they carry a JSON
 * extensible-storage entity, which Save writes onto a tag. Select gathers tags visible in the
 * view, and SelectOwnedByView gathers tags owned by it. Both pass their results through FamilyName
 * and then Filter, so the family match is applied before the storage check. Contain is the single
 * marking test, and every storage read and write goes through the one RevitJsonStorage built in
 * the constructor from TagStorageSchema.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class StorageTagFinderService
    {
        RevitJsonStorage<TagJsonStorage> revitStorage;
        public StorageTagFinderService()
        {
            // The schema method is passed as a callback that fills in the settings, so every load
            // and save in this class uses the same schema.
            revitStorage = new RevitJsonStorage<TagJsonStorage>(TagStorageSchema, null);
        }

        public IEnumerable<IndependentTag> Select(Document document, View view, string familyName = null, bool contain = true)
        {
            var elements = Select<IndependentTag>(document, view);
            return Filter(FamilyName(elements, familyName), contain);
        }

        private IEnumerable<T> Select<T>(Document document, View view) where T : Element
        {
            return new FilteredElementCollector(document, view.Id)
                .WhereElementIsNotElementType()
                .OfClass(typeof(T))
                .Cast<T>();
        }

        public IEnumerable<IndependentTag> SelectOwnedByView(Document document, View view, string familyName = null, bool contain = true)
        {
            var elements = SelectOwnedByView<IndependentTag>(document, view);
            return Filter(FamilyName(elements, familyName), contain);
        }
        private IEnumerable<T> SelectOwnedByView<T>(Document document, View view) where T : Element
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OwnedByView(view.Id)
                .OfClass(typeof(T))
                .Cast<T>();
        }

        public IEnumerable<T> Filter<T>(IEnumerable<T> elements, bool contain = true) where T : Element
        {
            // With contain true, only tags that already hold a stored entity pass; with false,
            // only unmarked tags pass, such as tags never written through Save.
            return elements.Where(element => Contain(element) == contain);
        }
        public IEnumerable<T> FamilyName<T>(IEnumerable<T> elements, string familyName) where T : Element
        {
            // A null name skips this filter; otherwise the displayed text of the family parameter
            // must match exactly, including case.
            if (familyName == null) return elements;
            return elements.Where(element => element.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsValueString() == familyName);
        }
        private bool IsVisible(Element element, View view)
        {
            var document = element.Document;
            var collector = new FilteredElementCollector(document, new List<ElementId>() { element.Id });
            return (new FilteredElementCollector(document, view.Id).IntersectWith(collector).ToElementIds().Count > 0);
        }

        public void Save(Element element, ElementId id)
        {
            // The stored value is whatever id the caller passes in; Contain only checks whether an
            // entity is present.
            var jsonStorage = new TagJsonStorage()
            {
                ElementId = (id).GetValue()
            };
            revitStorage.Save(element, jsonStorage);
        }
        public bool NotContain(Element element)
        {
            return !Contain(element);
        }
        public bool Contain(Element element)
        {
            var target = revitStorage.Load(element);
            return target != null;
        }

        #region Storage Class

        private class TagJsonStorage
        {
            public long ElementId { get; set; }
        }

        private void TagStorageSchema(RevitSchemaSettings schemaSettings)
        {
            schemaSettings.SchemaName = "TagLegend";
            schemaSettings.SchemaDocumentation = "TagLegend";
            // The GUID identifies the schema, so tags saved under it are found again only while it
            // stays unchanged.
            schemaSettings.SchemaGuid = new Guid("7CE01FD0-1127-4FA1-AC09-75CE98423516");
            schemaSettings.VendorId = "ExampleVendor";
            schemaSettings.WriteAccessLevel = AccessLevel.Public;
            schemaSettings.ReadAccessLevel = AccessLevel.Public;
        }

        #endregion
    }
}
