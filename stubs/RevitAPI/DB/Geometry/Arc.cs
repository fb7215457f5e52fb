// Part of the stand-in for Autodesk Revit: circular arcs (center, radius, angles between the x and y axes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Arc : Curve
    {
        readonly XYZ center, xAxis, yAxis;
        readonly double radius;
        double startAngle, endAngle;

        Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            this.center = center; this.radius = radius; this.startAngle = startAngle; this.endAngle = endAngle;
            this.xAxis = xAxis.Normalize(); this.yAxis = yAxis.Normalize();
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 0 || endAngle <= startAngle) throw new Exceptions.ArgumentException("The radius or the angles are not valid.");
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        public override XYZ GetEndPoint(int index) => Evaluate(index == 0 ? 0 : 1, true);
        public override double Length => radius * (endAngle - startAngle);
        public override XYZ Evaluate(double parameter, bool normalized)
        {
            var angle = normalized ? startAngle + (endAngle - startAngle) * parameter : parameter;
            return center + xAxis * (radius * Math.Cos(angle)) + yAxis * (radius * Math.Sin(angle));
        }
        public override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(center), radius, startAngle, endAngle, transform.OfVector(xAxis), transform.OfVector(yAxis));
        public override IList<XYZ> Tessellate() => Enumerable.Range(0, 17).Select(i => Evaluate(i / 16.0, true)).ToList();

        /// <summary>The nearest point of the arc; the parameter is the angle.</summary>
        public override IntersectionResult Project(XYZ point)
        {
            var v = point - center;
            var angle = Math.Atan2(v.DotProduct(yAxis), v.DotProduct(xAxis));
            while (angle < startAngle) angle += 2 * Math.PI;
            if (angle > endAngle) angle = GetEndPoint(0).DistanceTo(point) <= GetEndPoint(1).DistanceTo(point) ? startAngle : endAngle;
            var p = Evaluate(angle, false);
            return new IntersectionResult { XYZPoint = p, Parameter = angle, Distance = p.DistanceTo(point) };
        }

        public override double GetEndParameter(int index) => index == 0 ? startAngle : endAngle;
        public override void MakeBound(double startParameter, double endParameter) { startAngle = startParameter; endAngle = endParameter; }
        public override Curve Clone() => new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
    }
}
