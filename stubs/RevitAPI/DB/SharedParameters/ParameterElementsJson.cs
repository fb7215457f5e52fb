// Part of the stand-in for Autodesk Revit: parameter elements in the JSON model: "spec", "group", "guid" (shared), "value"
// (global) and "binding": { "type": true|false, "categories": [BuiltInCategory names] }. A loaded binding joins the
// document's BindingMap when it is first used, and the elements' parameters of the shared GUID take its definition again.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ParameterElement
    {
        internal JObject LoadedBinding { get; set; }

        internal override void WriteJson(JObject json)
        {
            json["spec"] = Definition.GetDataType().TypeId;
            json["group"] = Definition.GetGroupTypeId().TypeId;
            var binding = Document.ParameterBindings.items.Where(i => i.Key == this).Select(i => i.Value).FirstOrDefault();
            if (binding != null)
                json["binding"] = new JObject { ["type"] = binding is TypeBinding, ["categories"] = new JArray(binding.Categories.Select(c => c.BuiltInCategory.ToString())) };
        }

        internal override void ReadJson(JObject json)
        {
            Definition = new InternalDefinition { Name = base.Name, DataType = new ForgeTypeId((string)json["spec"]), GroupType = new ForgeTypeId((string)json["group"]) };
            LoadedBinding = json["binding"] as JObject;
        }

        /// <summary>Joins a binding read with the model to the map.</summary>
        internal void Rebind(BindingMap map)
        {
            var categories = new CategorySet();
            foreach (var name in LoadedBinding["categories"]) categories.Insert(Category.Of((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)name)));
            ElementBinding binding = (bool)LoadedBinding["type"] ? (ElementBinding)new TypeBinding(categories) : new InstanceBinding(categories);
            map.items.Add(new System.Collections.Generic.KeyValuePair<ParameterElement, ElementBinding>(this, binding));
            LoadedBinding = null;
            if (Guid == null) return;
            foreach (var element in Document.Elements)
                for (var i = 0; i < element.parameters.Count; i++)
                {
                    var p = element.parameters[i];
                    if (p.SharedGuid == Guid && p.Definition != Definition)
                        element.parameters[i] = new Parameter(element, Definition, p.StorageType, p.RawValue) { SharedGuid = Guid, IsReadOnly = p.IsReadOnly };
                }
        }
    }

    public partial class SharedParameterElement
    {
        internal override void WriteJson(JObject json) { base.WriteJson(json); json["guid"] = GuidValue.ToString(); }
        internal override void ReadJson(JObject json) { base.ReadJson(json); GuidValue = System.Guid.Parse((string)json["guid"]); }
    }

    public partial class GlobalParameter
    {
        internal override void WriteJson(JObject json) { base.WriteJson(json); json["value"] = Value is ElementId id ? new JObject { ["id"] = id.Value } : JToken.FromObject(Value); }
        internal override void ReadJson(JObject json)
        {
            base.ReadJson(json);
            var value = json["value"];
            var storage = StorageOf(Definition.GetDataType());
            Value = value is JObject id ? new ElementId((long)id["id"]) : storage == StorageType.Integer ? (int)value : storage == StorageType.Double ? (double)value : (object)(string)value;
        }
    }
}
