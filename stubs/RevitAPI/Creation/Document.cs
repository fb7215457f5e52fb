// Part of the stand-in for Autodesk Revit: Document.Create, the creation methods (model curves, dimensions, reference planes),
// and Document.FamilyCreate, those of a family document.
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        readonly DB.Document document;
        internal Document(DB.Document document) { this.document = document; }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            var normal = sketchPlane.GetPlane().Normal;
            var origin = sketchPlane.GetPlane().Origin;
            if (Geometry.Points(geometryCurve).Any(p => System.Math.Abs((p - origin).DotProduct(normal)) > 1e-6))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is not in the sketch plane.");
            ModelCurve curve = geometryCurve is Line ? new ModelLine() : new ModelCurve();
            curve.Name = "Model Lines";
            curve.sketchPlaneId = sketchPlane.Id;
            curve.Location = new LocationCurve { Curve = geometryCurve, Owner = curve };
            return document.CreateElement(curve);
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references) => NewDimension(view, line, references, null);

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            document.EnsureModifiable();
            var type = dimensionType ?? document.Elements.OfType<DimensionType>().FirstOrDefault(t => t.StyleType == DimensionStyleType.Linear);
            var dimension = new Dimension { Name = type?.Name ?? "Dimension", OwnerViewId = view.Id, TypeId = type?.Id ?? ElementId.InvalidElementId };
            dimension.Measure(document, view, line, references.ToList());
            return document.CreateElement(dimension);
        }

        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            var direction = freeEnd - bubbleEnd;
            var normal = direction.CrossProduct(cutVec);
            if (direction.IsZeroLength() || normal.IsZeroLength()) throw new Autodesk.Revit.Exceptions.ArgumentException("The reference plane is not well defined.");
            return document.CreateElement(new ReferencePlane { Name = "Reference Plane", BubbleEnd = bubbleEnd, FreeEnd = freeEnd, Normal = normal.Normalize() });
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class FamilyItemFactory : ItemFactoryBase
    {
        readonly DB.Document document;
        internal FamilyItemFactory(DB.Document document) { this.document = document; }
        internal override DB.Document Owner => document;
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public Creation.Document Create => new Creation.Document(this);
        public Creation.FamilyItemFactory FamilyCreate => new Creation.FamilyItemFactory(this);
    }
}
