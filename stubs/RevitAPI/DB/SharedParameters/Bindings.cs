// Part of the stand-in for Autodesk Revit: parameter bindings. Binding a definition to categories puts its parameter on
// the elements of those categories (instances for an instance binding, element types for a type binding).
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public abstract partial class Binding { }

    public abstract partial class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }

    public partial class InstanceBinding : ElementBinding
    {
        public InstanceBinding() : this(null) { }
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public partial class TypeBinding : ElementBinding
    {
        public TypeBinding() : this(null) { }
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    public partial class CategorySet
    {
        public void Clear() => items.Clear();
    }

    public partial class Settings
    {
        public Categories Categories => new Categories { document = document };
    }

    public partial class Categories
    {
        internal Categories() { }
        public Category get_Item(BuiltInCategory builtInCategory) => Category.Of(document, builtInCategory);
    }

    /// <summary>The document's bindings, in insertion order; a definition is kept by its parameter element.</summary>
    public partial class BindingMap
    {
        readonly Document document;
        internal readonly List<KeyValuePair<ParameterElement, ElementBinding>> items = new List<KeyValuePair<ParameterElement, ElementBinding>>();

        internal BindingMap(Document document)
        {
            this.document = document;
            foreach (var element in document.Elements.OfType<ParameterElement>().Where(e => e.LoadedBinding != null)) element.Rebind(this);
        }

        public int Size => Live.Count();
        public bool IsEmpty => Size == 0;

        IEnumerable<KeyValuePair<ParameterElement, ElementBinding>> Live => items.Where(i => i.Key.IsValidObject);

        public bool Contains(Definition definition) => Find(definition) != null;
        /// <summary>A copy of the binding: a change to its categories takes effect through ReInsert.</summary>
        public Binding get_Item(Definition definition) => Live.Where(i => i.Key == Find(definition)).Select(i => Copy(i.Value)).FirstOrDefault();

        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, GroupTypeId.Data);
        public bool Insert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
        {
            if (Contains(definition)) return false;
            Put(definition, (ElementBinding)binding, groupTypeId);
            return true;
        }

        public bool ReInsert(Definition definition, Binding binding) => ReInsert(definition, binding, GroupTypeId.Data);
        public bool ReInsert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
        {
            if (!Contains(definition)) return false;
            Put(definition, (ElementBinding)binding, groupTypeId);
            return true;
        }

        public bool Remove(Definition definition)
        {
            var element = Find(definition);
            if (element == null) return false;
            document.EnsureModifiable();
            Unbind(element);
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(Live.ToList());

        ParameterElement Find(Definition definition) =>
            definition == null ? null : Live.Select(i => i.Key).FirstOrDefault(e => e.GetDefinition() == definition ||
                (definition is ExternalDefinition external && e is SharedParameterElement shared && shared.GuidValue == external.GUID));

        void Put(Definition definition, ElementBinding binding, ForgeTypeId groupTypeId)
        {
            document.EnsureModifiable();
            var element = Find(definition) ?? ParameterElement.For(document, definition);
            Forget(element);
            element.GetDefinition().SetGroupTypeId(groupTypeId);
            var item = new KeyValuePair<ParameterElement, ElementBinding>(element, Copy(binding));
            items.Add(item);
            document.Record(() => items.Remove(item));
            foreach (var target in document.Elements)
                if (target.Category != null && item.Value.Categories.Contains(target.Category) && (target is ElementType) == (binding is TypeBinding)) element.AddTo(target);
                else element.RemoveFrom(target);
        }

        void Unbind(ParameterElement element)
        {
            Forget(element);
            foreach (var target in document.Elements) element.RemoveFrom(target);
        }

        void Forget(ParameterElement element)
        {
            foreach (var item in items.Where(i => i.Key == element).ToList())
            {
                var index = items.IndexOf(item);
                items.RemoveAt(index);
                document.Record(() => items.Insert(index, item));
            }
        }

        static ElementBinding Copy(ElementBinding binding)
        {
            var categories = new CategorySet();
            foreach (var category in binding.Categories) categories.Insert(category);
            return binding is TypeBinding ? (ElementBinding)new TypeBinding(categories) : new InstanceBinding(categories);
        }
    }

    public partial class DefinitionBindingMapIterator
    {
        readonly List<KeyValuePair<ParameterElement, ElementBinding>> items;
        int index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<ParameterElement, ElementBinding>> items) { this.items = items; }

        public void Reset() => index = -1;
        public bool MoveNext() => ++index < items.Count;
        public Definition Key => items[index].Key.GetDefinition();
        public object Current => items[index].Value;
    }

    public partial class Document
    {
        BindingMap bindings;

        public BindingMap ParameterBindings => bindings ?? (bindings = new BindingMap(this));

        /// <summary>A new element gets the parameters bound to its category.</summary>
        partial void Created(Element element)
        {
            if (element.Category == null) return;
            foreach (var item in ParameterBindings.items.Where(i => i.Key.IsValidObject && i.Value.Categories.Contains(element.Category) && (element is ElementType) == (i.Value is TypeBinding)).ToList())
                item.Key.AddTo(element);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        internal Application() { }

        public DB.CategorySet NewCategorySet() => new DB.CategorySet();
        public DB.InstanceBinding NewInstanceBinding(DB.CategorySet categorySet) => new DB.InstanceBinding(categorySet);
        public DB.TypeBinding NewTypeBinding(DB.CategorySet categorySet) => new DB.TypeBinding(categorySet);
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        Creation.Application create;

        public Creation.Application Create => create ?? (create = new Creation.Application());
    }
}
