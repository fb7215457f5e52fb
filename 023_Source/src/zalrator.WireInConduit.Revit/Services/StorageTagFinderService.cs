/*
 * Marks elements with a JSON record holding an element id value, and finds tags in a view,
 * optionally by family name and by whether they carry a record. Select gathers the IndependentTags
 * that the view-scoped collector returns, while SelectOwnedByView takes only tags owned by that
 * view. Both then pass their result through FamilyName and then Filter with the contain flag. Save
 * writes the record and Contain or NotContain tests for it, all through one storage object built
 * with Setup.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;
using System.Linq;
using System;
using Resources;

namespace zalrator.WireInConduit.Revit.Services
{
    public partial class StorageTagFinderService
    {
        RevitJsonStorage<TagJsonStorage> jsonStorage;

        public StorageTagFinderService()
        {
            jsonStorage = new RevitJsonStorage<TagJsonStorage>(Setup);
        }

        public IEnumerable<IndependentTag> Select(Document document, View view, string familyName = null, bool contain = true)
        {
            // A collector scoped to the view returns elements visible in it, which can include
            // tags that the view does not own.
            var list = Select<IndependentTag>(document, view);

            return Filter(FamilyName(list, familyName), contain);
        }

        private IEnumerable<A> Select<A>(Document d, View e) where A : Element
        {
            return new FilteredElementCollector(d, e.Id)
                .WhereElementIsNotElementType()
                .OfClass(typeof(A))
                .Cast<A>();
        }

        public IEnumerable<IndependentTag> SelectOwnedByView(Document document, View view, string familyName = null, bool contain = true)
        {
            var list = SelectOwnedByView<IndependentTag>(document, view);
            return Filter(FamilyName(list, familyName), contain);
        }

        private IEnumerable<A> SelectOwnedByView<A>(Document d, View e) where A : Element
        {
            // OwnedByView keeps only view-specific elements whose owner view is this one.
            return new FilteredElementCollector(d)
                .WhereElementIsNotElementType()
                .OwnedByView(e.Id)
                .OfClass(typeof(A))
                .Cast<A>();
        }

        public IEnumerable<T> FamilyName<T>(IEnumerable<T> elements, string familyName)
            where T : Element
        {
            // A null name means no family filter, and the sequence is returned unchanged.
            if (familyName == null)
                return elements;

            // Compares the parameter's display string with ==, so the match is exact and
            // case-sensitive.
            return elements.Where(e => e.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsValueString() == familyName);
        }

        private bool Select(Element element, View view)
        {
            Document doc = element.Document;
            // A collector over just this element; intersecting it with the view collector leaves
            // one id when the element is visible in the view and none otherwise.
            FilteredElementCollector collector = new FilteredElementCollector(doc, new List<ElementId>() { element.Id });

            return new FilteredElementCollector(doc, view.Id)
                .IntersectWith(collector)
                .ToElementIds()
                .Count > 0;
        }

        public void Save(Element element, ElementId id)
        {
            var json = new TagJsonStorage()
            {
                ElementId = id.GetValue()
            };
            jsonStorage.Save(element, json);
        }

        public bool NotContain(Element element)
        {
            return !Contain(element);
        }
        public bool Contain(Element element)
        {
            return jsonStorage.Load(element) != null;
        }

        public class TagJsonStorage
        {
            public long ElementId { get; set; }
        }
        private void Setup(RevitSchemaSettings settings)
        {
            settings.SchemaName = StringTable.Text343();
            settings.SchemaDocumentation = StringTable.Text343();
            // Constructing the Guid throws FormatException if the table string is not in a GUID
            // format.
            settings.SchemaGuid = new Guid(StringTable.Text344());
            settings.VendorId = StringTable.Text49();

            settings.WriteAccessLevel = AccessLevel.Public;
            settings.ReadAccessLevel = AccessLevel.Public;
        }
    }
}
