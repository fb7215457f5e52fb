// Part of the stand-in for Autodesk Revit: element filters and the collector over a document's elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class ElementFilter : IDisposable
    {
        public bool Inverted { get; protected set; }
        public bool PassesFilter(Element element) => element != null && Matches(element) != Inverted;
        public bool PassesFilter(Document document, ElementId id) => PassesFilter(document.GetElement(id));
        internal abstract bool Matches(Element element);
        public void Dispose() { }
    }

    public partial class ElementClassFilter : ElementFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        public ElementClassFilter(Type type, bool inverted) : this(type) { Inverted = inverted; }
        internal override bool Matches(Element element) => type.IsInstanceOfType(element);
    }

    public partial class ElementCategoryFilter : ElementFilter
    {
        readonly ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category)) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : this(category) { Inverted = inverted; }
        public ElementCategoryFilter(ElementId categoryId) { this.categoryId = categoryId; }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : this(categoryId) { Inverted = inverted; }
        internal override bool Matches(Element element) => (element.Category?.Id ?? ElementId.InvalidElementId) == categoryId;
    }

    public partial class ElementMulticategoryFilter : ElementFilter
    {
        readonly HashSet<ElementId> ids;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { ids = new HashSet<ElementId>(categories.Select(c => new ElementId(c))); }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : this(categories) { Inverted = inverted; }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) { ids = new HashSet<ElementId>(categoryIds); }
        internal override bool Matches(Element element) => element.Category != null && ids.Contains(element.Category.Id);
    }

    public partial class ElementIsElementTypeFilter : ElementFilter
    {
        public ElementIsElementTypeFilter() { }
        public ElementIsElementTypeFilter(bool inverted) { Inverted = inverted; }
        internal override bool Matches(Element element) => element is ElementType;
    }

    public partial class LogicalOrFilter : ElementFilter
    {
        readonly IList<ElementFilter> filters;
        public LogicalOrFilter(ElementFilter a, ElementFilter b) : this(new List<ElementFilter> { a, b }) { }
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters; }
        internal override bool Matches(Element element) => filters.Any(f => f.PassesFilter(element));
    }

    public partial class LogicalAndFilter : ElementFilter
    {
        readonly IList<ElementFilter> filters;
        public LogicalAndFilter(ElementFilter a, ElementFilter b) : this(new List<ElementFilter> { a, b }) { }
        public LogicalAndFilter(IList<ElementFilter> filters) { this.filters = filters; }
        internal override bool Matches(Element element) => filters.All(f => f.PassesFilter(element));
    }

    public partial class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document document;
        IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            this.document = document;
            elements = document.Elements;
        }

        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            elements = elements.Where(e => !(e is ElementType) && IsInView(e, viewId));
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> ids) : this(document)
        {
            var set = new HashSet<ElementId>(ids);
            elements = elements.Where(e => set.Contains(e.Id));
        }

        /// <summary>Whether an element shows in a view: elements owned by another view stay out; the parts refine this.</summary>
        internal static bool IsInView(Element element, ElementId viewId) => !(element is View) && (element.OwnerViewId == ElementId.InvalidElementId || element.OwnerViewId == viewId);

        FilteredElementCollector Where(Func<Element, bool> predicate) { elements = elements.Where(predicate); return this; }

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => OfCategoryId(new ElementId(category));
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => Where(e => e.Category?.Id == categoryId);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));
        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) { var set = new HashSet<ElementId>(ids); return Where(e => !set.Contains(e.Id)); }
        public FilteredElementCollector UnionWith(FilteredElementCollector other) { var mine = elements.ToList(); elements = mine.Union(other.elements).OrderBy(e => e.Id.Value).ToList(); return this; }
        public FilteredElementCollector IntersectWith(FilteredElementCollector other) { var theirs = new HashSet<Element>(other.elements); return Where(theirs.Contains); }

        public IList<Element> ToElements() => elements.ToList();
        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
        public Element FirstElement() => elements.FirstOrDefault();
        public ElementId FirstElementId() => elements.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
        public IEnumerator<Element> GetEnumerator() => elements.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }
}
