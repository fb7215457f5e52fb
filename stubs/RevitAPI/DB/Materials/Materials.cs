// Part of the stand-in for Autodesk Revit: materials and painted faces. A face is painted by its place among the
// element's solid faces (1..6 for a box, as the geometry numbers them); the JSON model keeps an element's paint as
// "paint": {"face": materialId} and its group as "groupId": id.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Material : Element
    {
        Material() { }

        public static ElementId Create(Document document, string name)
        {
            if (string.IsNullOrEmpty(name) || document.Elements.OfType<Material>().Any(m => m.Name == name))
                throw new Exceptions.ArgumentException($"The material name {name} is not unique.");
            return document.CreateElement(new Material { Name = name, Category = Category.Of(BuiltInCategory.OST_Materials) }).Id;
        }
    }

    public partial class Element
    {
        /// <summary>The stand-in's own: the material painted on each face, by the face's number.</summary>
        internal readonly Dictionary<int, ElementId> paint = new Dictionary<int, ElementId>();

        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>The stand-in's own: the number of the face among the element's solid faces (from 1).</summary>
        internal int FaceNumber(Face face)
        {
            var faces = (get_Geometry(new Options()) ?? Enumerable.Empty<GeometryObject>()).OfType<Solid>().SelectMany(s => s.Faces).ToList();
            var index = faces.FindIndex(f => f is PlanarFace p && face is PlanarFace q && p.Origin.IsAlmostEqualTo(q.Origin) && p.FaceNormal.IsAlmostEqualTo(q.FaceNormal));
            if (index < 0) throw new Exceptions.ArgumentException("The face is not a face of the element.");
            return index + 1;
        }

        internal void SetPaint(int face, ElementId materialId)
        {
            Document.EnsureModifiable();
            var had = paint.TryGetValue(face, out var old);
            if (materialId == null) paint.Remove(face); else paint[face] = materialId;
            Document.Record(() => { if (had) paint[face] = old; else paint.Remove(face); });
            Document.Modified(this);
        }

        internal void ReadPaintJson(JObject json)
        {
            if (json["groupId"] != null) GroupId = new ElementId((long)json["groupId"]);
            if (json["paint"] is JObject faces)
                foreach (var face in faces.Properties()) paint[int.Parse(face.Name)] = new ElementId((long)face.Value);
        }

        internal void WritePaintJson(JObject json)
        {
            if (GroupId != ElementId.InvalidElementId) json["groupId"] = GroupId.Value;
            if (paint.Count > 0) json["paint"] = new JObject(paint.OrderBy(p => p.Key).Select(p => new JProperty(p.Key.ToString(), p.Value.Value)));
        }
    }

    public partial class Document
    {
        /// <summary>The stand-in's own: a changed type is a change of the element's type parameter, for parameter triggers.</summary>
        internal void TypeChanged(Element element)
        {
            if (OpenTransaction != null) changedParameters.Add(System.Tuple.Create(element.Id, new ElementId(BuiltInParameter.ELEM_TYPE_PARAM)));
        }

        Element Paintable(ElementId elementId) => GetElement(elementId) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.");

        public void Paint(ElementId elementId, Face face, ElementId materialId)
        {
            if (!(GetElement(materialId) is Material)) throw new Exceptions.ArgumentException("The material id is not a material.");
            var element = Paintable(elementId);
            element.SetPaint(element.FaceNumber(face), materialId);
        }

        public void RemovePaint(ElementId elementId, Face face)
        {
            var element = Paintable(elementId);
            element.SetPaint(element.FaceNumber(face), null);
        }

        public bool IsPainted(ElementId elementId, Face face)
        {
            var element = Paintable(elementId);
            return element.paint.ContainsKey(element.FaceNumber(face));
        }
    }

    public static partial class SpecTypeId
    {
        public static partial class Reference
        {
            public static ForgeTypeId Material { get; } = new ForgeTypeId("autodesk.spec.reference:material");
        }
    }

    public static partial class GroupTypeId
    {
        public static ForgeTypeId Materials { get; } = new ForgeTypeId("autodesk.parameter.group:materials");
    }
}
