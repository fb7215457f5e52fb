// Part of the stand-in for Autodesk Revit: detail curves drawn in a view (category Lines, owned by the view) with their
// line style, and curve arrays.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class CurveArray : IEnumerable
    {
        readonly List<Curve> curves = new List<Curve>();

        public void Append(Curve curve) => curves.Add(curve);
        public IEnumerator GetEnumerator() => curves.GetEnumerator();
    }

    public partial class CurveElement
    {
        ElementId lineStyleId = ElementId.InvalidElementId;

        /// <summary>The line style (a GraphicsStyle of a sub-category of Lines).</summary>
        public Element LineStyle
        {
            get => Document?.GetElement(lineStyleId);
            set { Document.EnsureModifiable(); var old = lineStyleId; lineStyleId = value?.Id ?? ElementId.InvalidElementId; Document.Record(() => lineStyleId = old); Document.Modified(this); }
        }
    }

    public partial class DetailCurve : CurveElement { }

    public partial class DetailLine : DetailCurve { }

    public partial class DetailCurveArray : IEnumerable
    {
        internal readonly List<DetailCurve> curves = new List<DetailCurve>();

        public IEnumerator GetEnumerator() => curves.GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation
{
    public abstract partial class ItemFactoryBase
    {
        /// <summary>A detail line (or curve) in the view.</summary>
        public DB.DetailCurve NewDetailCurve(DB.View view, DB.Curve geometryCurve)
        {
            var document = Owner;
            if (view == null || geometryCurve == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("view or curve");
            DB.DetailCurve curve = geometryCurve is DB.Line ? new DB.DetailLine() : new DB.DetailCurve();
            curve.Name = "Detail Line";
            curve.Category = DB.Category.GetCategory(document, DB.BuiltInCategory.OST_Lines);
            curve.OwnerViewId = view.Id;
            curve.Location = new DB.LocationCurve { Curve = geometryCurve, Owner = curve };
            return document.CreateElement(curve);
        }

        public DB.DetailCurveArray NewDetailCurveArray(DB.View view, DB.CurveArray curves)
        {
            var array = new DB.DetailCurveArray();
            foreach (DB.Curve curve in curves) array.curves.Add(NewDetailCurve(view, curve));
            return array;
        }
    }
}
