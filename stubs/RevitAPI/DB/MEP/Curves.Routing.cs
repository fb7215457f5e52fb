// Part of the stand-in for Autodesk Revit: what MEP routing asks of curves: points along a curve, projection of a point,
// end parameters, bounding a copy of a curve between two parameters.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public abstract partial class Curve
    {
        public abstract IList<XYZ> Tessellate();
        public abstract IntersectionResult Project(XYZ point);
        public abstract double GetEndParameter(int index);
        public abstract void MakeBound(double startParameter, double endParameter);
        public abstract Curve Clone();
    }

    public partial class Line
    {
        public override IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };

        /// <summary>The nearest point of the line (within its bounds when bound); the parameter is the raw distance along it.</summary>
        public override IntersectionResult Project(XYZ point)
        {
            var t = (point - start).DotProduct(Direction);
            if (IsBound) t = System.Math.Max(0, System.Math.Min(start.DistanceTo(end), t));
            var p = start + Direction * t;
            return new IntersectionResult { XYZPoint = p, Parameter = t, Distance = p.DistanceTo(point) };
        }

        public override double GetEndParameter(int index) => index == 0 ? 0 : start.DistanceTo(end);

        public override void MakeBound(double startParameter, double endParameter)
        {
            var direction = Direction;
            var a = start + direction * startParameter;
            var b = start + direction * endParameter;
            if (a.DistanceTo(b) < 1e-9) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            start = a;
            end = b;
            IsBound = true;
        }

        public override Curve Clone() => new Line(GetEndPoint(0), GetEndPoint(1), IsBound);
    }

    public partial class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }
}
