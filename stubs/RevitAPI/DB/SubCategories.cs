// Part of the stand-in for Autodesk Revit: sub-categories (line styles are the sub-categories of Lines). The stand-in's
// categories are shared by all documents; a sub-category lives in its document as a GraphicsStyle element (made, undone
// and deleted like any element), and a category lists the sub-categories of the documents still open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum GraphicsStyleType { Projection }

    public partial class GraphicsStyle : Element
    {
        public Category GraphicsStyleCategory { get; internal set; }
    }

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
            style.GraphicsStyleCategory = this;
        }

        public Category Parent { get; }
        public CategoryNameMap SubCategories => new CategoryNameMap(subCategories.Where(c => c.style.IsValidObject && c.style.Document.IsValidObject));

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

        /// <summary>A sub-category changes inside a transaction of its document; a top category has no document here.</summary>
        void Change(Action undo)
        {
            var document = style?.Document;
            if (document == null) return;
            document.EnsureModifiable();
            document.Record(undo);
            document.Modified(style);
        }

        internal Category NewSubcategory(Document document, string name)
        {
            document.EnsureModifiable();
            if (Parent != null) throw new Exceptions.ArgumentException("The category cannot have sub-categories.");
            if (subCategories.Any(c => c.style.Document == document && c.style.IsValidObject && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                throw new Exceptions.ArgumentException($"The name {name} is already in use.");
            var subCategory = new Category(this, name, document.CreateElement(new GraphicsStyle { Name = name }));
            subCategories.Add(subCategory);
            document.Record(() => subCategories.Remove(subCategory));
            return subCategory;
        }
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
