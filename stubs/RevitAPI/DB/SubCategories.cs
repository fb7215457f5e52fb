// Part of the stand-in for Autodesk Revit: sub-categories (line styles are the sub-categories of Lines). A category
// reached through a document (Settings.Categories, Category.GetCategory) is that document's: it holds the document's
// sub-categories, and equals the category of the same BuiltInCategory reached elsewhere. A sub-category lives in its
// document as a GraphicsStyle element (made, undone and deleted like any element).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum GraphicsStyleType { Projection }

    public partial class GraphicsStyle : Element { }

    public partial class Category
    {
        readonly List<Category> subCategories = new List<Category>();
        readonly GraphicsStyle style;
        readonly Dictionary<GraphicsStyleType, int> lineWeights = new Dictionary<GraphicsStyleType, int>();
        Color lineColor = new Color(0, 0, 0);

        Category(Category parent, string name, GraphicsStyle style)
        {
            Parent = parent;
            Name = name;
            BuiltInCategory = BuiltInCategory.INVALID;
            Id = style.Id;
            this.style = style;
        }

        Category(BuiltInCategory builtIn, Document document) : this(builtIn) { this.document = document; }

        readonly Document document;

        /// <summary>The category as the document holds it.</summary>
        internal static Category Of(Document document, BuiltInCategory builtIn)
        {
            if (document == null || builtIn == BuiltInCategory.INVALID) return Of(builtIn);
            lock (document.categories)
            {
                if (!document.categories.TryGetValue(builtIn, out var category))
                    document.categories[builtIn] = category = new Category(builtIn, document);
                return category;
            }
        }

        public override bool Equals(object obj) => obj is Category c && (ReferenceEquals(this, c) || (BuiltInCategory != BuiltInCategory.INVALID && c.BuiltInCategory == BuiltInCategory));
        public override int GetHashCode() => BuiltInCategory != BuiltInCategory.INVALID ? BuiltInCategory.GetHashCode() : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public Category Parent { get; }
        public CategoryNameMap SubCategories => new CategoryNameMap(subCategories.Where(c => c.style.IsValidObject));

        public Color LineColor
        {
            get => lineColor;
            set { var old = lineColor; Change(() => lineColor = old); lineColor = value; }
        }

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType)
        {
            var had = lineWeights.TryGetValue(graphicsStyleType, out var old);
            Change(() => { if (had) lineWeights[graphicsStyleType] = old; else lineWeights.Remove(graphicsStyleType); });
            lineWeights[graphicsStyleType] = lineWeight;
        }

        /// <summary>A category reached through a document changes inside a transaction of it.</summary>
        void Change(Action undo)
        {
            var document = style != null ? style.Document : this.document;
            if (document == null) return;
            document.EnsureModifiable();
            document.Record(undo);
            document.Modified(style);
        }

        internal Category NewSubcategory(Document document, string name)
        {
            if (this.document != document) return Of(document, BuiltInCategory).NewSubcategory(document, name);
            document.EnsureModifiable();
            if (Parent != null) throw new Exceptions.ArgumentException("The category cannot have sub-categories.");
            if (subCategories.Any(c => c.style.IsValidObject && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                throw new Exceptions.ArgumentException($"The name {name} is already in use.");
            var subCategory = new Category(this, name, document.CreateElement(new GraphicsStyle { Name = name }));
            subCategories.Add(subCategory);
            document.Record(() => subCategories.Remove(subCategory));
            return subCategory;
        }
    }

    public partial class Document
    {
        internal readonly Dictionary<BuiltInCategory, Category> categories = new Dictionary<BuiltInCategory, Category>();
    }

    public partial class Categories
    {
        internal Document document;

        public Category NewSubcategory(Category parentCategory, string name) => parentCategory.NewSubcategory(document, name);
    }

    public partial class CategoryNameMap : IEnumerable
    {
        readonly List<Category> items;

        internal CategoryNameMap(IEnumerable<Category> items) { this.items = items.ToList(); }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
