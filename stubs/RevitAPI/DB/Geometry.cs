// Part of the stand-in for Autodesk Revit: points, vectors, curves, transforms and boxes with real vector math.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < 1e-9;
        public XYZ Normalize() { var l = GetLength(); return l < 1e-12 ? Zero : new XYZ(X / l, Y / l, Z / l); }
        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double s) => new XYZ(X * s, Y * s, Z * s);
        public XYZ Divide(double s) => new XYZ(X / s, Y / s, Z / s);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double TripleProduct(XYZ m, XYZ n) => DotProduct(m.CrossProduct(n));
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) <= tolerance;
        public double AngleTo(XYZ o)
        {
            var d = GetLength() * o.GetLength();
            return d < 1e-12 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(o) / d)));
        }
        /// <summary>The angle from this vector to right, both projected on the plane of normal, counterclockwise (0 to 2 pi).</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            XYZ p = this - n * DotProduct(n), q = right - n * right.DotProduct(n);
            var angle = Math.Atan2(p.CrossProduct(q).DotProduct(n), p.DotProduct(q));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double s) => a.Multiply(s);
        public static XYZ operator *(double s, XYZ a) => a.Multiply(s);
        public static XYZ operator /(XYZ a, double s) => a.Divide(s);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
    }

    public abstract partial class GeometryObject
    {
        public Visibility Visibility { get; internal set; } = Visibility.Visible;
    }

    public enum Visibility { Visible = 1 }

    public abstract partial class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        public double ApproximateLength => Length;
        public bool IsBound { get; protected set; } = true;
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Curve CreateTransformed(Transform transform);
        public Reference Reference { get; internal set; }
        public Reference GetEndPointReference(int index) => Reference == null ? null : new Reference(Reference, index);

        /// <summary>The point at the parameter (Origin), the first and second derivatives there by central differences
        /// (BasisX, BasisY) and their cross product (BasisZ).</summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            const double h = 1e-4;
            XYZ point = Evaluate(parameter, normalized), before = Evaluate(parameter - h, normalized), after = Evaluate(parameter + h, normalized);
            var derivatives = Transform.Identity;
            derivatives.Origin = point;
            derivatives.BasisX = (after - before) / (2 * h);
            derivatives.BasisY = (after - 2 * point + before) / (h * h);
            derivatives.BasisZ = derivatives.BasisX.CrossProduct(derivatives.BasisY);
            return derivatives;
        }
    }

    public partial class Line : Curve
    {
        XYZ start, end;
        Line(XYZ start, XYZ end, bool bound) { this.start = start; this.end = end; IsBound = bound; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.DistanceTo(endpoint2) < 1e-9) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            return new Line(endpoint1, endpoint2, true);
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, origin + direction.Normalize(), false);

        public XYZ Origin => start;
        public XYZ Direction => (end - start).Normalize();
        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;
        public override double Length => IsBound ? start.DistanceTo(end) : double.PositiveInfinity;
        public override XYZ Evaluate(double parameter, bool normalized) => normalized ? start + (end - start) * parameter : start + Direction * parameter;
        public override Curve CreateTransformed(Transform transform) => new Line(transform.OfPoint(start), transform.OfPoint(end), IsBound);
    }

    public partial class Transform
    {
        public Transform(Transform source) { Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; }
        Transform() { }

        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };
        public static Transform CreateTranslation(XYZ v) { var t = Identity; t.Origin = v; return t; }
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            var u = axis.Normalize();
            XYZ Rotate(XYZ v) => v * Math.Cos(angle) + u.CrossProduct(v) * Math.Sin(angle) + u * (u.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = Rotate(XYZ.BasisX), BasisY = Rotate(XYZ.BasisY), BasisZ = Rotate(XYZ.BasisZ) };
            t.Origin = point - t.OfVector(point);
            return t;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public double Determinant => BasisX.TripleProduct(BasisY, BasisZ);

        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform right) => new Transform { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };
        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        public Transform Inverse
        {
            get
            {
                var det = Determinant;
                var c0 = BasisY.CrossProduct(BasisZ) / det;
                var c1 = BasisZ.CrossProduct(BasisX) / det;
                var c2 = BasisX.CrossProduct(BasisY) / det;
                // rows of the inverse matrix are c0, c1, c2
                var t = new Transform { BasisX = new XYZ(c0.X, c1.X, c2.X), BasisY = new XYZ(c0.Y, c1.Y, c2.Y), BasisZ = new XYZ(c0.Z, c1.Z, c2.Z) };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }
    }

    public partial class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
    }

    public partial class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        internal Reference(Reference parent, int index) { ElementId = parent.ElementId; Index = index; Type = parent.Type; GeometryId = parent.GeometryId; }
        public ElementId ElementId { get; }
        public ElementId LinkedElementId => ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; internal set; }
        internal int Index { get; } = -1;
    }
}
