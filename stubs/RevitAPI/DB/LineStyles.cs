// Part of the stand-in for Autodesk Revit: a sub-category's line pattern and graphics style, and sub-categories by name.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Category
    {
        readonly Dictionary<GraphicsStyleType, ElementId> linePatterns = new Dictionary<GraphicsStyleType, ElementId>();

        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType) => style;

        public ElementId GetLinePatternId(GraphicsStyleType graphicsStyleType) =>
            linePatterns.TryGetValue(graphicsStyleType, out var id) ? id : ElementId.InvalidElementId;

        public void SetLinePatternId(ElementId linePatternId, GraphicsStyleType graphicsStyleType)
        {
            var had = linePatterns.TryGetValue(graphicsStyleType, out var old);
            Change(() => { if (had) linePatterns[graphicsStyleType] = old; else linePatterns.Remove(graphicsStyleType); });
            linePatterns[graphicsStyleType] = linePatternId;
        }
    }

    public partial class CategoryNameMap
    {
        public bool Contains(string key) => items.Any(c => c.Name == key);
        public Category this[string key] => items.FirstOrDefault(c => c.Name == key);
    }
}
