// Part of the stand-in for Autodesk Revit: placing a family instance (its connectors are the type's, JSON "connectors"
// of the FamilySymbol in the family's own coordinates), its facing and hand orientation, flipping, moving, rotating
// and copying elements (a family instance's connectors go with it).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Column }
}

namespace Autodesk.Revit.Creation
{
    public abstract partial class ItemFactoryBase
    {
        internal abstract DB.Document Owner { get; }

        /// <summary>A family instance of the type at the point; on a sketch plane its axes are the plane's.</summary>
        public DB.FamilyInstance NewFamilyInstance(DB.XYZ location, DB.FamilySymbol symbol, DB.Element host, StructuralType structuralType)
        {
            var document = Owner;
            document.EnsureModifiable();
            if (!symbol.IsActive) throw new Autodesk.Revit.Exceptions.ArgumentException("The family symbol is not active.");
            var axes = DB.Transform.Identity;
            if (host is DB.SketchPlane plane)
            {
                var p = plane.GetPlane();
                axes.BasisX = p.XVec;
                axes.BasisY = p.YVec;
                axes.BasisZ = p.Normal;
            }
            var instance = new DB.FamilyInstance { Name = symbol.Name, TypeId = symbol.Id, Category = symbol.Category };
            instance.Location = new DB.LocationPoint { Point = location, Owner = instance };
            instance.axes = axes;
            document.CreateElement(instance);
            var own = DB.Connectors.Of(instance);
            foreach (var definition in DB.Connectors.Of(symbol))
            {
                var connector = new DB.Connector(instance, own.Count) { Origin = location + axes.OfVector(definition.Origin), Domain = definition.Domain, ConnectorType = definition.ConnectorType };
                connector.CopyFrom(definition, axes);
                own.Add(connector);
            }
            instance.RefreshBox();
            return instance;
        }
    }

    public partial class Document : ItemFactoryBase
    {
        internal override DB.Document Owner => document;
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Connector
    {
        /// <summary>The stand-in's own: a placed instance's connector takes the type's shape, size and turned direction.</summary>
        internal void CopyFrom(Connector definition, Transform axes)
        {
            shape = definition.shape;
            radius = definition.radius;
            width = definition.width;
            height = definition.height;
            direction = axes.OfVector(definition.direction ?? XYZ.BasisZ);
            foreach (var a in definition.associated) associated[a.Key] = a.Value;
        }

        /// <summary>The stand-in's own: moves a family instance's connector with its owner (undone with the transaction).</summary>
        internal void TransformBy(Transform transform)
        {
            var origin = Origin;
            var old = direction;
            Origin = transform.OfPoint(origin);
            direction = transform.OfVector(old ?? XYZ.BasisZ);
            Owner.Document?.Record(() => { Origin = origin; direction = old; });
        }
    }

    public partial class Family
    {
        public ElementId FamilyCategoryId => FamilyCategory?.Id ?? ElementId.InvalidElementId;
    }

    public partial class FamilyInstance
    {
        internal Transform axes;

        Transform Axes => axes ?? Transform.Identity;
        public XYZ FacingOrientation => Axes.BasisY;
        public XYZ HandOrientation => Axes.BasisX;
        public Transform GetTransform()
        {
            var transform = Transform.Identity;
            transform.BasisX = Axes.BasisX; transform.BasisY = Axes.BasisY; transform.BasisZ = Axes.BasisZ;
            transform.Origin = (Location as LocationPoint)?.Point ?? XYZ.Zero;
            return transform;
        }
        public bool FacingFlipped { get; private set; }

        /// <summary>Mirrors the instance across the plane of its hand and up directions.</summary>
        public bool flipFacing()
        {
            Document.EnsureModifiable();
            var origin = (Location as LocationPoint)?.Point ?? XYZ.Zero;
            var facing = FacingOrientation;
            var mirror = Transform.Identity;
            mirror.BasisX = XYZ.BasisX - facing * (2 * facing.X);
            mirror.BasisY = XYZ.BasisY - facing * (2 * facing.Y);
            mirror.BasisZ = XYZ.BasisZ - facing * (2 * facing.Z);
            mirror.Origin = origin - mirror.OfVector(origin);
            TransformBy(mirror);
            FacingFlipped = !FacingFlipped;
            Document.Record(() => FacingFlipped = !FacingFlipped);
            Document.Modified(this);
            return true;
        }

        internal override void Move(XYZ translation)
        {
            base.Move(translation);
            foreach (var connector in Connectors.Of(this)) connector.TransformBy(Transform.CreateTranslation(translation));
        }

        /// <summary>The stand-in's own: turns or mirrors the instance, its axes and connectors.</summary>
        internal void TransformBy(Transform transform)
        {
            var old = axes;
            var turned = Transform.Identity;
            turned.BasisX = transform.OfVector(Axes.BasisX);
            turned.BasisY = transform.OfVector(Axes.BasisY);
            turned.BasisZ = transform.OfVector(Axes.BasisZ);
            axes = turned;
            Document.Record(() => axes = old);
            if (Location is LocationPoint point)
            {
                var oldPoint = point.Point;
                point.Point = transform.OfPoint(oldPoint);
                Document.Record(() => point.Point = oldPoint);
            }
            foreach (var connector in Connectors.Of(this)) connector.TransformBy(transform);
            RefreshBox();
        }

        /// <summary>The stand-in's own: a placed instance without a model box is as big as its connectors reach.</summary>
        internal void RefreshBox()
        {
            if (axes == null || !(Location is LocationPoint point) || Connectors.Of(this).Count == 0) return;
            var reach = Connectors.Of(this).Select(c => c.Origin - point.Point).ToList();
            BoxMin = new XYZ(reach.Min(r => r.X) - 0.01, reach.Min(r => r.Y) - 0.01, reach.Min(r => r.Z) - 0.01);
            BoxMax = new XYZ(reach.Max(r => r.X) + 0.01, reach.Max(r => r.Y) + 0.01, reach.Max(r => r.Z) + 0.01);
        }
    }

    public static partial class ElementTransformUtils
    {
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            document.EnsureModifiable();
            var element = document.GetElement(elementToRotate) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.");
            var rotation = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            if (element is FamilyInstance instance) instance.TransformBy(rotation);
            else if (element.Location is LocationCurve location) location.Curve = location.Curve.CreateTransformed(rotation);
            else throw new Exceptions.ArgumentException("The element cannot be rotated.");
            document.Modified(element);
        }

        /// <summary>A copy of the element (type, level, category, parameters, location) moved by the translation.</summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            document.EnsureModifiable();
            var element = document.GetElement(elementToCopy) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.");
            var copy = (Element)Activator.CreateInstance(element.GetType(), true);
            copy.Name = element.Name;
            copy.Category = element.Category;
            copy.TypeId = element.TypeId;
            copy.LevelId = element.LevelId;
            foreach (var parameter in element.parameters) copy.AddParameter(parameter.Definition, parameter.StorageType, parameter.RawValue, parameter.SharedGuid).IsReadOnly = parameter.IsReadOnly;
            var move = Transform.CreateTranslation(translation);
            if (element.Location is LocationCurve curve) copy.Location = new LocationCurve { Curve = curve.Curve.CreateTransformed(move), Owner = copy };
            else if (element.Location is LocationPoint point) copy.Location = new LocationPoint { Point = move.OfPoint(point.Point), Owner = copy };
            document.CreateElement(copy);
            if (element is FamilyInstance instance && copy is FamilyInstance copied)
            {
                copied.axes = instance.axes;
                var own = Connectors.Of(copied);
                foreach (var c in Connectors.Of(instance))
                {
                    var connector = new Connector(copied, own.Count) { Origin = move.OfPoint(c.Origin), Domain = c.Domain, ConnectorType = c.ConnectorType };
                    connector.CopyFrom(c, Transform.Identity);
                    own.Add(connector);
                }
            }
            return new List<ElementId> { copy.Id };
        }
    }
}
