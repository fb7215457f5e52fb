// Part of the stand-in for Autodesk Revit: the stand-in's JSON model format.
// { "title": "...", "activeView": id, "elements": [ { "id", "class", "category", "name", "type", "level", "view",
//   "parameters": { name: value | {"value", "storage", "guid", "readOnly"} }, "location": {"point": [x,y,z]} | {"curve": [[x,y,z],[x,y,z]]},
//   ...fields of the element's class } ] }. Lengths are in feet, as Revit's internal units.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    internal static class JsonModel
    {
        static readonly Dictionary<string, Type> classes = typeof(Element).Assembly.GetTypes()
            .Where(t => typeof(Element).IsAssignableFrom(t) && !t.IsAbstract)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        internal static Document Empty(Application application, string title)
        {
            var document = new Document(application, title) { Loading = true };
            document.AddElement(new ProjectInfo { Name = "Project Information", Category = Category.Of(BuiltInCategory.OST_ProjectInformation) });
            document.Loading = false;
            return document;
        }

        internal static Document Read(Application application, string path)
        {
            if (!File.Exists(path)) throw new Exceptions.ArgumentException($"The file {path} does not exist.");
            var root = JObject.Parse(File.ReadAllText(path));
            var document = new Document(application, (string)root["title"] ?? Path.GetFileNameWithoutExtension(path), Path.GetFullPath(path)) { Loading = true };
            foreach (JObject json in root["elements"] ?? new JArray())
                document.AddElement(ReadElement(json), (long)json["id"]);
            foreach (var symbol in document.Elements.OfType<FamilySymbol>().Where(s => s.FamilyName == null)) symbol.FamilyName = symbol.Family?.Name;
            if (document.ProjectInformation == null)
                document.AddElement(new ProjectInfo { Name = "Project Information", Category = Category.Of(BuiltInCategory.OST_ProjectInformation) });
            var activeView = root["activeView"] != null ? document.GetElement(new ElementId((long)root["activeView"])) as View : null;
            document.ActiveView = activeView ?? document.Elements.OfType<View>().FirstOrDefault(v => !v.IsTemplate);
            document.Loading = false;
            return document;
        }

        static Element ReadElement(JObject json)
        {
            var className = (string)json["class"] ?? nameof(Element);
            if (!classes.TryGetValue(className, out var type)) throw new Exceptions.ArgumentException($"Unknown element class {className}.");
            var element = (Element)Activator.CreateInstance(type, true);
            element.Name = (string)json["name"];
            if (json["uniqueId"] != null) element.UniqueId = (string)json["uniqueId"];
            if (json["category"] != null) element.Category = Category.Of((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)json["category"]));
            if (json["type"] != null) element.TypeId = new ElementId((long)json["type"]);
            if (json["level"] != null) element.LevelId = new ElementId((long)json["level"]);
            if (json["view"] != null) element.OwnerViewId = new ElementId((long)json["view"]);
            if (json["location"] is JObject location)
            {
                if (location["point"] is JArray point) element.Location = new LocationPoint { Point = ReadXYZ(point), Rotation = (double?)location["rotation"] ?? 0, Owner = element };
                if (location["curve"] is JArray curve) element.Location = new LocationCurve { Curve = Line.CreateBound(ReadXYZ((JArray)curve[0]), ReadXYZ((JArray)curve[1])), Owner = element };
            }
            if (json["parameters"] is JObject parameters)
                foreach (var property in parameters.Properties())
                    ReadParameter(element, property.Name, property.Value);
            element.ReadEntities(json);
            element.ReadJson(json);
            element.ReadGeometryJson(json);
            element.ReadPaintJson(json);
            element.ReadLinkJson(json);
            return element;
        }

        internal static void ReadParameter(Element element, string name, JToken token)
        {
            var full = token as JObject;
            var value = full != null && full["value"] != null ? full["value"] : token;
            StorageType storage;
            object data;
            switch (value.Type)
            {
                case JTokenType.Integer: storage = StorageType.Integer; data = (int)value; break;
                case JTokenType.Float: storage = StorageType.Double; data = (double)value; break;
                case JTokenType.Object: storage = StorageType.ElementId; data = new ElementId((long)value["id"]); break;
                case JTokenType.Null: storage = StorageType.String; data = null; break;
                default: storage = StorageType.String; data = (string)value; break;
            }
            if (full?["storage"] != null)
            {
                storage = (StorageType)Enum.Parse(typeof(StorageType), (string)full["storage"]);
                if (storage == StorageType.Double && data is int i) data = (double)i;
            }
            var parameter = full?["guid"] != null
                ? element.AddParameter(new ExternalDefinition { Name = name, GUID = Guid.Parse((string)full["guid"]) }, storage, data, Guid.Parse((string)full["guid"]))
                : element.AddParameter(name, storage, data);
            parameter.IsReadOnly = (bool?)full?["readOnly"] ?? false;
        }

        internal static XYZ ReadXYZ(JArray a) => new XYZ((double)a[0], (double)a[1], (double)a[2]);
        internal static JArray WriteXYZ(XYZ p) => new JArray(p.X, p.Y, p.Z);

        internal static void Write(Document document, string path)
        {
            var elements = new JArray();
            foreach (var element in document.Elements)
                elements.Add(WriteElement(element));
            var root = new JObject { ["title"] = document.Title, ["elements"] = elements };
            if (document.ActiveView != null) root["activeView"] = document.ActiveView.Id.Value;
            File.WriteAllText(path, root.ToString());
        }

        static JObject WriteElement(Element element)
        {
            var json = new JObject { ["id"] = element.Id.Value, ["class"] = element.GetType().Name, ["uniqueId"] = element.UniqueId };
            if (element.Name != "") json["name"] = element.Name;
            if (element.Category != null) json["category"] = element.Category.BuiltInCategory.ToString();
            if (element.TypeId != ElementId.InvalidElementId) json["type"] = element.TypeId.Value;
            if (element.LevelId != ElementId.InvalidElementId) json["level"] = element.LevelId.Value;
            if (element.OwnerViewId != ElementId.InvalidElementId) json["view"] = element.OwnerViewId.Value;
            if (element.Location is LocationPoint lp) json["location"] = new JObject { ["point"] = WriteXYZ(lp.Point), ["rotation"] = lp.Rotation };
            if (element.Location is LocationCurve lc) json["location"] = new JObject { ["curve"] = new JArray(WriteXYZ(lc.Curve.GetEndPoint(0)), WriteXYZ(lc.Curve.GetEndPoint(1))) };
            var parameters = new JObject();
            foreach (var p in element.parameters)
            {
                var raw = p.RawValue;
                JToken value = raw is ElementId id ? new JObject { ["id"] = id.Value } : raw == null ? JValue.CreateNull() : JToken.FromObject(raw);
                parameters[p.Definition.Name] = p.IsShared || p.IsReadOnly || raw == null || p.StorageType == StorageType.Double
                    ? new JObject { ["value"] = value, ["storage"] = p.StorageType.ToString(), ["readOnly"] = p.IsReadOnly }
                    : value;
                if (p.IsShared) parameters[p.Definition.Name]["guid"] = p.SharedGuid.ToString();
            }
            if (parameters.Count > 0) json["parameters"] = parameters;
            element.WriteEntities(json);
            element.WriteJson(json);
            element.WriteGeometryJson(json);
            element.WritePaintJson(json);
            return json;
        }
    }
}
