// Part of the stand-in for Autodesk Revit: direct shapes, elements of a category that hold the geometry given to them.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class DirectShape : Element
    {
        internal List<GeometryObject> shape = new List<GeometryObject>();

        public static DirectShape CreateElement(Document document, ElementId categoryId) =>
            document.CreateElement(new DirectShape { Category = Category.GetCategory(document, categoryId) });

        public void SetName(string name) => Name = name;

        public void SetShape(IList<GeometryObject> shape)
        {
            Document.EnsureModifiable();
            var old = this.shape;
            this.shape = shape.ToList();
            Document.Record(() => this.shape = old);
            Document.Modified(this);
        }
    }
}
