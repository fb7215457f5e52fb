// Part of the stand-in for Autodesk Revit: categories (one per BuiltInCategory, named after it).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Category
    {
        static readonly Dictionary<BuiltInCategory, Category> all = new Dictionary<BuiltInCategory, Category>();

        Category(BuiltInCategory builtIn)
        {
            BuiltInCategory = builtIn;
            Id = new ElementId(builtIn);
            Name = builtIn.ToString().StartsWith("OST_") ? builtIn.ToString().Substring(4) : builtIn.ToString();
        }

        public ElementId Id { get; }
        public string Name { get; internal set; }
        public BuiltInCategory BuiltInCategory { get; }

        public static Category GetCategory(Document document, BuiltInCategory builtIn) => Of(document, builtIn);
        public static Category GetCategory(Document document, ElementId id) => Enum.IsDefined(typeof(BuiltInCategory), (int)id.Value) ? Of(document, (BuiltInCategory)(int)id.Value) : null;

        internal static Category Of(BuiltInCategory builtIn)
        {
            if (builtIn == BuiltInCategory.INVALID) return null;
            lock (all)
            {
                if (!all.TryGetValue(builtIn, out var category))
                    all[builtIn] = category = new Category(builtIn);
                return category;
            }
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class CategorySet : IEnumerable<Category>
    {
        readonly List<Category> items = new List<Category>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Category category) { if (items.Contains(category)) return false; items.Add(category); return true; }
        public bool Contains(Category category) => items.Contains(category);
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
